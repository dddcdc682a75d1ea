/*
 * Base settings for a TCP server: a name, a socket limit, and paths for the main log and the
 * message-ID log. The defaults are 20 sockets, the name "Generic" and fixed files at the root of
 * drive C.
 */
using System.Collections;

namespace TcpServerLib
{
	public class TcpServerSettings
	{
        private ArrayList ipEndPointList    = new ArrayList();

		private int	    maxSockets			= 20;
        private string  logFilePath         = "c:\\tcpLog.log";
        private string  name                = "Generic";
        private string  msgIDLog            = "c:\\MessageID.log";


        public TcpServerSettings()
        {
        }
        
        public string MessageIDLogFilePath
        {
            get{return msgIDLog;}
            set{msgIDLog = value;}
        }

		public string Name
		{
			get{return name;}
			set{name = value;}
		}
		
		public string LogFilePath
		{
            get{return logFilePath;}
            set{logFilePath = value;}
		}

		public int MaxSockets
		{
            get{return maxSockets;}
            set{maxSockets = value;}
		}

	}
}
