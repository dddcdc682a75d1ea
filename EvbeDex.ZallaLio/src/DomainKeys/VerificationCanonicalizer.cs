/*
 * Builds the simple canonical form of a message for DomainKeys verification. It takes the headers
 * found below the DomainKey-Signature header that headerList names, in headerList order, then a
 * blank line, then the body with line endings set to CRLF. GetSimpleCanonicalization creates sb
 * and one StringReader. ProcessHeader then reads the header part from that reader and appends the
 * selected headers to sb. The remaining lines on the same reader are appended as the body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace EvbeDex.ZallaLio.DomainKeys
{
    public class VerificationCanonicalizer
    {
        /// <summary>
        /// Created fresh on each GetSimpleCanonicalization call. ProcessHeader appends to it, so it
        /// must exist before that call.
        /// </summary>
        private StringBuilder sb;
        public VerificationCanonicalizer(List<string> headerList)
        {
            this.headerList = headerList;
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the constructor's argument
        /// replaces this empty list.
        /// </summary>
        private List<string> headerList = new List<string>();

        /// <summary>
        /// ProcessHeader's result is ignored. If a listed header is missing, the headers appended
        /// so far remain, no blank separator is added, and the body follows directly.
        /// </summary>
        public string GetSimpleCanonicalization(ref string messageText)
        {
            sb = new StringBuilder(messageText.Length);

            using (StringReader sr = new StringReader(messageText))
            {
                ProcessHeader(sr);

                // ProcessHeader has already consumed the blank line that ends the headers, so this
                // reads the first body line.
                string strLine = sr.ReadLine();
                while (strLine != null)
                {
                    sb.AppendFormat("{0}\r\n", strLine);
                    strLine = sr.ReadLine();
                }
            }

            // Dropping every CR and then turning each LF into CRLF makes all line ends uniform.
            // Example: "a\r\nb\n" becomes "a\nb\n" and then "a\r\nb\r\n".
            sb.Replace("\r", "");
            sb.Replace("\n", "\r\n");

            string str = sb.ToString();
            // Trailing empty lines collapse into one CRLF, so a body ending "x\r\n\r\n\r\n" ends
            // "x\r\n". Empty output becomes "\r\n".
            str = str.TrimEnd(new char[] { '\r', '\n' });
            str += "\r\n";

            return str;
        }

        private bool ProcessHeader(StringReader sr)
        {
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();

            //step one: find place for signature header
            string line;
            // Step one skips every header up to and including the signature header and its
            // continuation lines. The loop exits holding the next header line for step two, or a
            // blank line or null. If no signature header exists, it reads through to the blank
            // line and nothing is collected.
            bool foundSignatureHeader = false;
            line = sr.ReadLine();
            while (line != null)
            {
                string strHeader;
                if (line.Length == 0)
                    break;

                strHeader = line.Trim().ToLowerInvariant();
                if (!foundSignatureHeader)
                {
                    if (strHeader.StartsWith("domainkey-signature:"))
                        foundSignatureHeader = true;
                }
                else
                {
                    if (!line.StartsWith(" ") && !line.StartsWith("\t"))
                        break;
                }
                line = sr.ReadLine();
            }

            //step two: save headers into dictionary

            bool isFolder = false;
            string folder = "";
            string folderheaderName = "";
            // Each header line plus its continuation lines, with CRLFs kept, is stored under its
            // lowercased name. Repeated names collect their instances in order.
            while (line != null)
            {
                if (line.Length == 0)
                {
                    // A blank line ends the headers, so the header still being gathered is stored
                    // first.
                    if (folderheaderName.Length > 0)
                    {
                        if (!dict.ContainsKey(folderheaderName))
                            dict[folderheaderName] = new List<string>();

                        dict[folderheaderName].Add(folder);
                        folder = "";
                        folderheaderName = "";
                    }
                    break;
                }
                // Continuation lines are kept only while the current header is not being skipped.
                if (IsContinuationLine(line))
                {
                    //Continuing the folder
                    if (!isFolder)
                        folder += string.Format("{0}\r\n", line);
                }
                else
                {
                    //new header start
                    if (folderheaderName.Length > 0)
                    {
                        if (!dict.ContainsKey(folderheaderName))
                            dict[folderheaderName] = new List<string>();

                        dict[folderheaderName].Add(folder);
                        folder = "";
                        folderheaderName = "";
                    }
                    int colonPos = line.IndexOf(':');
                    // Lines without a colon are dropped with their continuations. Return-Path
                    // keeps its name but stores empty text, so if listed it adds nothing.
                    if (colonPos == -1)
                        isFolder = true;
                    else
                    {
                        folderheaderName = line.Substring(0, colonPos).Trim().ToLowerInvariant();
                        if (folderheaderName == "return-path")
                        {
                            isFolder = true;
                        }
                        else
                        {
                            isFolder = false;
                            folder = string.Format("{0}\r\n", line);
                        }
                    }
                }
                line = sr.ReadLine();
            }

            //step three: generate canonical header
            foreach (string header in headerList)
            {
                string strHeader = header.Trim().ToLowerInvariant();
                if (!dict.ContainsKey(strHeader))
                    return false;

                List<string> headerElements = dict[strHeader];
                if (headerElements.Count == 0)
                    return false;

                sb.Append(headerElements[0]);
                headerElements.RemoveAt(0);
            }
            sb.Append("\r\n");
            return true;
        }

        private bool IsContinuationLine(String line)
        {
            // A leading space or tab marks a folded continuation of the previous header.
            return (line.StartsWith(" ") || line.StartsWith("\t"));
        }
    }
}
