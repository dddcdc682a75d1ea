/*
 * Runs the shared flow of synchronizing one kind of item between a device and the server, while
 * subclasses chosen by ClassFactory supply parsing, storage, XML conversion and timestamps through
 * the abstract members. GetSyncItems turns server items into outgoing Add, Replace and Delete
 * commands and then records the sync time. Add, Delete and Replace apply the device's incoming
 * commands and return Status XML joined into one string. All of them share the session's
 * DeviceSettings mapping between server guids and device guids. Each also takes lastCmdID by
 * reference and increments it for every command or status it emits, so ids stay unique across one
 * reply.
 */
using System.Web;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using EvbeDex;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.XML;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// Subclasses own the item store; this class only decides which store calls to make and which
    /// status code to report for each item.
    /// </summary>
    public abstract class SyncBase
    {
        /// <summary>
        /// Shared protocol state; the UserSession, Header and MemberData properties below all read
        /// through it.
        /// </summary>
        protected SyncML syncML;
        protected XmlDocument xmlRequest;

        /// <summary>
        /// Add and Replace call this with the server guid the item should carry: the mapped guid,
        /// or a freshly generated one for an unmapped device item.
        /// </summary>
        public abstract object ParseItem(string itemData, string type, string guid);
        public abstract bool ItemExists(string SMGuid);
        public abstract bool AddItem(object item);
        public abstract bool DeleteItem(string SMGuid);
        public abstract string ContentType();
        public abstract GuidType SyncType();
        /// <summary>
        /// Returns candidate server items matching a new device item; Add and Replace map the
        /// device guid to the first candidate that has no device mapping yet, instead of storing a
        /// copy.
        /// </summary>
        public abstract bool AlreadyExists(object item, out object[] match);
        public abstract string GetGuid(object item);

        /// <summary>
        /// Delete and Replace use this to detect a change made on both sides.
        /// </summary>
        public abstract bool ItemHasChanged(string guid);

        public abstract string ConvertItemToXml(object item);

        /// <summary>
        /// Keys are items and values are their last modified times, which GetSyncItems compares
        /// with LastSyncTime and CurrentSyncTime.
        /// </summary>
        public abstract Dictionary<object, System.DateTime> GetListOfItems();
        public abstract System.DateTime CurrentSyncTime();
        public abstract System.DateTime LastSyncTime();

        /// <summary>
        /// GetSyncItems calls this after building its commands, even when nothing changed.
        /// </summary>
        public abstract void UpdateLastSyncTime();
        
        public SyncBase(SyncML syncML, XmlDocument xmlRequest)
        {
            this.syncML = syncML;
            this.xmlRequest = xmlRequest;
        }

        protected SyncSession UserSession
        {
            get { return syncML.UserSession; }
        }

        protected xmlHeader Header
        {
            get { return syncML.Header; }
        }

        protected UserData MemberData
        {
            get { return syncML.MemberData; }
        }

        /// <summary>
        /// Matching ignores case, so "Contact" and "CONTACT" both give a contact handler. An
        /// unknown target returns null, which callers must check, and a null target throws on
        /// ToLowerInvariant.
        /// </summary>
        public static SyncBase ClassFactory(string target, SyncML syncML, XmlDocument xmlRequest, bool incoming)
        {
            switch (target.ToLowerInvariant())
            {
                case "event":
                case "events":
                case "scal":
                case "cal":
                case "calendar":
                case "appointment":
                    return new SyncCalendar(syncML, xmlRequest, incoming);
                case "scard":
                case "card":
                case "contact":
                    return new SyncContact(syncML, xmlRequest, incoming);
                case "stask":
                case "task":
                    return new SyncTask(syncML, xmlRequest, incoming);
                case "snote":
                case "note":
                    return new SyncNote(syncML, xmlRequest, incoming);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default keeps the first item and ignores the second; subclasses can override it to
        /// combine them.
        /// </summary>
        public virtual object Merge(object item1, object item2)
        {
            return item1;
        }

        public virtual bool ConflictFavorsServer()
        {
            return UserSession.DeviceSettings.ConflictFavorsServer;
        }

        /// <summary>
        /// With slowSync every mapped item is sent whatever its timestamp; oneWay sends mapped
        /// items as Add instead of Replace. Each command uses the current lastCmdID and then
        /// increments it, so the caller's counter ends one past the last id used.
        /// </summary>
        public virtual List<SyncItem> GetSyncItems(bool slowSync, bool oneWay, ref int lastCmdID, string targetURI, string sourceURI)
        {
            int numberOfChanges = 0;

            List<SyncItem> syncItems = new List<SyncItem>();

            // Each item comes with its last modified time, used to tell whether it changed since the last sync.
            Dictionary<object, System.DateTime> items = GetListOfItems();

            // The device's mappings for this type. Every mapping whose item still exists is removed below;
            // whatever is left belongs to items deleted on the server.
            List<string> guids = UserSession.DeviceSettings.ListGuidsByType(SyncType());
            foreach (object item in items.Keys)
            {
                string smGuid = GetGuid(item);
                System.DateTime offset = items[item];
                if (guids.Contains(smGuid))
                    guids.Remove(smGuid);

                // No device guid means the device has never received this item, so it is always
                // sent as an Add with the server guid as source, whatever its timestamp.
                string deviceGuid = UserSession.DeviceSettings.GetDeviceGuid(smGuid);
                if (string.IsNullOrEmpty(deviceGuid))
                {
                    // Convert whatever language of that we have into canonical xml
                    string xml = ConvertItemToXml(item);
                    syncItems.Add(new SyncItem(SyncMlXml.GetAddItemXml(lastCmdID++, "b64", ContentType(), smGuid, xml), sourceURI, targetURI));
                    numberOfChanges++;
                }
                else
                {
                    // Example: last sync 10:00, current sync 10:05. An item modified at 10:02 is
                    // sent; one modified at 09:55 is sent only on slowSync; one modified at 10:06
                    // is skipped even on slowSync, because the upper bound always applies.
                    if (slowSync || (offset > LastSyncTime()))
                    {
                        if (offset<CurrentSyncTime())
                        {
                            if (oneWay)
                                syncItems.Add(new SyncItem(SyncMlXml.GetAddItemXml(lastCmdID++, "b64", ContentType(), smGuid, ConvertItemToXml(item)), sourceURI, targetURI));
                            else
                                syncItems.Add(new SyncItem(SyncMlXml.GetReplaceItemXml(lastCmdID++, "b64", ContentType(), smGuid, deviceGuid, ConvertItemToXml(item)), sourceURI, targetURI));
                            numberOfChanges++;
                        }
                    }
                }

            }

            // Remaining guids are mappings whose server item is gone. Only those with a device
            // guid are counted and listed, and their mappings are dropped here. One Delete carries
            // them all; if none had a device guid the Delete is still emitted with no items.
            if (guids.Count > 0)
            {
                List<string> devGuidsList = new List<string>();
                foreach (string guid in guids)
                {
                    string deviceGuid = UserSession.DeviceSettings.GetDeviceGuid(guid);
                    if (!string.IsNullOrEmpty(deviceGuid))
                    {
                        numberOfChanges++;
                        devGuidsList.Add(deviceGuid);
                        UserSession.DeviceSettings.DeleteMappingBySMGuid(guid);
                    }
                }

                syncItems.Add(new SyncItem(SyncMlXml.GetDeleteItemXml(lastCmdID++, ContentType(), devGuidsList), sourceURI, targetURI));
            }

            // Stored per target URI, replacing any count from an earlier call for the same target.
            UserSession.NumberOfChanges[targetURI] = numberOfChanges;
            UpdateLastSyncTime();

            return syncItems;
        }

        /// <summary>
        /// The cmdid comes from addXML, but items are read from every Add element in the whole
        /// request, and each item's Status refers to that one cmdid. An exception ends the loop,
        /// and the statuses built so far are returned.
        /// </summary>
        public virtual string Add(XmlNode addXML, ref int lastCmdID)
        {
            string syncStatus = "";
            int cmdid = System.Convert.ToInt32(XmlHelper.GetNodeValue("add", "cmdid", addXML));
            try
            {
                XmlNodeList cmdList = xmlRequest.GetElementsByTagName("Add");
                foreach (XmlNode cmd in cmdList)
                {
                    string itemFormat = XmlHelper.GetNodeValue("meta", "type", cmd);
                    string itemEncode = XmlHelper.GetNodeValue("meta", "format", cmd);
                    foreach (XmlNode childNode in cmd.ChildNodes)
                    {
                        if (string.Compare(childNode.Name, "item", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            string itemGuid = XmlHelper.GetNodeValue("source", "locuri", childNode);
                            string itemData = XmlHelper.GetNodeValue("item", "data", childNode);
                            string dataEncoding = XmlHelper.GetNodeValue("meta", "format", childNode);
                            // The item's own format is checked together with the command's. If
                            // either says b64, the b64 branch runs even when the other says
                            // des;b64. Data that is not valid base64 throws and ends processing.
                            if (dataEncoding == "b64" || itemEncode == "b64")
                                itemData = Encoding.UTF8.GetString(System.Convert.FromBase64String(itemData));
                            else if (dataEncoding == "des;b64" || itemEncode == "des;b64")
                                itemData = SyncMisc.Decrypt(itemData, UserSession.Password);

                            object item = null;
                            // An empty result means the device item has no server counterpart yet.
                            string smGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemGuid);
                            if (string.IsNullOrEmpty(smGuid))
                            {
                                // A new 32-digit hex guid without hyphens; it is mapped only if
                                // AddItem succeeds.
                                smGuid = System.Guid.NewGuid().ToString("n");
                                item = ParseItem(itemData, itemFormat, smGuid);
                                object[] items;
                                if (AlreadyExists(item, out items))
                                {
                                    bool found = false;
                                    foreach (object testItem in items)
                                    {
                                        string testGuid = GetGuid(testItem);
                                        // A candidate already mapped to another device item is
                                        // skipped, so one server item is never paired with two
                                        // device items. The first unmapped candidate gets the
                                        // mapping, nothing is stored, and continue skips the add
                                        // below.
                                        if (string.IsNullOrEmpty(UserSession.DeviceSettings.GetDeviceGuid(testGuid)))
                                        {
                                            UserSession.DeviceSettings.AddMapping(testGuid, itemGuid, SyncType());
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Add", itemGuid);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found) continue;
                                }

                                if (AddItem(item))
                                {
                                    UserSession.DeviceSettings.AddMapping(smGuid, itemGuid, SyncType());
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Add", itemGuid);
                                }
                                else
                                {
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Add", itemGuid);
                                }
                            }
                            else  // guid exists
                            {
                                // The device re-sent an item it already has mapped; the server
                                // copy is overwritten by deleting and adding it under the same
                                // guid.
                                item = ParseItem(itemData, itemFormat, smGuid);
                                if (ItemExists(smGuid))
                                {
                                    // If DeleteItem fails, AddItem is not called. If DeleteItem
                                    // succeeds but AddItem fails, the server item is gone and 500
                                    // is reported.
                                    if (DeleteItem(smGuid) && AddItem(item))
                                    {
                                        UserSession.DeviceSettings.AddMapping(smGuid, itemGuid, SyncType());
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Add", itemGuid);
                                    }
                                    else
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Add", itemGuid);
                                }
                                else
                                {
                                    // The mapping points to an item the server no longer has, so
                                    // it is dropped, and the item is added again under its old
                                    // server guid and remapped.
                                    UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemGuid);
                                    if (AddItem(item))
                                    {
                                        UserSession.DeviceSettings.AddMapping(smGuid, itemGuid, SyncType());
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Add", itemGuid);
                                    }
                                    else
                                    {
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Add", itemGuid);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.Message;
            }

            return syncStatus;
        }

        /// <summary>
        /// Items that are deleted or not found share one Status, while each conflict gets its own.
        /// statusCode holds the code set by the last shared item, so mixed results are reported
        /// with the final one.
        /// </summary>
        public virtual string Delete(XmlNode deleteXML, ref int lastCmdID)
        {
            string syncStatus = "";
            int cmdid = System.Convert.ToInt32(XmlHelper.GetNodeValue("delete", "cmdid", deleteXML));
            int statusCode = 200;
            string statusText = string.Empty;

            try
            {
                XmlNodeList cmdList = xmlRequest.GetElementsByTagName("Delete");
                foreach (XmlNode cmd in cmdList)
                {
                    string itemFormat = XmlHelper.GetNodeValue("meta", "type", cmd);
                    foreach (XmlNode childNode in cmd.ChildNodes)
                    {
                        if (string.Compare(childNode.Name, "item", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            string itemGuid = XmlHelper.GetNodeValue("source", "locuri", childNode);
                            string smGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemGuid);
                            // Every item first joins the shared list and is taken out again if it
                            // turns out to be a conflict.
                            statusText += "<Item><Source><LocURI>" + itemGuid + "</LocURI></Source></Item>";

                            // An unknown device guid leaves nothing to delete, so 211 is reported.
                            if (string.IsNullOrEmpty(smGuid))
                                statusCode = 211;
                            else
                            {
                                if (!ItemExists(smGuid))
                                {
                                    UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemGuid);
                                    statusCode = 211;
                                }
                                else
                                {
                                    // If the server copy changed since the last sync and settings
                                    // favor the server, the item is kept and 419 is reported for
                                    // it alone.
                                    if (ItemHasChanged(smGuid) && ConflictFavorsServer())
                                    {
                                        // Replace removes every identical entry for this guid, so
                                        // a guid listed twice loses both entries.
                                        statusText = statusText.Replace("<Item><Source><LocURI>" + itemGuid + "</LocURI></Source></Item>", string.Empty);
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 419, "Delete", itemGuid);
                                    }
                                    else
                                    {
                                        DeleteItem(smGuid);
                                        UserSession.DeviceSettings.DeleteMappingByDeviceGuid(itemGuid);
                                        statusCode = 200;
                                    }
                                }
                            }
                        }
                    }
                }
                // The shared Status is sent when it lists at least one item, or when nothing else
                // was produced, so every Delete gets at least one Status. With no items at all it
                // carries 200 and no Item elements.
                if (statusText.Length > 0 || syncStatus.Length == 0)
                {
                    string deleteStatus = SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, statusCode, "Delete", "");
                    // The item list is spliced in just before the closing tag of the generated
                    // Status, after its empty SourceRef.
                    syncStatus += deleteStatus.Replace("</Status>", statusText + "</Status>");
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.Message;
            }

            return syncStatus;
        }

        /// <summary>
        /// Decoding and the unmapped-item path match Add, reported under the Replace name. For a
        /// mapped item: missing on the server and server favored gives 419; missing otherwise
        /// re-adds with 208; changed and server favored gives 419; changed otherwise overwrites
        /// with 208; unchanged overwrites with 200.
        /// </summary>
        public virtual string Replace(XmlNode replaceXML, ref int lastCmdID)
        {
            string syncStatus = "";
            int cmdid = System.Convert.ToInt32(XmlHelper.GetNodeValue("replace", "cmdid", replaceXML));
            try
            {
                XmlNodeList cmdList = xmlRequest.GetElementsByTagName("Replace");
                foreach (XmlNode cmd in cmdList)
                {
                    string itemFormat = XmlHelper.GetNodeValue("meta", "type", cmd);
                    string itemEncode = XmlHelper.GetNodeValue("meta", "format", cmd);
                    foreach (XmlNode childNode in cmd.ChildNodes)
                    {
                        if (string.Compare(childNode.Name, "item", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            string itemGuid = XmlHelper.GetNodeValue("source", "locuri", childNode);
                            string itemData = XmlHelper.GetNodeValue("item", "data", childNode);
                            string dataEncoding = XmlHelper.GetNodeValue("meta", "format", childNode);
                            if (dataEncoding == "b64" || itemEncode == "b64")
                                itemData = Encoding.UTF8.GetString(System.Convert.FromBase64String(itemData));
                            else if (dataEncoding == "des;b64" || itemEncode == "des;b64")
                                itemData = SyncMisc.Decrypt(itemData, UserSession.Password);

                            object item = null;
                            string smGuid = UserSession.DeviceSettings.GetZallaLioGuid(itemGuid);
                            if (string.IsNullOrEmpty(smGuid))
                            {
                                smGuid = System.Guid.NewGuid().ToString("n");
                                item = ParseItem(itemData, itemFormat, smGuid);
                                object[] items;
                                if (AlreadyExists(item, out items))
                                {
                                    bool found = false;
                                    foreach (object testItem in items)
                                    {
                                        string testGuid = GetGuid(testItem);
                                        if (string.IsNullOrEmpty(UserSession.DeviceSettings.GetDeviceGuid(testGuid)))
                                        {
                                            UserSession.DeviceSettings.AddMapping(testGuid, itemGuid, SyncType());
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Replace", itemGuid);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found) continue;
                                }

                                if (AddItem(item))
                                {
                                    UserSession.DeviceSettings.AddMapping(smGuid, itemGuid, SyncType());
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 201, "Replace", itemGuid);
                                }
                                else
                                {
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Replace", itemGuid);
                                }
                            }
                            else  // guid exists
                            {
                                item = ParseItem(itemData, itemFormat, smGuid);
                                // The mapping remains, but the server item it points to is gone.
                                if (!ItemExists(smGuid))
                                {
                                    if (ConflictFavorsServer())
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 419, "Replace", itemGuid);
                                    else
                                    {
                                        if (AddItem(item))
                                        {
                                            UserSession.DeviceSettings.AddMapping(smGuid, itemGuid, SyncType());
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 208, "Replace", itemGuid);
                                        }
                                        else
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Replace", itemGuid);
                                    }
                                }
                                else if (ItemHasChanged(smGuid))
                                {
                                    if (ConflictFavorsServer())
                                        syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 419, "Replace", itemGuid);
                                    else
                                    {
                                        // The mapping is not touched because the server guid stays
                                        // the same.
                                        if (DeleteItem(smGuid) && AddItem(item))
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 208, "Replace", itemGuid);
                                        else
                                            syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Replace", itemGuid);
                                    }
                                }
                                else if (DeleteItem(smGuid) && AddItem(item))
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 200, "Replace", itemGuid);
                                else
                                    syncStatus += SyncMlXml.GetSyncCmdStatusXml(lastCmdID++, Header.messageID, cmdid, 500, "Replace", itemGuid);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.Message;
            }

            return syncStatus;
        }

        /// <summary>
        /// Accepts three shapes: yyyyMMddTHHmmssZ gives UTC, yyyyMMddTHHmmss gives LOCAL, and
        /// yyyy-MM-dd gives midnight LOCAL. ParseExact throws on anything else, and null text
        /// throws on Contains.
        /// </summary>
        public static DateTimeZone GetDate(string dateText)
        {
            if (dateText.Contains("T"))
            {   // date/time
                if (dateText.EndsWith("Z", System.StringComparison.InvariantCultureIgnoreCase))
                    return new DateTimeZone(System.DateTime.ParseExact(dateText.Replace("T", " ").TrimEnd(new char[] { 'Z' }), "yyyyMMdd HHmmss", null), "UTC");
                return new DateTimeZone(System.DateTime.ParseExact(dateText.Replace("T", " "), "yyyyMMdd HHmmss", null), "LOCAL");
            }

            return new DateTimeZone(System.DateTime.ParseExact(dateText, "yyyy-MM-dd", null), "LOCAL");
        }

        /// <summary>
        /// Only the hour is compared: 13:00 moves to the following midnight, while 12:59 stays at
        /// midnight of the same day.
        /// </summary>
        public static System.DateTime RoundDate(System.DateTime original)
        {
            if (original.TimeOfDay.Hours > 12)
                return original.AddDays(1).Date;

            return original.Date;
        }

        /// <summary>
        /// Strips dashes and colons from the sortable pattern; for example, a DateTimeZone at
        /// 08:30:00 in UTC gives yyyyMMddT083000Z.
        /// </summary>
        public static string GetDate(object date)
        {
            if (date is DateTimeZone)
                return ((DateTimeZone)date).Date.ToString("s").Replace("-", "").Replace(":", "") + (((DateTimeZone)date).TimeZone == "UTC" ? "Z" : "");
            
            // A plain DateTime keeps only its date, so the time is always T000000, and Z is always
            // appended regardless of Kind. MinValue, null or any other type gives an empty string.
            if (date is System.DateTime)
            {
                if ((System.DateTime)date == System.DateTime.MinValue)
                    return "";

                System.DateTime dtConverted = (System.DateTime)date;

                return dtConverted.Date.ToString("s").Replace("-", "").Replace(":", "")+"Z";
            }

            return "";
        }
    }
}
