namespace EvbeDex.ZallaLio.RelayServer
{
	using System;
	using System.IO;
	using System.Text;

	using EvbeDex.Common;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;


    /// <summary>
    /// Creates a copy of the message to drop into the spool
    /// </summary>
    public class MessageCopier
    {
        //data
        private Mailman mailman = Mailman.Get();
        public bool isList = false;
        public string listAddress = "";

        private MimeReader message;
        private string from = "";


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">The message to copy</param>
        /// <param name="from">The return-path to send the copied message from</param>
        public MessageCopier(MimeReader message, string from)
        {
            this.message = message;
            this.from = from;
        }


        /// <summary>
        /// Adds a copy of the message to the spool
        /// </summary>
        /// <param name="recipients">The recipients of the message copy</param>
        public void AddCopyToSpool(string[] recipients)
        {
            StringBuilder recipientLine = new StringBuilder();

            MessageCloner cloner = new MessageCloner(message.FilePath);
            string filename = mailman.GetUniqueSpoolFileName();

            SpoolManager spoolManager = new SpoolManager();
            string spoolFilePath = System.IO.Path.Combine(spoolManager.NextPath, filename);

            string spoolMessagePath = String.Format("{0}.eml", spoolFilePath);
            string spoolHeaderPath = String.Format("{0}.hdr", spoolFilePath);

            // Throws when recipients is empty; callers must pass at least one.
            recipientLine.Append(recipients[0]);
            for (int i = 1; i < recipients.Length; i++)
            {
                recipientLine.AppendFormat(",{0}", recipients[i]);
            }

            // Tick count plus the unique spool file name keeps the message id distinct for each
            // copy.
            cloner.header["message-id"] = string.Format("<{0}_{1}@{2}>", System.Environment.TickCount, filename, mailman.settings.hostName);
            // The message body is written before the status file so the spool never sees a status
            // file without its message.
            cloner.Write(spoolMessagePath);

            using (StreamWriter sw = new StreamWriter(spoolHeaderPath, false, System.Text.Encoding.Default))
            {
                // The first line marks the entry as complete; any status other than "Writing" or
                // "Failed" is read as written.
                sw.WriteLine("Finished");
                // Line order is fixed: status, return path, then comma-separated recipients, then
                // optional "name: value" lines.
                sw.WriteLine(from);
                sw.WriteLine(recipientLine.ToString());

                if (isList)
                {
                    sw.WriteLine(String.Format("list: {0}", listAddress));
                    sw.WriteLine(String.Format("messageType: {0}", (int)SpoolMessageType.MailingList));
                    sw.WriteLine(String.Format("auth: {0}", listAddress));
                }
            }
        }
    }
}
