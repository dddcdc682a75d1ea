/*
 * Handles an LDAP bind request. It reads the version, name and password in sequence from the
 * message content, starting at LdapDataIndex and moving an index forward by each element's full
 * size. It then checks the credentials against the data provider and returns a BindResponse
 * carrying a result code. The Authenticated flag and the domain it records are exposed for later
 * requests on the same object.
 */
using TcpServerLib.LDAP.BER;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP.ClientApplications
{
	internal class BindRequest : LdapProcess
	{
		private bool _authenticated;
		private Domain searchDomain;
                /// <summary>
                /// Set to the full bind name, and only when authentication succeeds.
                /// </summary>
                public string emailAddress = "";

		public BindRequest()
		{
		}

		#region LdapProcess Members

		public override ServerMessage Process(ClientMessage message)
		{
			// The response keeps the request's BER class and encoding; only the application tag
			// changes to BindResponse.
			ApplicationIdentifier responseAppID = new ApplicationIdentifier(message.AppID.BerClass, message.AppID.BerEncoding,
			                                                                LdapApplication.BindResponse);

			int index = message.LdapDataIndex;

			Integer version = new Integer(message.Content, index, true);

			// Version 1 or below is rejected with ProtocolError before the name or password is
			// read.
			if (version.Value < 2)
			{
				_authenticated = false;
				return
					Common.ResponseHelper.BuildServerMessage(message, LdapApplication.BindResponse,
					                                         Common.ResponseHelper.BuildBasicResponse(message, responseAppID,
					                                                                                  Common.ResultCode.
					                                                                                  	ProtocolError));
			}

			index += version.AllBytes.Length;

			Utf8String name = new Utf8String(message.Content, index, true);

			index += name.AllBytes.Length;

			// Skips the single tag octet in front of the password, which is then read as length
			// and value only (includesTypeDefinition false).
			index++;

			Utf8String password = new Utf8String(message.Content, index, false);

			index += password.AllBytes.Length;

			byte[] resultData;
			// An empty name or an empty password gives InappropriateAuthentication without calling
			// AuthenticateUser.
			if (name.Value.Length > 0 && password.Value.Length > 0)
			{
                                _authenticated = ZallaLio.DataProvider.AuthenticateUser(name.Value, password.Value);
				if (_authenticated)
				{
                                	int indexName = name.Value.IndexOf('@');
                                	emailAddress = name.Value;
                                	string domainName = name.Value.Substring(indexName + 1);

                                	// We need to open an account store that this user has
                                	Domain d = ZallaLio.DataProvider.GetDomain(domainName);
                                	// SearchDomain is only assigned on a successful bind, so a
                                	// failed bind leaves any earlier value in place.
                                	searchDomain = d;

                                	resultData = Common.ResponseHelper.BuildBasicResponse(message, responseAppID,
                                	                                                      Common.ResultCode.Success);
				}
				else
				{
					resultData = Common.ResponseHelper.BuildBasicResponse(message, responseAppID,
					                                                      Common.ResultCode.InvalidCredentials);
				}
			}
			else
			{
				_authenticated = false;
				resultData = Common.ResponseHelper.BuildBasicResponse(message, responseAppID,
				                                                      Common.ResultCode.InappropriateAuthentication);
			}

			return Common.ResponseHelper.BuildServerMessage(message, LdapApplication.BindResponse, resultData);
		}

		#endregion

		public bool Authenticated
		{
			get { return _authenticated; }
		}

		public Domain SearchDomain
		{
			get { return searchDomain; }
		}
	}
}
