using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications
{
	/// <summary>
	/// Answers a request the server does not carry out (add, modify, delete, compare, extended ...)
	/// with unwillingToPerform; a request without a response type gets no reply
	/// </summary>
	internal class UnimplementedRequest : LdapProcess
	{
		public override ServerMessage Process(ClientMessage message)
		{
			LdapApplication response;
			switch (message.AppID.Application)
			{
				case LdapApplication.ModifyRequest:
				case LdapApplication.AddRequest:
				case LdapApplication.DelRequest:
				case LdapApplication.ModifyDNRequest:
				case LdapApplication.CompareRequest:
				case LdapApplication.ExtendedRequest:
					response = message.AppID.Application + 1;
					break;
				default:
					return new ServerMessage(message.AppID, message.AppID, null);
			}
			ApplicationIdentifier responseAppID = new ApplicationIdentifier(Class.Application, Encoding.Constructed, response);
			return Common.ResponseHelper.BuildServerMessage(message, response,
				Common.ResponseHelper.BuildBasicResponse(message, responseAppID, Common.ResultCode.UnwillingToPerform));
		}
	}
}
