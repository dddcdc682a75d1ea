/*
 * Builds the SyncML fragments the sync handlers put into a reply: status replies, Add, Replace and
 * Delete commands, alerts, device info requests and bare items. Each method fills a fixed template
 * with string.Format or a StringBuilder and returns the text. The caller passes a command id from
 * its running counter and joins the results. Only the item data and URIs in Add and Replace are
 * XML-escaped; the other values go in as given.
 */
using System;
using System.Text;
using System.Collections.Generic;
using EvbeDex;
using EvbeDex.ZallaLio.Remoting;
namespace QualeLio.HelperClasses.XML
{
    public static class SyncMlXml
    {
        /// <summary>
        /// An empty Sync element is appended after the Status.
        /// </summary>
        public static string GetFinalStatusXml(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode)
        {
            string statusResponse =
                string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data></Status><Sync/>", lastCmdID, messageID, commandRef, commandName, statusCode);
            return statusResponse;
        }

        /// <summary>
        /// Places the status code in Data and the challenge format and type in the Chal element's
        /// Meta.
        /// </summary>
        public static string GetFailedAuth(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI, string format, string type)
        {
            string statusResponse =
                string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><TargetRef>{4}</TargetRef><SourceRef>{5}</SourceRef><Chal><Meta><Format xmlns='syncml:metinf'>{7}</Format><Type xmlns='syncml:metinf'>{8}</Type></Meta></Chal><Data>{6}</Data></Status>", lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, format, type);
            return statusResponse;
        }

        /// <summary>
        /// TargetRef appears only when targetLocURI is given; its {4} placeholder is added to the
        /// template before formatting. With an anchor, Data comes before SourceRef, and an Item
        /// carrying the Next anchor is added.
        /// </summary>
        public static string GetStatusXml(int lastCmdID, int messageID, int commandRef, string commandName, int statusCode, string anchorNextRemote, string targetLocURI, string sourceLocURI)
        {
            string targetRef = string.Empty;
            if (!string.IsNullOrEmpty(targetLocURI)) targetRef = "<TargetRef>{4}</TargetRef>";

            if (string.IsNullOrEmpty(anchorNextRemote))
            {
                string statusResponse =
                    string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + targetRef + "<SourceRef>{5}</SourceRef><Data>{6}</Data></Status>",
                                  lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode);
                return statusResponse;
            }

