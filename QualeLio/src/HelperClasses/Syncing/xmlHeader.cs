namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// The SyncHdr of a SyncML request: versions, session and message, the device (source) and server (target)
    /// addresses and the credentials.
    /// </summary>
    public class xmlHeader
    {
        public string verDTD = "1.1";
        public string verProto = "SyncML/1.1";
        public string sessionID = "";
        public int messageID;
        public string targetLocURI = "";
        public string sourceLocURI = "";
        public string credFormat = "";
        public string credType = "";
        public string credData = "";
        public string nextNonce = "";
    }
}
