/*
 * Describes one SpamAssassin server (name, IP, port, multithread and enabled flags) along with
 * counters and a lock object for tracking its use, and moves its settings to and from XML.
 * SaveToXml writes one element per setting under the given tag, and LoadFromXml reads those same
 * element names back, so the two must stay in step. QueueContains finds a server in a queue by IP
 * alone.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    public class SpamAssassinVars
    {
        public string SpamAssassinServerName;
        public string SpamAssassinIP;
        public int SpamAssassinPort;
        public bool SpamAssassinMultithread;
        public bool Enabled;
        public DateTime downTime = new DateTime();
        public int ConsecutiveFailures = 0;
        public int count = 0;

        public int current = 0;
        public int totalConnections = 0;
        public bool locked = false;
        public object lockerObj = new object();

        public SpamAssassinVars(string name, string ip, int port, bool multi, bool enabled, DateTime downtime)
        {
            SpamAssassinServerName = name;
            SpamAssassinIP = ip;
            SpamAssassinPort = port;
            SpamAssassinMultithread = multi;
            Enabled = enabled;
            downTime = downtime;
            lockerObj = "free";

        }

        public static bool QueueContains(Queue<SpamAssassinVars> Q, SpamAssassinVars sav)
        {
            foreach (SpamAssassinVars sa in Q)
            {
                // Only the IP is compared, so entries with the same IP and different ports count
                // as one.
                if (sa.SpamAssassinIP == sav.SpamAssassinIP) return true;
            }
            return false;
        }

        public void SaveToXml(XmlTextWriter writer, string tagName)
        {
            writer.WriteStartElement(tagName);

            writer.WriteElementString("SpamAssassinServerName", SpamAssassinServerName);
            writer.WriteElementString("SpamAssassinIP", SpamAssassinIP);
            writer.WriteElementString("SpamAssassinPort", SpamAssassinPort.ToString());
            // Booleans are written as True or False, which bool.TryParse in LoadFromXml reads
            // back.
            writer.WriteElementString("SpamAssassinMultithread", SpamAssassinMultithread.ToString());
            writer.WriteElementString("SpamAssassinEnabledIn", Enabled.ToString());

            writer.WriteEndElement();
        }

        public static SpamAssassinVars LoadFromXml(XmlTextReader reader, string tagName)
        {
            var ip = "";
            var name = "";
            // Port 783 is used when no port element is present; a port that fails to parse becomes
            // 0, because int.TryParse sets its out value to 0 on failure.
            var port = 783;
            var multiThreaded = false;
            var enabled = true;
            var currentElement = "";

            while (reader.Read())
            {
                // Reading stops at the closing tag that matches tagName case-insensitively,
                // leaving the reader on that end element.
                if (reader.NodeType == XmlNodeType.EndElement &&
                    reader.Name.ToLowerInvariant() == tagName.ToLowerInvariant())
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The last start tag seen decides which field the next text node fills;
                    // element names are matched case-insensitively.
                    currentElement = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch(currentElement.ToLowerInvariant())
                    {
                        case "spamassassinservername":
                            name = reader.Value;
                            break;
                        case "spamassassinip":
                            ip = reader.Value;
                            break;
                        case "spamassassinport":
                            int.TryParse(reader.Value, out port);
                            break;
                        case "spamassassinmultithread":
                            bool.TryParse(reader.Value, out multiThreaded);
                            break;
                        case "spamassassinenabledin":
                            // A value that fails to parse turns enabled to false, even though it
                            // defaults to true.
                            bool.TryParse(reader.Value, out enabled);
                            break;
                    }
                }
            }
            // A block with no IP yields null; loaded servers start with DateTime.MinValue as their
            // down time.
            if (ip != "")
                return new SpamAssassinVars(name, ip, port, multiThreaded, enabled, DateTime.MinValue);

            return null;

        }
    }
}
