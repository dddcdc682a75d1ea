using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.XML;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// One SyncML message of a device session: reads the request's header and commands (Alert, Sync with its Add,
    /// Replace and Delete, Map, Put) and builds the response in Response: the statuses, the server's alerts and
    /// the server's changes for each database the device syncs.
    /// </summary>
    public class SyncML
    {
        public SyncSession UserSession;
        public xmlHeader Header = new xmlHeader();
        public XmlDocument Response;
        public int LastCommand = 1;
        private XmlDocument request;
        private string ns = "SYNCML:SYNCML1.1";
        private bool final;

        public SyncML(XmlDocument request, SyncSession userSession)
        {
            this.request = request;
            UserSession = userSession;
        }

        /// <summary>
        /// The signed-in user of the session; null until one signed in.
        /// </summary>
        public UserData MemberData
        {
            get { return UserSession.MemberInfo == UserData.Empty ? null : UserSession.MemberInfo; }
            set { UserSession.MemberInfo = value ?? UserData.Empty; }
        }

        public int MessageID
        {
            get { return Header.messageID; }
        }

        public int LastMessageID
        {
            get { return Header.messageID - 1; }
        }

        /// <summary>
        /// True once the device marked its message final.
        /// </summary>
        public bool CloseConnection
        {
            get { return final; }
        }

        /// <summary>
        /// Reads the SyncHdr and starts the response with the header answering it. False when there is no header.
        /// </summary>
        public bool ProcessHeader(XmlDocument doc)
        {
            XmlNode hdr = Child(doc.DocumentElement, "SyncHdr");
            if (hdr == null)
                return false;
            string verDTD = XmlHelper.GetNodeValue("synchdr", "verdtd", hdr);
            if (verDTD.Length > 0)
            {
                Header.verDTD = verDTD;
                ns = "SYNCML:SYNCML" + verDTD;
            }
            string verProto = XmlHelper.GetNodeValue("synchdr", "verproto", hdr);
            if (verProto.Length > 0)
                Header.verProto = verProto;
            Header.sessionID = XmlHelper.GetNodeValue("synchdr", "sessionid", hdr);
            int.TryParse(XmlHelper.GetNodeValue("synchdr", "msgid", hdr), out Header.messageID);
            Header.targetLocURI = XmlHelper.GetNodeValue("target", "locuri", Child(hdr, "Target"));
            Header.sourceLocURI = XmlHelper.GetNodeValue("source", "locuri", Child(hdr, "Source"));
            XmlNode cred = Child(hdr, "Cred");
            if (cred != null)
            {
                Header.credFormat = XmlHelper.GetNodeValue("meta", "format", cred);
                Header.credType = XmlHelper.GetNodeValue("meta", "type", cred);
                Header.credData = XmlHelper.GetNodeValue("cred", "data", cred);
                // basic authentication is base64 unless the device names another format
                if (Header.credFormat.Length == 0 && Header.credType.ToLowerInvariant().EndsWith("auth-basic"))
                    Header.credFormat = "b64";
            }
            UserSession.DeviceName = Header.sourceLocURI;

            string respURI = "";
            if (HttpContext.Current != null)
                respURI = "<RespURI>" + SecurityElement.Escape(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path) + "?sessionID=" + UserSession.SessionID) + "</RespURI>";
            Response = new XmlDocument();
            Response.AppendChild(Response.CreateElement("SyncML", ns));
            AddToResponse("SyncML", string.Format("<SyncHdr><VerDTD>{0}</VerDTD><VerProto>{1}</VerProto><SessionID>{2}</SessionID><MsgID>{3}</MsgID><Target><LocURI>{4}</LocURI></Target><Source><LocURI>{5}</LocURI></Source>{6}</SyncHdr><SyncBody/>",
                SecurityElement.Escape(Header.verDTD), SecurityElement.Escape(Header.verProto), SecurityElement.Escape(Header.sessionID), Header.messageID,
                SecurityElement.Escape(Header.sourceLocURI), SecurityElement.Escape(Header.targetLocURI), respURI));
            return true;
        }

        /// <summary>
        /// Appends the xml (elements of the SyncML namespace unless they name another) to the first response
        /// element named parentNode.
        /// </summary>
        public void AddToResponse(string parentNode, string xmlToAdd)
        {
            if (string.IsNullOrEmpty(xmlToAdd))
                return;
            XmlDocument temp = new XmlDocument();
            temp.XmlResolver = null;
            temp.LoadXml("<w xmlns='" + ns + "'>" + xmlToAdd + "</w>");
            XmlNode parent = Response.DocumentElement.LocalName == parentNode ? Response.DocumentElement : Response.GetElementsByTagName(parentNode, ns)[0];
            foreach (XmlNode node in temp.DocumentElement.ChildNodes)
                parent.AppendChild(Response.ImportNode(node, true));
        }

        /// <summary>
        /// Answers the commands of the request's SyncBody; a session not signed in gets none answered.
        /// </summary>
        public string ProcessCommands()
        {
            XmlNode body = Child(request.DocumentElement, "SyncBody");
            if (UserSession.Authenticated && body != null)
            {
                if (!HasHeaderStatus())
                    AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, 0, "SyncHdr", 200, "", Header.targetLocURI, Header.sourceLocURI));
                foreach (XmlNode cmd in body.ChildNodes)
                {
                    if (cmd.NodeType != XmlNodeType.Element)
                        continue;
                    int cmdID;
                    int.TryParse(XmlHelper.GetNodeValue(cmd.LocalName, "cmdid", cmd), out cmdID);
                    switch (cmd.LocalName.ToLowerInvariant())
                    {
                        case "alert":
                            ProcessAlert(cmd, cmdID);
                            break;
                        case "sync":
                            ProcessSync(cmd, cmdID);
                            break;
                        case "map":
                            ProcessMap(cmd, cmdID);
                            break;
                        case "put":
                            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, cmdID, "Put", 200, "", "", XmlHelper.GetNodeValue("source", "locuri", cmd)));
                            break;
                        case "status":
                            break;
                        case "final":
                            final = true;
                            break;
                        default:
                            AddToResponse("SyncBody", SyncMlXml.GetNotSupportedStatusXml(LastCommand++, MessageID, cmdID, cmd.LocalName));
                            break;
                    }
                }
            }
            AddToResponse("SyncBody", "<Final/>");
            return "";
        }

        private void ProcessAlert(XmlNode cmd, int cmdID)
        {
            string code = XmlHelper.GetNodeValue("alert", "data", cmd);
            XmlNode item = Child(cmd, "Item");
            string serverDb = XmlHelper.GetNodeValue("target", "locuri", item);
            string deviceDb = XmlHelper.GetNodeValue("source", "locuri", item);
            string last = XmlHelper.GetNodeValue("anchor", "last", item);
            string next = XmlHelper.GetNodeValue("anchor", "next", item);

            Alert al = new Alert();
            al.commandID = cmdID;
            al.syncType = code;
            al.targetURI = serverDb;
            al.sourceURI = deviceDb;
            al.synAnchor.Last = last;
            al.synAnchor.Next = next;
            al.syncBase = item == null ? null : SyncBase.ClassFactory(DatabaseName(serverDb), this, request, true);
            if (al.syncBase == null)
            {
                AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, cmdID, "Alert", 404, "", serverDb, deviceDb));
                return;
            }

            GuidType type = al.syncBase.SyncType();
            SetContentType(type, XmlHelper.GetNodeValue("meta", "type", item));
            int status = 200;
            // a two-way sync whose anchor does not match the last one the server saw becomes a slow sync
            if (code == "200" && (UserSession.DeviceSettings.NextSyncFull || GetAnchor(type) != last))
            {
                status = 508;
                al.syncType = "201";
                UserSession.DeviceSettings.NextSyncFull = false;
            }
            UserSession.AddAlert(al);
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, cmdID, "Alert", status, next, serverDb, deviceDb));
            int alertCode;
            int.TryParse(al.syncType, out alertCode);
            AddToResponse("SyncBody", SyncMlXml.GetItemAlertXml(LastCommand++, alertCode, deviceDb, serverDb, GetAnchor(type), next));
        }

        private void ProcessSync(XmlNode cmd, int cmdID)
        {
            string serverDb = XmlHelper.GetNodeValue("target", "locuri", Child(cmd, "Target"));
            string deviceDb = XmlHelper.GetNodeValue("source", "locuri", Child(cmd, "Source"));
            Alert al = UserSession.GetAlert(serverDb);
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, cmdID, "Sync", al == null ? 404 : 200, "", serverDb, deviceDb));
            if (al == null)
                return;
            al.syncBase = SyncBase.ClassFactory(DatabaseName(serverDb), this, request, false);

            // each handler answers every command of its kind in the request at once
            XmlNode add = Child(cmd, "Add"), replace = Child(cmd, "Replace"), delete = Child(cmd, "Delete");
            if (add != null)
                AddToResponse("SyncBody", al.syncBase.Add(add, ref LastCommand));
            if (replace != null)
                AddToResponse("SyncBody", al.syncBase.Replace(replace, ref LastCommand));
            if (delete != null)
                AddToResponse("SyncBody", al.syncBase.Delete(delete, ref LastCommand));

            // the server's changes, unless the device only sends its own
            if (al.syncType != "202" && al.syncType != "203")
            {
                bool slow = al.syncType == "201" || al.syncType == "205";
                bool oneWay = al.syncType == "204" || al.syncType == "205";
                int syncCmdID = LastCommand++;
                StringBuilder items = new StringBuilder();
                foreach (SyncItem item in al.syncBase.GetSyncItems(slow, oneWay, ref LastCommand, al.sourceURI, al.targetURI))
                    items.Append(item.text);
                AddToResponse("SyncBody", string.Format("<Sync><CmdID>{0}</CmdID><Target><LocURI>{1}</LocURI></Target><Source><LocURI>{2}</LocURI></Source>{3}</Sync>",
                    syncCmdID, SecurityElement.Escape(al.sourceURI), SecurityElement.Escape(al.targetURI), items));
            }
            SetAnchor(al.syncBase.SyncType(), al.synAnchor.Next);
        }

        private void ProcessMap(XmlNode cmd, int cmdID)
        {
            string serverDb = XmlHelper.GetNodeValue("target", "locuri", Child(cmd, "Target"));
            string deviceDb = XmlHelper.GetNodeValue("source", "locuri", Child(cmd, "Source"));
            Alert al = UserSession.GetAlert(serverDb);
            if (al != null)
            {
                foreach (XmlNode mapItem in cmd.ChildNodes)
                {
                    if (mapItem.NodeType == XmlNodeType.Element && mapItem.LocalName == "MapItem")
                        UserSession.DeviceSettings.AddMapping(XmlHelper.GetNodeValue("target", "locuri", mapItem), XmlHelper.GetNodeValue("source", "locuri", mapItem), al.syncBase.SyncType());
                }
            }
            AddToResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID, cmdID, "Map", al == null ? 404 : 200, "", serverDb, deviceDb));
        }

        private bool HasHeaderStatus()
        {
            foreach (XmlNode status in Response.GetElementsByTagName("Status", ns))
            {
                if (XmlHelper.GetNodeValue("status", "cmd", status) == "SyncHdr")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The database a LocURI names: "./card" and "card" both give "card".
        /// </summary>
        private static string DatabaseName(string locURI)
        {
            return locURI.StartsWith("./") ? locURI.Substring(2) : locURI;
        }

        private string GetAnchor(GuidType type)
        {
            SyncMLDevice device = UserSession.DeviceSettings;
            switch (type)
            {
                case GuidType.Calendar: return device.CalSyncAnchor;
                case GuidType.Task: return device.TaskSyncAnchor;
                case GuidType.Note: return device.NoteSyncAnchor;
                default: return device.ContactSyncAnchor;
            }
        }

        private void SetAnchor(GuidType type, string anchor)
        {
            SyncMLDevice device = UserSession.DeviceSettings;
            switch (type)
            {
                case GuidType.Calendar: device.CalSyncAnchor = anchor; break;
                case GuidType.Task: device.TaskSyncAnchor = anchor; break;
                case GuidType.Note: device.NoteSyncAnchor = anchor; break;
                default: device.ContactSyncAnchor = anchor; break;
            }
        }

        /// <summary>
        /// The format the server sends a database's items in: the one the device names, else the device's
        /// earlier one, else vCard, vCalendar or plain text.
        /// </summary>
        private void SetContentType(GuidType type, string contentType)
        {
            SyncMLDevice device = UserSession.DeviceSettings;
            switch (type)
            {
                case GuidType.Calendar: device.CalTX = contentType.Length > 0 ? contentType : (device.CalTX.Length > 0 ? device.CalTX : "text/x-vcalendar"); break;
                case GuidType.Task: device.TaskTX = contentType.Length > 0 ? contentType : (device.TaskTX.Length > 0 ? device.TaskTX : "text/x-vcalendar"); break;
                case GuidType.Note: device.NoteTX = contentType.Length > 0 ? contentType : (device.NoteTX.Length > 0 ? device.NoteTX : "text/plain"); break;
                default: device.ContactTX = contentType.Length > 0 ? contentType : (device.ContactTX.Length > 0 ? device.ContactTX : "text/x-vcard"); break;
            }
        }

        private static XmlNode Child(XmlNode node, string name)
        {
            if (node == null)
                return null;
            foreach (XmlNode child in node.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && child.LocalName == name)
                    return child;
            return null;
        }
    }
}
