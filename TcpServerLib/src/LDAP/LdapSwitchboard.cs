/*
 * Keeps per-connection LDAP state and routes each client message to a handler chosen by its
 * application tag. Only a bind request may run before a successful bind; any other request raises
 * AbortException. After each bind, the authenticated flag, email address and search domain are
 * taken from that bind.
 */
using TcpServerLib;
using TcpServerLib.LDAP.ClientApplications;
using TcpServerLib.LDAP.BER;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP
{
	internal class LdapSwitchboard
	{
		bool _authenticated=false;
		Domain searchDomain;
		string emailAddress="";

		LdapApplication _currentApp;
		
		public LdapSwitchboard()
		{}

		public ServerMessage Process(ClientMessage message)
		{
			// Set before the authentication check, so LastProcessedApplication also reports
			// rejected requests.
			_currentApp=message.AppID.Application;
			LdapProcess process=null;

			switch (_currentApp)
			{
				case LdapApplication.BindRequest:
					process = new TcpServerLib.LDAP.ClientApplications.BindRequest();
					break;
				case LdapApplication.UnbindRequest:
					process = new TcpServerLib.LDAP.ClientApplications.UnbindRequest();
					break;
				case LdapApplication.SearchRequest:
					// The email address saved by the last bind is passed to searches.
					process = new TcpServerLib.LDAP.ClientApplications.SearchRequest(this.emailAddress);
					break;
				case LdapApplication.AbandonRequest:
					process = new TcpServerLib.LDAP.ClientApplications.AbandonRequest();
					break;
				default:
					process = new UnimplementedRequest();
					break;
			}

			if (_currentApp == LdapApplication.BindRequest || _authenticated)
			{
				ServerMessage serverMessage =  process.Process(message);

				// Every bind overwrites this state, so a later bind reporting not authenticated
				// removes access.
				if (_currentApp == LdapApplication.BindRequest)
				{
					_authenticated=((BindRequest)process).Authenticated;
					emailAddress=((BindRequest)process).emailAddress;
					this.searchDomain=((BindRequest)process).SearchDomain;
				}

				return serverMessage;				
			}
			else
				throw new AbortException("Client did not authenticate. Access denied.");
		}

		
		/// <summary>
		/// Get the last ldapApplication processed by this instance 
		/// </summary>
		public LdapApplication LastProcessedApplication
		{
			get {return _currentApp;}
		}


	}
}
