using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
	/// <summary>
	/// Builds the LDAP messages the server sends
	/// </summary>
	internal class ResponseHelper
	{
		private ResponseHelper()
		{
		}

		/// <summary>
		/// An LDAPMessage answering the message: SEQUENCE { messageID, [APPLICATION n] { resultCode,
		/// matchedDN "", diagnosticMessage "" } }
		/// </summary>
		public static byte[] BuildBasicResponse(ClientMessage message, ApplicationIdentifier responseAppID, ResultCode resultCode)
		{
			byte[] result = Bytes.Join(
				new CustomType(DataType.Enumerated, Encoding.Primitive, Bytes.GetBytes((int)resultCode)).AllBytes,
				new Utf8String("").AllBytes,
				new Utf8String("").AllBytes);
			return BuildMessage(message, responseAppID, result);
		}

		/// <summary>
		/// An LDAPMessage with the message's ID whose operation has the tag and content given
		/// </summary>
		public static byte[] BuildMessage(ClientMessage message, ApplicationIdentifier appID, byte[] content)
		{
			byte[] operation = Bytes.Join(new byte[] { appID.Byte }, new DataLength(content.Length).Bytes, content);
			byte[] body = Bytes.Join(new Integer(message.MessageID, true).AllBytes, operation);
			Identifier sequence = new Identifier(Class.Universal, Encoding.Constructed, DataType.SequenceOrSequenceOf);
			return Bytes.Join(new byte[] { sequence.Byte }, new DataLength(body.Length).Bytes, body);
		}

		public static ServerMessage BuildServerMessage(ClientMessage message, LdapApplication responseApplication, byte[] data)
		{
			return new ServerMessage(message.AppID,
				new ApplicationIdentifier(Class.Application, Encoding.Constructed, responseApplication), data);
		}
	}
}
