using System;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc
{
	[Serializable]
	[XmlType(Namespace = "http://tempuri.org/")]
	public class MessageCountResult
	{
		public bool Result;
		public int ResultCode;
		public string Message;
		public int messageCount;
	}
}
