using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// A mutable list of SSL bindings, one per IP address.
    /// </summary>
    [Serializable()]
    public class SSLSettings
    {


        /// <summary>
        /// Adds an SSL Setting to the list of settings.
        /// </summary>
        /// <param name="setting"></param>
        public void Add(SSLSetting setting)
        {
            // Duplicates are not checked, so the same IP can be added more than once.
            settings.Add(setting);
        }


        /// <summary>
        /// Clear the settings.
        /// </summary>
        public void Clear()
        {
            settings.Clear();
        }
        /// <summary>
        /// The list of SSL Settings.
        /// </summary>

        public List<SSLSetting> settings = new List<SSLSetting>();
      
    }

    [Serializable()]
    public class SSLSetting
    {
        /// <summary>
        /// SMTP, POP and IMAP are the port numbers bound to the IP. Type and Certificate are stored
        /// as given.
        /// </summary>
        public SSLSetting(string guid, string IP, int SMTP, int POP, int IMAP, string Type, string Certificate)
        {
            this.guid = guid;
            this.IP = IP;
            this.SMTP = SMTP;
            this.POP = POP;
            this.IMAP = IMAP;
            this.Type = Type;
            this.Certificate = Certificate;



        }
        public string guid;
        public string IP;
        public int SMTP;
        public int POP;
        public int IMAP;
        public string Type;
        public string Certificate;
    }




}
