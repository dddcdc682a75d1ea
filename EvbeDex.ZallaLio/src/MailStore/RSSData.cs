/*
 * Keeps one user's RSS settings in memory, namely the refresh interval, a list of folder names and
 * the feeds, and stores them as XML under RSSPath. Load clears the feeds and streams the file,
 * handing each feed element to Load_Feed, which reads to its end tag and may add the folder
 * implied by a backslash path in the feed name. Save writes everything to a temp file and passes
 * it, with the backup and final paths, to DataManager.CommitTempFile. Both methods take
 * userLockObj, so a Load and a Save on the same instance never overlap, and RSSPath must be set
 * before either runs.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Globalization;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// RSSData class
    /// Holds all RSS feed information for the user using RSS
    /// </summary>
    [Serializable()]
    public class RSSData
    {
        /// <summary>
        /// Serialises Load and Save per instance, so concurrent calls on one object run one at a
        /// time.
        /// </summary>
        private object userLockObj = new object();
        /// <summary>
        /// When this is empty, Path.Combine returns the bare file names, which resolve against the
        /// current directory.
        /// </summary>
        public string RSSPath = "";

        private string RSSConfigFile { get { return Path.Combine(RSSPath, "RSSData.xml"); } }
        private string RSSConfigBackupFile { get { return Path.Combine(RSSPath, "RSSData_bak.xml"); } }
        private string RSSConfigTempFile { get { return Path.Combine(RSSPath, "RSSData_temp.xml"); } }


        /// <summary>
        /// Holds RSSFeedData objects that Load_Feed adds and Save_Feeds writes.
        /// </summary>
        public ArrayList Feeds = new ArrayList();

        /// <summary>
        /// Initialize a new instance; using no info
        /// </summary>
        public RSSData() { }

        public int UpdateTime = 60; //every 60 minutes

        /// <summary>
        /// Load adds to this list without clearing it, so entries from earlier loads or edits
        /// remain.
        /// </summary>
        public List<string> Folders = new List<string>();

        /// <summary>
        /// Loads user RSS data from disk
        /// </summary>
        public void Load()
        {
            lock (userLockObj)
            {
                XmlTextReader xmlReader = null;
                // Only Feeds is cleared, so Folders and UpdateTime keep their current values
                // unless the file supplies new ones.
                Clear();
                string loadElement = "";

                // Any failure, including a missing file, is swallowed, leaving whatever was read
                // before it.
                try
                {
                    xmlReader = new XmlTextReader(RSSConfigFile);
                    // Disables resolving external resources referenced by the document.
                    xmlReader.XmlResolver = null;

                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // loadElement remembers the last element name in lowercase so that the
                            // following text node is matched to it, as in <Folder>News</Folder>.
                            loadElement = xmlReader.Name.ToLower(CultureInfo.InvariantCulture);

                            // Load_Feed consumes a feed element up to its end tag, so the Folder
                            // elements inside a feed are not added to Folders here.
                            switch (loadElement)
                            {
                                case "feed":
                                    Load_Feed(xmlReader);
                                    break;
                            }
                        }
                        else if (xmlReader.NodeType == XmlNodeType.Text)
                        {
                            switch (loadElement)
                            {
                                case "updatetime":
                                    // TryParse sets UpdateTime to 0 when the text is not a number.
                                    int.TryParse(xmlReader.Value, out UpdateTime);
                                    break;
                                case "folder":
                                    // This duplicate check is case-sensitive, whereas Load_Feed
                                    // compares folders case-insensitively.
                                    if (!Folders.Contains(xmlReader.Value))
                                        Folders.Add(xmlReader.Value);
                                    break;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    /* can't load anything */
                    ex.GetType();
                }
                finally
                {
                    //Ensure that the file handle gets cleaned up correctly
                    if (xmlReader != null)
                        xmlReader.Close();
                }
            }
        }

        /// <summary>
        /// Load a RSS feed
        /// </summary>
        private void Load_Feed(XmlTextReader reader)
        {
            // Expects the reader on a feed start element and reads until the matching end tag,
            // compared case-insensitively.
            RSSFeedData newFeed = new RSSFeedData();

            string readTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "feed")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The tag is remembered until its text arrives, and an empty element produces
                    // no text node, so that field keeps its default.
                    readTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (readTag.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "data":
                            newFeed.Data = reader.Value;
                            break;
                        case "folder":
                            newFeed.Folder = reader.Value;
                            break;
                        case "uid":
                            newFeed.UID = reader.Value;
                            break;
                        case "name":
                            {
                                newFeed.Name = reader.Value;

                                // A backslash in the name is treated as a folder path:
                                // "News\Tech\Daily" becomes Folder "News\Tech" and Name "Daily".
                                // The folder is added to Folders unless a case-insensitive match
                                // exists, and a Folder element read later replaces this derived
                                // folder.
                                if (newFeed.Name.Contains(@"\"))
                                {
                                    int lastFolder = newFeed.Name.LastIndexOf('\\');
                                    newFeed.Folder = newFeed.Name.Substring(0, lastFolder);
                                    newFeed.Name = newFeed.Name.Substring(lastFolder + 1);

                                    bool add = true;

                                    foreach (string folder in Folders)
                                    {
                                        if (String.Compare(folder, newFeed.Folder, true, CultureInfo.InvariantCulture) == 0)
                                        {
                                            add = false;
                                            break;
                                        }
                                    }

                                    if (add)
                                        Folders.Add(newFeed.Folder);
                                }
                                break;
                            }
                        case "lastrefreshed":
                            newFeed.LastRefreshed = reader.Value;
                            break;
                    }
                }
            }

            if (newFeed != null)
                Feeds.Add(newFeed);
        }

        /// <summary>
        /// Save all content to RSS file
        /// </summary>
        public void Save()
        {
            lock (userLockObj)
            {
                XmlTextWriter xmlWriter = null;

                try
                {
                    // Errors here are ignored, and if the directory still does not exist, creating
                    // the writer throws.
                    Directory.CreateDirectory(Path.GetDirectoryName(RSSConfigTempFile));
                }
                catch { }

                try
                {
                    // Writes to the temp file and not to the live file, which is replaced only
                    // through the commit below.
                    xmlWriter = new XmlTextWriter(RSSConfigTempFile, Encoding.UTF8);

                    xmlWriter.Formatting = Formatting.Indented;

                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("RSSData");

                    // Element names are written in mixed case, and Load matches them in lowercase.
                    xmlWriter.WriteElementString("updatetime", UpdateTime.ToString());

                    foreach (string folder in Folders)
                    {
                        xmlWriter.WriteElementString("Folder", folder);
                    }

                    Save_Feeds(xmlWriter);

                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();

                    xmlWriter.Flush();
                    xmlWriter.Close();
                    // The writer is closed and nulled before the commit so the file is released
                    // and the finally block does not close it again. Errors from writing or
                    // committing reach the caller.
                    xmlWriter = null;

                    DataManager.CommitTempFile(RSSConfigTempFile, RSSConfigBackupFile, RSSConfigFile);
                }
                finally
                {
                    //Ensure the file is released
                    if (xmlWriter != null)
                        xmlWriter.Close();
                }
            }
        }

        /// <summary>
        /// Saves the feeds to XML
        /// </summary>
        private void Save_Feeds(XmlTextWriter writer)
        {
            foreach (RSSFeedData feed in Feeds)
            {
                writer.WriteStartElement("Feed");

                // A missing UID is generated into the feed object itself as 32 hex digits without
                // hyphens, so it persists in memory and across later saves.
                if (feed.UID == null || feed.UID == "")
                    feed.UID = Guid.NewGuid().ToString("n");

                writer.WriteElementString("UID", feed.UID);
                writer.WriteElementString("Data", feed.Data);
                writer.WriteElementString("Name", feed.Name);
                writer.WriteElementString("Folder", feed.Folder);
                writer.WriteElementString("LastRefreshed", feed.LastRefreshed);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Clears out all the feeds in the directory
        /// </summary>
        private void Clear()
        {
            // Folders are left untouched.
            Feeds.Clear();
        }

    }
}
