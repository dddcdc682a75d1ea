/*
 * Saves domain forwarding blocks as an XML document and reads them back. Save writes each block's
 * id, target address, greylist flag and domain list under a DomainForwardingDataSet root. Load
 * walks the file, hands each non-empty DomainForwardingBlock element to LoadBlock, and adds the
 * complete blocks to a new DomainForwarding. Both methods take the same static lock, so within one
 * process a load never overlaps a save that is writing or swapping the file. Load swallows errors
 * and returns whatever blocks it read up to that point.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Reads and writes the domain forwarding configuration file
    /// </summary>
    public class DomainForwardingXml
    {
        /// <summary>
        /// Used to keep track of locks on the file
        /// </summary>
        static object sfLockObj = new object();

        /// <summary>
        /// Save domain forwarding configuration file to xml object
        /// </summary>
        public static void Save(string xmlFilePath, DomainForwarding sf)
        {
            // The new content is written to a temporary file under the lock, which then takes the
            // place of the existing file.
            string tmpFilePath = xmlFilePath + ".tmp";

            // Declared outside the try so the finally can close it if writing fails partway.
            XmlTextWriter writer = null;
            try
            {
                // The lock is shared with Load, so a reader in this process never opens the file
                // while it is being replaced.
                lock (sfLockObj)
                {
                    writer = new XmlTextWriter(tmpFilePath, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();

                    writer.WriteStartElement("DomainForwardingDataSet");

                    foreach (DomainForwardingBlock block in sf.blocks)
                    {
                        WriteBlock(writer, block);
                    }

                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();

                    // File.Replace needs an existing destination, so the first save moves the temp
                    // file instead. The null backup argument means no copy of the old file is
                    // kept.
                    if (File.Exists(xmlFilePath)) File.Replace(tmpFilePath, xmlFilePath, null);
                    else File.Move(tmpFilePath, xmlFilePath);
                }
            }
            finally
            {
                // This covers an exception thrown before the Close inside the lock, which would
                // otherwise leave the temp file open.
                if (writer != null) writer.Close();
            }
        }

        /// <summary>
        /// Writes a single forwarding block with its domains
        /// </summary>
        private static void WriteBlock(XmlTextWriter writer, DomainForwardingBlock block)
        {
            // The element names written here must match, once lower-cased, the cases LoadBlock
            // switches on.
            writer.WriteStartElement("DomainForwardingBlock");

            writer.WriteElementString("blockID", block.id.ToString());
            writer.WriteElementString("targetAddress", block.targetAddress);
            writer.WriteElementString("bypassGreylist", block.bypassGreylist.ToString());

            writer.WriteStartElement("Domains");
            // The keys are copied into a list, so domain order in the file follows the key
            // enumeration order of domainsHT, not insertion order.
            ArrayList domains = new ArrayList(block.domainsHT.Keys);

            foreach (string domain in domains)
            {
                writer.WriteElementString("domain", domain);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Read domain forwarding configurations file
        /// </summary>
        public static DomainForwarding Load(string xmlFilePath)
        {
            // Starts empty. A missing or unreadable file therefore yields a DomainForwarding with
            // no blocks rather than an exception.
            DomainForwarding df = new DomainForwarding();
            DomainForwardingBlock block;

            XmlTextReader reader = null;
            try
            {
                lock (sfLockObj)
                {
                    reader = new XmlTextReader(xmlFilePath);

                    while (reader.Read())
                    {
                        // Empty elements are ignored. Otherwise SkipSection would search for a
                        // closing tag that an element like <Foo/> never produces and could consume
                        // the rest of the document.
                        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        {
                            switch (reader.Name.ToLowerInvariant())
                            {
                                // The root only contains the blocks, so reading carries on into
                                // its children.
                                case "domainforwardingdataset":
                                    continue;
                                case "domainforwardingblock":
                                    {
                                        block = LoadBlock(reader);
                                        // Incomplete blocks are dropped silently, and loading
                                        // continues with the next element.
                                        if (block == null)
                                            continue;

                                        df.AddBlock(block);
                                        continue;
                                    }
                            }
                            // Any other top-level element is skipped up to the first closing tag
                            // of the same name, compared case-insensitively.
                            SkipSection(reader, reader.Name.ToLowerInvariant());
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                if (reader != null) reader.Close();
            }

            return df;
        }

        /// <summary>
        /// Reads a forwarding block; returns null if it is incomplete
        /// </summary>
        private static DomainForwardingBlock LoadBlock(XmlTextReader reader)
        {
            string currentElement = "";
            DomainForwardingBlock block = null;

            int blockID = -1;
            bool bypassGreylist = false;
            string targetAddress = "";
            ArrayList domains = new ArrayList();


            while (reader.Read())
            {
                // The loop stops at this block's own closing tag, leaving the reader positioned
                // for Load to find the next block.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "domainforwardingblock")
                    break;

                // Text is credited to the most recently opened element. Indentation arrives as
                // Whitespace nodes rather than Text, so it never overwrites a value.
                if (reader.NodeType == XmlNodeType.Element)
                    currentElement = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentElement.ToLowerInvariant())
                    {
                        case "blockid":
                            // A non-numeric id throws. The exception leaves LoadBlock, ends Load's
                            // loop in its catch, and keeps only the blocks added before it.
                            blockID = Int32.Parse(reader.Value);
                            break;
                        case "targetaddress":
                            targetAddress = reader.Value;
                            break;
                        case "domain":
                            domains.Add(reader.Value);
                            break;
                        case "bypassgreylist":
                            // bool.Parse accepts the "True"/"False" that Save writes through
                            // ToString, and it throws on anything else, like the id parse.
                            bypassGreylist = bool.Parse(reader.Value);
                            break;
                    }
                }
            }

            // A block needs an id, a target and at least one domain. For example, id 3 with a
            // target but no domain elements returns null. A stored id of -1 is treated as missing
            // too.
            if (blockID != -1 && targetAddress.Length > 0 && domains.Count > 0)
                block = new DomainForwardingBlock(blockID, targetAddress, domains, bypassGreylist);

            return block;
        }

        /// <summary>
        /// Move reader to the end of the section
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="tag">The closing tag to find</param>
        private static void SkipSection(XmlTextReader reader, string tag)
        {
            while (reader.Read())
            {
                // Names are compared lower-cased, because the caller passes a lower-cased tag.
                if (reader.NodeType == XmlNodeType.EndElement &&
                    reader.Name.ToLowerInvariant() == tag)
                {
                    return;
                }
            }
        }
    }
}
