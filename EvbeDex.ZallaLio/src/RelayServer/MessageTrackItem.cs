using System;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Tracks state for a single message being delivered or attempted to be delivered
    /// </summary>
    public class MessageTrackItem
    {
        public bool writtenToStats = false;
        public bool sent = false;
        public MessageEndPointsItem endPoint;

        public MessageTrackItem(string from, string to)
        {
            writtenToStats = false;
            sent = false;
            endPoint = new MessageEndPointsItem(from, to);
        }
    }

    /// <summary>
    /// Holder of from and to address for a message delivery attempt
    /// </summary>
    public class MessageEndPointsItem 
    {
        public string from = "";
        public string to = "";
        public string toLow = "";

        public MessageEndPointsItem(string from, string to)
        {
            this.from = from;
            this.to = to;
            this.toLow = to.ToLowerInvariant();
        }

        private bool isIntraDomainTraffic = false;
        private bool isIntraDomainTrafficCalculated = false;
        public bool IsIntraDomainTraffic
        {
            get
            {
                // Computed once and cached; from and to must not change after first read.
                if (!isIntraDomainTrafficCalculated)
                {
                    // If from and to share the same domain, then IntraDomainTraffic = true;
                    string[] fromParts = from.Split('@');
                    // Addresses without exactly one '@' in both sides count as not intra-domain,
                    // e.g. "a@b@c" or an empty string.
                    if (fromParts.Length == 2)
                    {
                        string[] toParts = to.Split('@');
                        if (toParts.Length == 2)
                            isIntraDomainTraffic = (fromParts[1].ToLowerInvariant() == toParts[1].ToLowerInvariant());
                    }

                    isIntraDomainTrafficCalculated = true; 
                }

                return isIntraDomainTraffic;
            }
        }
    }
}