            string statusResponse2 =
                string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd>" + targetRef + "<Data>{6}</Data><SourceRef>{5}</SourceRef><Item><Data><Anchor xmlns='syncml:metinf'><Next>{7}</Next></Anchor></Data></Item></Status>",
                              lastCmdID, messageID, commandRef, commandName, targetLocURI, sourceLocURI, statusCode, anchorNextRemote);
            return statusResponse2;
        }

        /// <summary>
        /// SyncBase uses this for per-item statuses. Here Data precedes SourceRef, and an empty
        /// sourceRef gives an empty SourceRef element.
        /// </summary>
        public static string GetSyncCmdStatusXml(int lastCmdID, int messageID, int commandRef, int statusCode, string commandName, string sourceRef)
        {
            string statusResponse =
                string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>{4}</Data><SourceRef>{5}</SourceRef></Status>",
                              lastCmdID, messageID, commandRef, commandName, statusCode, sourceRef);
            return statusResponse;
        }

        /// <summary>
        /// Always reports 406.
        /// </summary>
        public static string GetNotSupportedStatusXml(int lastCmdID, int messageID, int commandRef, string commandName)
        {
            string statusResponse =
                string.Format("<Status><CmdID>{0}</CmdID><MsgRef>{1}</MsgRef><CmdRef>{2}</CmdRef><Cmd>{3}</Cmd><Data>406</Data></Status>",
                              lastCmdID, messageID, commandRef, commandName);
            return statusResponse;
        }

        /// <summary>
        /// Encoding happens only when encodeFormat is "b64" in any case; Format receives the label
        /// exactly as passed.
        /// </summary>
        public static string GetAddItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemData)
        {
            if (encodeFormat.ToLower() == "b64")
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));

            string xml = string.Format("<Add><CmdID>{0}</CmdID><Meta><Format xmlns='syncml:metinf'>{1}</Format><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Source><LocURI>{3}</LocURI></Source><Data>{4}</Data></Item></Add>",
                 lastCmdID, encodeFormat, metaType, System.Security.SecurityElement.Escape(itemSourceURI), System.Security.SecurityElement.Escape(itemData));
            return xml;
        }

        /// <summary>
        /// The template uses only the target URI, so itemSourceURI does not appear in the output.
        /// </summary>
        public static string GetReplaceItemXml(int lastCmdID, string encodeFormat, string metaType, string itemSourceURI, string itemTargetURI, string itemData)
        {
            if (encodeFormat.ToLower() == "b64")
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));

            string xml = string.Format("<Replace><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>{2}</Type></Meta><Item><Target><LocURI>{5}</LocURI></Target><Meta><Format xmlns='syncml:metinf'>{1}</Format></Meta><Data>{4}</Data></Item></Replace>",
                 lastCmdID, encodeFormat, metaType, itemSourceURI, System.Security.SecurityElement.Escape(itemData), System.Security.SecurityElement.Escape(itemTargetURI));
            return xml;
        }

        /// <summary>
        /// Each id becomes its own Item without escaping, and an empty list yields a Delete with no
        /// items. Lines end in CRLF.
        /// </summary>
        public static string GetDeleteItemXml(int lastCmdID, string format, List<string> ids)
        {
            StringBuilder strXml = new StringBuilder();

            strXml.AppendLine("<Delete>");
            strXml.AppendFormat("<CmdID>{0}</CmdID>\r\n", lastCmdID);
            strXml.AppendLine("<Meta>");
            strXml.AppendFormat("<Type xmlns='syncml:metinf'>{0}</Type>\r\n", format);
            strXml.AppendLine("</Meta>");

            foreach (string id in ids)
                strXml.AppendFormat("<Item><Target><LocURI>{0}</LocURI></Target></Item>\r\n", id);

            strXml.AppendLine("</Delete>");

            return strXml.ToString();
        }

        /// <summary>
        /// LocURI is devname with a ./ prefix.
        /// </summary>
        public static string GetDeviceInfo(int lastCmdID, string devname)
        {
            string xml = string.Format("<Get><CmdID>{0}</CmdID><Meta><Type xmlns='syncml:metinf'>application/vnd.syncml-devinf+xml</Type></Meta><Item><Target><LocURI>./{1}</LocURI></Target></Item></Get>",
                 lastCmdID, devname);
            return xml;
        }

        /// <summary>
        /// The Last and Next anchors go into the item's Meta, and the alert code goes into Data.
        /// </summary>
        public static string GetItemAlertXml(int lastCmdID, int statusCode, string targetLocURI, string sourceLocURI, string anchorLast, string anchorNext)
        {
            string xml = string.Format("<Alert><CmdID>{0}</CmdID><Data>{1}</Data><Item><Target><LocURI>{2}</LocURI></Target><Source><LocURI>{3}</LocURI></Source><Meta><Anchor xmlns='syncml:metinf'><Last>{4}</Last><Next>{5}</Next></Anchor></Meta></Item></Alert>",
                lastCmdID, statusCode, targetLocURI, sourceLocURI, anchorLast, anchorNext);
            return xml;
        }

        /// <summary>
        /// Data and URI are not escaped here, unlike GetAddItemXml; base64 output contains no XML
        /// special characters.
        /// </summary>
        public static string GetItemXml(string targetLocURI, string itemData, string encodeFormat)
        {
            if (encodeFormat.ToLower() == "b64")
                itemData = Convert.ToBase64String(Encoding.UTF8.GetBytes(itemData));

            string xml = string.Format("<Item><Target><LocURI>{0}</LocURI></Target><Data>{1}</Data></Item>", targetLocURI, itemData);
            return xml;
        }
    }
}
