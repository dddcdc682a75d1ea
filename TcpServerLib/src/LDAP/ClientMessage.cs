using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// One LDAPMessage from the client: SEQUENCE { messageID INTEGER, protocolOp, controls OPTIONAL }
	/// (RFC 4511, 4.1.1)
	/// </summary>
	internal class ClientMessage
	{
		private byte[] _content;
		private int _messageID;
		private ApplicationIdentifier _appID;
		private int _ldapDataIndex;

		public ClientMessage(byte[] bytes)
		{
			_content = bytes;
			Contract.Array.RequireIndex(bytes, 1, "Message is too short.");
			DataLength length = new DataLength(bytes, 1);
			int index = 1 + length.Bytes.Length;
			Integer messageID = new Integer(bytes, index, true);
			_messageID = messageID.Value;
			index += messageID.AllBytes.Length;
			Contract.Array.RequireIndex(bytes, index, "Message has no operation.");
			_appID = new ApplicationIdentifier(bytes[index]);
			index++;
			DataLength opLength = new DataLength(bytes, index);
			_ldapDataIndex = index + opLength.Bytes.Length;
		}

		/// <summary>
		/// The whole message as received
		/// </summary>
		public byte[] Content
		{
			get { return _content; }
		}

		public int MessageID
		{
			get { return _messageID; }
		}

		/// <summary>
		/// The tag of the protocol operation
		/// </summary>
		public ApplicationIdentifier AppID
		{
			get { return _appID; }
		}

		/// <summary>
		/// Where the content of the protocol operation starts in Content
		/// </summary>
		public int LdapDataIndex
		{
			get { return _ldapDataIndex; }
		}
	}
}
