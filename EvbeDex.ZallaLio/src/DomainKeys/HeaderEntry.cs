/*
 * Holds the tags of a DomainKey-Signature header. build splits a semicolon-separated tag list into
 * the public fields and reports whether the required tags b, d and s were found. rebuiltHeader
 * writes the fields back out as a header line, and domainKey_Domain gives the DNS name where the
 * signer's key is looked up. Fields start with defaults (a, c and q) so that tags missing from the
 * parsed line keep them. MailAnalyzer calls build on the raw header value before it reads any
 * field.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace EvbeDex.ZallaLio.DomainKeys
{
    public class HeaderEntry
    {
        /// <summary>
        /// Stays null until an h= tag is parsed. Each further h= tag appends names to the list
        /// rather than replacing it.
        /// </summary>
        public System.Collections.ArrayList list_of_header_fields = null;

        public string algorithm = "rsa-sha1";
        public string signature_data = "";
        public string canonicalization_algorithm = "simple";
        public string domain_name = "";
        public string query_method = "dns";
        public string selector = "";

        public string domainKey_Domain
        {
            get
            {
                // Example: selector "s1" and domain_name "example.com" give
                // "s1._domainkey.example.com"; an empty selector gives "_domainkey.example.com".
                if (selector != "")
                    return selector + "._domainkey." + domain_name;
                else
                    return "_domainkey." + domain_name;
            }
        }

        public string rebuiltHeader
        {
            get
            {
                // Tags are emitted in the fixed order a, c, s, d, q, h, b, each followed by "; ".
                // Empty optional tags are left out.
                string rebuiltHeader = "DomainKey-Signature: ";
                if (algorithm.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "a=" + algorithm.Trim() + "; ";

                if (canonicalization_algorithm.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "c=" + canonicalization_algorithm.Trim() + "; ";

                // A missing selector or domain makes the result an empty string, while a missing
                // b= value below makes it null, so callers must handle both.
                if (selector.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "s=" + selector.Trim() + "; ";
                else
                    return "";

                if (domain_name.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "d=" + domain_name.Trim() + "; ";
                else
                    return "";

                if (query_method.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "q=" + query_method.Trim() + "; ";

                if (list_of_header_fields != null && list_of_header_fields.Count > 0)
                {
                    System.String strHeadermerge = "";
                    // Example: names ["from","to"] build "from:to:", and TrimEnd turns it into
                    // "h=from:to". It is placed on a folded continuation line that starts with
                    // CRLF and a tab.
                    foreach (string s in list_of_header_fields)
                        strHeadermerge = strHeadermerge + s + ":";
                    rebuiltHeader = rebuiltHeader + "\r\n\th=" + strHeadermerge.TrimEnd(':') + "; ";
                }

                if (signature_data.Trim() != "")
                    rebuiltHeader = rebuiltHeader + "\r\n\tb=" + signature_data.Trim() + "; ";
                else
                    return null;

                // Trim drops the space after the last "; " before the closing CRLF is added.
                return rebuiltHeader.Trim() + "\r\n";
            }
        }



        /// <summary>
        /// Fields not named in headerline keep their current values, so parsing a second line on
        /// the same instance mixes the tags of both lines.
        /// </summary>
        public bool build(string headerline)
        {
            if (headerline == null || headerline.Trim() == "")
            {
                Logger.LogEvent(Logger.DomainKeysLogFile, "Header line is empty.");
                return false;
            }

            // Each piece is expected to be "tag=value". Substring(2) below drops the one-letter
            // tag and the character after it.
            string[] line = headerline.Split(';');

            foreach (string s in line)
            {
                string tmp = s.Trim();
                // Pieces shorter than three characters, such as "a=", are skipped, so the field
                // keeps its default.
                if (tmp == "" || tmp.Length < 3) continue;

                switch (tmp[0]) // first char is always a tag name
                {
                    case 'a':
                        {
                            algorithm = tmp.Substring(2).Trim();
                        }
                        break;

                    case 'b':
                        {
                            signature_data = tmp.Substring(2).Trim();
                        }
                        break;

                    case 'c':
                        {
                            canonicalization_algorithm = tmp.Substring(2).Trim();
                        }
                        break;

                    case 'd':
                        {
                            domain_name = tmp.Substring(2).Trim();
                        }
                        break;

                    case 'h':
                        {
                            try
                            {
                                if (list_of_header_fields == null)
                                {
                                    list_of_header_fields = new ArrayList();
                                }

                                // Example: "h=From:To" adds "From" and "To". Any exception here is
                                // swallowed and leaves the list as it was.
                                list_of_header_fields.AddRange(tmp.Substring(2).Trim().Split(':'));
                            }
                            catch { }
                        }
                        break;

                    case 'q':
                        {
                            query_method = tmp.Substring(2).Trim();
                        }
                        break;

                    case 's':
                        {
                            selector = tmp.Substring(2).Trim();
                        }
                        break;
                    default:
                        {
                            // Unknown tags are logged as warnings and otherwise ignored.
                            Logger.LogEvent(Logger.LogLevel.WARNING, Logger.DomainKeysLogFile, "Unknown tag: " + tmp);
                        }
                        break;
                }
            }

            // The checks run only after every tag has been read, so the order of tags in the line
            // does not matter.
            if (signature_data == "")
            {
                Logger.LogEvent(Logger.DomainKeysLogFile, "No signature data found.");
                return false;
            }

            if (domain_name == "")
            {
                Logger.LogEvent(Logger.DomainKeysLogFile, "No domain_name found.");
                return false;
            }

            if (selector == "")
            {
                Logger.LogEvent(Logger.DomainKeysLogFile, "No selector found.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes each field to the console, with header names joined by trailing colons.
        /// </summary>
        private void displayEntry()
        {
            System.Console.WriteLine("algorithm: " + algorithm);
            System.Console.WriteLine("signature_data: " + signature_data);
            System.Console.WriteLine("canonicalization_algorithm: " + canonicalization_algorithm);
            System.Console.WriteLine("domain_name: " + domain_name);
            System.Console.Write("list_of_header_fields: ");
            foreach (string s in list_of_header_fields)
            {
                System.Console.Write(s + ":");
            }
            System.Console.WriteLine("");
            System.Console.WriteLine("query_method: " + query_method);
            System.Console.WriteLine("selector: " + selector);
        }
    } // class
} // namespace
