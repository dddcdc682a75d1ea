/*
 * Wraps one incoming sync request. The constructor loads the request stream as XML and reads the
 * VerProto element. When that element names SyncML, it builds a SyncML object that parses the
 * header. Every credential, ID and command property forwards to that object only in SyncML mode,
 * and falls back to "", 0 or false otherwise. ValidateUser decodes the header credentials and logs
 * in through RemoteWrapper once per session. It checks the global, domain and enterprise switches
 * and appends a status element for the header to the response body.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using EvbeDex.ZallaLio.Remoting;
using System.Security.Cryptography;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.UserControls;
using System.Xml.XPath;
using EvbeDex.Common;
using EvbeDex.Standards;
using QualeLio.HelperClasses.XML;

namespace QualeLio.HelperClasses.Syncing
{
	public class SyncEngine
	{
		public SyncSession UserSession;
		public SyncML syncML;

		public string userName = "";
		public string pwdEncrypted = "";

		/// <summary>
		/// Stays empty unless Initialize finds "syncml" in VerProto.
		/// </summary>
		private string syncProtocol = "";

		public SyncMLDevice DeviceSettings
		{
			get { return UserSession.DeviceSettings;  }
		}

		public string CredentialFormat
		{
			get
		{
				if (syncProtocol == "syncml")
				return syncML.Header.credFormat;

				return "";
			}

		}

		public bool CloseConnection
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.CloseConnection;

				return false;
			}
		}

		public string CredentialType
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.Header.credType;

				return "";
			}
		}

		public string CredentialData
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.Header.credData;

				return "";
			}
		}

		public string CredentialNextNonce
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.Header.nextNonce;

				return "";
			}
		}

		public int LastCommand
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.LastCommand;

				return 0;
			}
			// Unlike the getter, the setter writes to syncML without checking the protocol. In
			// ValidateUser, "LastCommand++" reads the value, then writes back value+1: with 3
			// stored, the status gets command ID 3 and the stored value becomes 4.
			set
			{
				syncML.LastCommand = value;
			}
		}
		public string SessionID
		{
			get
			{
				if (syncProtocol == "syncml")
				return syncML.Header.sessionID;

				return "";
			}
		}
		public string SourceLocURI
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.Header.sourceLocURI;

				return "";

			}
		}

		public string TargetLocURI
		{
			get
			{
				if (syncProtocol == "syncml")
					return syncML.Header.targetLocURI;

				return "";
			}
		}

		public XmlDocument GetSyncMLResponse()
		{
			return syncML.Response;
		}

		public int MessageID()
		{
			return syncML.MessageID;
		}

		public int LastMessageID()
		{
			return syncML.LastMessageID;
		}

		public void AddResponse(string parentNode, string xmlToAdd)
		{
			if (syncProtocol == "syncml")
				syncML.AddToResponse(parentNode, xmlToAdd);
		}

		public string ProcessCommands()
		{
			if (syncProtocol == "syncml")
				return syncML.ProcessCommands();

			return "";
		}

		private bool isBroken;
		public bool IsBroken
		{
			get { return isBroken; }
			set { isBroken = value; }
		}

		private string errMessage = "";
		public string Errors
		{
			get { return errMessage; }
			set { errMessage = value; }
		}

		public SyncEngine(Stream streamXML, SyncSession UserSession)
		{
			this.UserSession = UserSession;
			Initialize(streamXML);
		}

		private XmlDocument xmlDoc;
		protected bool Initialize(Stream requestXML)
		{
			if (xmlDoc == null)
				xmlDoc = new XmlDocument();
			// Without a resolver, external resources that the request XML refers to are not
			// fetched during Load.
			xmlDoc.XmlResolver = null;

			try
			{
				xmlDoc.Load(requestXML);

				// Can check for other odd xml protocols here
				if (xmlDoc.GetElementsByTagName("VerProto")[0].InnerText.ToLower().Contains("syncml"))
					syncProtocol = "syncml";

				switch (syncProtocol)
				{
					case "syncml":
						syncML = new SyncML(xmlDoc, UserSession);
						if (!syncML.ProcessHeader(xmlDoc))
							return false;
						break;
					default:
						break;
				}
			}
			catch (Exception e)
			{
				// Records the failure on the engine before rethrowing, so the caller gets the
				// exception and IsBroken is set.
				isBroken = true;
				errMessage = "XML failed to load: " + e.Message;
				throw e;
			}

			return true;
		}

		public bool ValidateUser()
		{
			// After message 1 of a session that already has member data, validation succeeds at
			// once and adds no status.
			if (syncML.MemberData != null && syncML.MessageID > 1)
				return true;

			string strPwd = "";

			switch (CredentialFormat.ToLower())
			{
				case "b64":
					// The decoded text is expected as "user:password".
					string creds = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(CredentialData));

					// Redundant if credentials have passed for a connection
					if (string.IsNullOrEmpty(creds))
					{
						// 407 answers a credential block that decodes to an empty string.
						AddResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++,
							MessageID(), 0, "SyncHdr", 407, "", TargetLocURI, SourceLocURI));
						return false;
					}

					// Splitting into at most 2 parts keeps colons in the password: "bob:pa:ss"
					// gives user "bob" and password "pa:ss". Without a colon, both userName and
					// the password stay as they were.
					if (creds.Split(new char[] { ':' }, 2).Length == 2)
					{
						userName = creds.Split(new char[] { ':' }, 2)[0];
						strPwd = creds.Split(new char[] { ':' }, 2)[1];
						// pwdEncrypted is only the password re-encoded as Base64.
						pwdEncrypted = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strPwd));
					}

					break;
				// md5 and sha1 credentials fail at once, without adding a status to the response.
				case "md5":
					return false;
				case "sha1":
					return false;
					default:
					break;
			}


			if (syncML.MemberData == null || syncML.MemberData == UserData.Empty)
			{
				// only attempt to authenticate if the client has not already authenticated this
				// session and the message id is greater than one
				syncML.MemberData = RemoteWrapper.Login(userName, strPwd);
				// The session keeps the decoded plain password after a login attempt.
				UserSession.Password = strPwd;
			}

			try
			{
				GlobalMailSettingsData _globalsettings = RemoteWrapper.GetGlobalMailSettings(syncML.MemberData);
				DomainSettingsData _domain = RemoteWrapper.GetDomainSettings(syncML.MemberData, syncML.MemberData.domain);


				// Success needs all three switches: enterprise functionality, the global SyncML
				// service and the user's domain. Any exception from the two lookups above is
				// swallowed and leads to the 401 path.
				if (CustomMailPage.HasEnterpriseFunctionality && _globalsettings.syncMLServiceEnabled && _domain.syncML)
				{
					// Device settings are looked up by the source LocURI of the request header.
					UserSession.DeviceSettings = RemoteWrapper.GetSyncMLDevice(syncML.MemberData, syncML.MemberData.domain, syncML.MemberData.userName, syncML.Header.sourceLocURI);
					UserSession.Authenticated = true;
					// Status 212 is added for the header on success.
					AddResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++,
						MessageID(), 0, "SyncHdr", 212, "", TargetLocURI, SourceLocURI));

					return true;
				}
			}
			catch { }

			// authentication failure
			UserSession.Authenticated = false;
			// The failure status echoes the credential format and type back to the client.
			AddResponse("SyncBody", SyncMlXml.GetFailedAuth(LastCommand++,
				MessageID(), 0, "SyncHdr", 401, "", TargetLocURI, SourceLocURI, CredentialFormat, CredentialType));
			
			return false;
		}
	}
}
