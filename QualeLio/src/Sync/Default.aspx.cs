/*
 * Serves SyncML requests sent over HTTP. Each request is logged with its Cred elements removed,
 * passed to a SyncEngine along with a SyncSession, and answered with the engine's SyncML XML.
 * Sessions are kept in a static dictionary that all requests share, guarded by one lock. A client
 * keeps its session by sending the sessionID query value back, and a session idle for more than 15
 * minutes is dropped whenever another request reads UserSession. Device settings are saved in a
 * finally block once the engine has identified a member.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Syncing;
using System.Xml;

namespace QualeLio.Sync
{
	public partial class Default : System.Web.UI.Page
	{
        /// <summary>
        /// Keyed by session ID. Because it is static, every request in the application shares it,
        /// and it is only read or changed under lockObj.
        /// </summary>
        private static Dictionary<string, SyncSession> syncSessions = new Dictionary<string, SyncSession>();

        private static object lockObj = new object();

        /// <summary>
        /// Cached per page instance, so every read of SessionID within one request returns the same
        /// value.
        /// </summary>
        private string _sessionID = null;
        public string SessionID
        {
            get
            {
                if (_sessionID == null)
                {
                    // A requested ID is reused only if a session with that key already exists. An
                    // unknown or expired ID falls through to a fresh one.
                    string requestedID = Request.QueryString["sessionID"];
                    if (requestedID != null)
                    {
                        lock (lockObj)
                        {
                            if (syncSessions.ContainsKey(requestedID))
                                _sessionID = requestedID;
                        }
                    }
                }
                // A new ID is a GUID in "n" format: 32 hex digits with no dashes. It is not in the
                // dictionary until UserSession stores it.
                if (_sessionID == null) _sessionID = Guid.NewGuid().ToString("n");
                return _sessionID;
            }
        }
        public SyncSession UserSession
        {
            get
            {
                
                // Lookup, creation and cleanup all run under one lock, so two requests with the
                // same ID get the same SyncSession object.
                lock (lockObj)
                {
                    SyncSession currentSession;
                    if (syncSessions.ContainsKey(SessionID))
                    {
                        currentSession = syncSessions[SessionID];
                    }
                    else
                    {
                        currentSession = new SyncSession();
                        currentSession.SessionID = SessionID;
                        syncSessions[SessionID] = currentSession;
                    }
                    // The current session is stamped before the sweep, so it is never the one
                    // removed. The values are copied to a list first because removing from a
                    // Dictionary while enumerating it throws. Example: a session last touched at
                    // 10:00 is removed by a request at 10:16 but kept by one at 10:14.
                    currentSession.LastAccessed = DateTime.UtcNow;

                    // clean up old sessions (15 minutes idle)
                    foreach (SyncSession session in new List<SyncSession>(syncSessions.Values))
                    {                        
                        if (session.LastAccessed.AddMinutes(15) < DateTime.UtcNow)
                            syncSessions.Remove(session.SessionID);
                    }

                    return currentSession;
                }
            }
        }
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Without enterprise functionality this method writes nothing to the response.
            if (!CustomMailPage.HasEnterpriseFunctionality)
                return;
            SyncEngine engine = null;

            try
            {
                RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, null, "Received request from " + Request.UserHostAddress, 100);

                // Only the exact content type application/vnd.syncml+xml passes. Anything else is
                // logged and answered with plain text.
                if (!ValidBind(System.Web.HttpContext.Current.Request))
                {
                    RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, null, "Request is in unsupported format: " + Request.ContentType, 100);
                    Response.Write("Unsupported protocol.");
                }
                else
                {
                    XmlDocument temp = new XmlDocument();
                    // Setting XmlResolver to null stops the parser from fetching external entities
                    // or DTDs while it loads the request.
                    temp.XmlResolver = null;
                    temp.Load(System.Web.HttpContext.Current.Request.InputStream);
                    // Cred nodes are collected first and removed afterwards, so the XPath result
                    // is not changed while it is being iterated. Only this logging copy loses
                    // them; the engine reads the raw stream.
                    List<XmlNode> credNodes = new List<XmlNode>();
                    foreach (XmlNode credNode in temp.SelectNodes("//*[local-name()='Cred']"))
                        credNodes.Add(credNode);
                    foreach (XmlNode credNode in credNodes)
                        credNode.ParentNode.RemoveChild(credNode);
                    StringWriter sw = new StringWriter();
                    temp.Save(sw);
                    RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, null, "Request is: \r\n" + sw.ToString(), -1000);

                    // Load read the input stream to its end, so the stream is rewound before
                    // SyncEngine parses the same bytes.
                    System.Web.HttpContext.Current.Request.InputStream.Seek(0, SeekOrigin.Begin);

                    engine = new SyncEngine(System.Web.HttpContext.Current.Request.InputStream, UserSession);
                    // A broken request gets only the engine's error response. Authentication and
                    // command processing are skipped, but the finally block still runs.
                    if (engine.IsBroken)
                    {
                        string xml = engine.GetSyncMLResponse().OuterXml;
                        System.Web.HttpContext context = System.Web.HttpContext.Current;
                        context.Response.ClearContent();
                        context.Response.Clear();
                        context.Response.Write(xml);
                        return;
                    }

                    // Authentication runs once per session. Later requests with the same sessionID
                    // skip it because the flag stays on the shared SyncSession.
                    if (!UserSession.Authenticated)
                        engine.ValidateUser();
                    engine.ProcessCommands();

                    // The XML declaration is added by hand, and the Final element is rewritten
                    // without the space that OuterXml puts in it.
                    string response = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" + engine.GetSyncMLResponse().OuterXml.Replace("<Final />", "<Final/>");
                    System.Web.HttpContext context2 = System.Web.HttpContext.Current;
                    context2.Response.Clear();
                    context2.Response.ClearContent();
                    context2.Response.AppendHeader("Content-Type", "application/vnd.syncml+xml");
                    context2.Response.Charset = "";
                    
                    // The response is parsed again only to make a logging copy through
                    // XmlDocument.Save. The string sent to the client is the one built above.
                    XmlDocument xd = new XmlDocument();
                    xd.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response)));
                    sw = new StringWriter();
                    xd.Save(sw);
                    RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, null, "Sent response to " + Request.UserHostAddress, 100);
                    RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, UserSession.DeviceSettings, "Response is: \r\n" + sw.ToString(), -1000);
                    
                    context2.Response.Write(response);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. No error body is written to the client here.
                RemoteWrapper.AddSyncMLLog(UserData.Empty, SessionID, null, "Exception: " + ex.ToString(), 1000);
            }
            finally
            {
                // Device settings are stored only when the engine exists and has resolved a real
                // member. A request that failed before SyncEngine was built, or that never
                // identified a user, stores nothing.
                if ((UserSession.DeviceSettings != null) && engine != null && (engine.syncML.MemberData != null && engine.syncML.MemberData != UserData.Empty))
                    RemoteWrapper.SetSyncMLDevice(engine.syncML.MemberData, engine.syncML.MemberData.domain, engine.syncML.MemberData.userName, UserSession.DeviceSettings.DeviceID, UserSession.DeviceSettings);
            }

        }

        /// <summary>
        /// Compares the whole Content-Type string, so a value that carries parameters, such as a
        /// charset suffix, does not match.
        /// </summary>
        private bool ValidBind(System.Web.HttpRequest req)
        {
            switch (req.ContentType)
            {
                case "application/vnd.syncml+xml":
                    return true;
                default:
                    return false;
            }
        }
    }
}
