using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Orders the spool list by the web's sort string: a column key ("filename", "from", "size",
    /// "totalrecipients", "timeinspool", "deliveryattempts", "nextdeliveryattempt", "status",
    /// "spoolname", "priority"), optionally followed by " desc".
    /// </summary>
    public class SpoolMessageDataSorter : IComparer<SpoolMessageData>
    {
        private string key;
        private bool descending;

        public SpoolMessageDataSorter(string sortStr)
        {
            string[] parts = sortStr.Trim().ToLowerInvariant().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            key = parts.Length > 0 ? parts[0] : "";
            descending = parts.Length > 1 && parts[1] == "desc";
        }

        public int Compare(SpoolMessageData x, SpoolMessageData y)
        {
            int result;
            switch (key)
            {
                case "filename": result = String.Compare(x.fileName, y.fileName, StringComparison.OrdinalIgnoreCase); break;
                case "from": result = String.Compare(x.from, y.from, StringComparison.OrdinalIgnoreCase); break;
                case "size": result = x.size.CompareTo(y.size); break;
                case "totalrecipients": result = x.TotalRecipients.CompareTo(y.TotalRecipients); break;
                // Time in spool grows as the creation date gets older.
                case "timeinspool": result = y.creationDate.CompareTo(x.creationDate); break;
                case "deliveryattempts": result = x.deliveryAttempts.CompareTo(y.deliveryAttempts); break;
                case "nextdeliveryattempt": result = x.nextDeliveryAttempt.CompareTo(y.nextDeliveryAttempt); break;
                case "status": result = String.Compare(x.status.ToString(), y.status.ToString(), StringComparison.OrdinalIgnoreCase); break;
                case "spoolname": result = String.Compare(x.spoolName, y.spoolName, StringComparison.OrdinalIgnoreCase); break;
                case "priority": result = x.priority.CompareTo(y.priority); break;
                default: result = 0; break;
            }
            return descending ? -result : result;
        }
    }
}
