/*
 * Shows one mail message in a reading page: it checks sharing access for the requested folder,
 * keeps the folder, message ids, sort order and navigation state in view state, and renders the
 * body through an iframe to frmReadMail_Body.aspx carrying the same query string. On every load
 * Page_Load runs LoadCurrentMessage, SetLinks and LoadMailBody in that order; the first works out
 * previous and next ids, SetLinks turns them into session URLs, and LoadMailBody stores the
 * fetched message in session under CurrentMessage. Toolbar actions delete, move or report spam,
 * then redirect to the next message, the previous one, or the folder list.
 */
using System;
using System.Web.Security;
using System.Net.Sockets;
using System.Timers;
using System.Text;
using System.Net.Mail;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using EvbeDex.Common;
using EvbeDex.Compression;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;

using System.Web.UI;

namespace QualeLio.Main
{
	public class frmReadMail : CustomPage
    {
        #region Constants
        private const string PAGE_Forward = "Forward";
        private const string PAGE_ReplyAll = "ReplyAll";
        private const string PAGE_Reply = "Reply";
        #endregion

        #region Control Declarations
    	protected UserControls.SkinTextImageButton ReplyImageButton;
    	protected UserControls.SkinTextImageButton ReplyAllImageButton;
    	protected UserControls.SkinTextImageButton ForwardImageButton;
        protected UserControls.SkinTextImageButton SpamImageButton;
    	protected UserControls.SkinTextImageButton DeleteImageButton;
    	protected UserControls.SkinTextImageButton PrintImageButton;
    	protected Telerik.WebControls.RadMenu MoveMenu;
        protected Telerik.WebControls.RadMenuItem MoveTo;

        protected UserControls.SkinTextImageButton BackImageButton;

        protected System.Web.UI.WebControls.Literal BodyPlainTextLiteral;

        #endregion

        /// <summary>
        /// Filled by VerifyAccess in Page_Load; any level below Full hides the buttons that change
        /// the message, and exactly Full makes a move also delete the source copy.
        /// </summary>
        EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess m_access;
        /// <summary>
        /// Set by VerifyAccess together with m_access and passed on to BuildMoveMenu.
        /// </summary>
        bool m_shared = false;

        /// <summary>
        /// Path to the theme's Messages.js under App_Themes, built from the current page theme on
        /// each read.
        /// </summary>
        public string JScript
        {
            get { return (EvbeDex.Web.WebPath.VirtualAppPath + @"App_Themes/" + Page.Theme + "/Messages.js"); }
        }
        
        /// <summary>
        /// Hooks Page_Load to the Load event, so all of the page's per-request work starts there.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);                                                                                                                          
            base.OnInit(e);
        }
		
        /// <summary>
        /// Mailbox address the message is read from; the getter falls back to the current user's
        /// address, but Page_Load overwrites the value on every request with the resource owner's
        /// name plus the user's domain, so the fallback is not reached here.
        /// </summary>
        public string VSEmail
        {
            get
            {
                if (ViewState["OwnerEmail"] == null)
                {
                    ViewState["OwnerEmail"] = Global.CurrentUser.EmailAddress;
                }
                return (string)ViewState["OwnerEmail"];
            }
            set { ViewState["OwnerEmail"] = value; }
        }

        /// <summary>
        /// Returns an empty string rather than null before the folder has been read from the query
        /// string.
        /// </summary>
        public string VSFolder
        {
            get 
			{ 
				if (ViewState["VSFolder"] != null)
					return (ViewState["VSFolder"].ToString());
				else
					return ("");
			}
            set { ViewState["VSFolder"] = value; }
        }
        /// <summary>
        /// uint.MaxValue means there is no earlier message, and every caller tests for that value
        /// before navigating.
        /// </summary>
        public uint VSPrevMessageID
        {
            get
            {
                if (ViewState["VSPrevMessageID"] != null)
                    return (uint)ViewState["VSPrevMessageID"];
                else
                    return uint.MaxValue;
            }
            set { ViewState["VSPrevMessageID"] = value; }
        }
        /// <summary>
        /// Same sentinel rule as VSPrevMessageID, for the following message.
        /// </summary>
        public uint VSNextMessageID
        {
            get
            {
                if (ViewState["VSNextMessageID"] != null)
                    return (uint)ViewState["VSNextMessageID"];
                else
                    return uint.MaxValue;
            }
            set { ViewState["VSNextMessageID"] = value; }
        }

        /// <summary>
        /// uint.MaxValue is the unset value, returned before the messageid parameter has been read.
        /// </summary>
        public uint VSMessageID
        {
            get
            {
                if (ViewState["VSMessageID"] != null)
                    return (uint)ViewState["VSMessageID"];
                else
                    return uint.MaxValue;
            }
            set { ViewState["VSMessageID"] = value; }
        }
		/// <summary>
		/// The setter uses uint.Parse, so non-numeric or negative text throws, while null or empty
		/// text leaves the stored id unchanged; "42" stores 42, and with nothing stored the getter
		/// returns "4294967295".
		/// </summary>
		public string VSMessageIDString
		{
			get { return VSMessageID.ToString(); }
			set
			{
				if (value != null && value != "")
					VSMessageID = uint.Parse(value);
			}
		}

        /// <summary>
        /// Spool name passed with the spool id when the message is fetched from a spool rather than
        /// a folder.
        /// </summary>
        public string VSSpoolMessageSpoolName
        {
            get
            {
                if (ViewState["VSSpoolMessageSpoolName"] != null)
                    return (string)ViewState["VSSpoolMessageSpoolName"];
                else
                    return "";
            }
            set { ViewState["VSSpoolMessageSpoolName"] = value; }
        }
        /// <summary>
        /// When true, LoadCurrentMessage skips the neighbour lookup and both navigation flags in
        /// session are false.
        /// </summary>
        public bool VSHidePrevNext
        {
            get
            {
                if (ViewState["VSHidePrevNext"] != null)
                    return (bool)ViewState["VSHidePrevNext"];
                else
                    return false;
            }
            set { ViewState["VSHidePrevNext"] = value; }
        }

        /// <summary>
        /// Any value other than uint.MaxValue makes LoadMailBody call GetSpoolMessage instead of
        /// GetMessage.
        /// </summary>
        public uint VSSpoolMessageID
        {
            get
            {
                if (ViewState["VSSpoolMessageID"] != null)
                    return (uint)ViewState["VSSpoolMessageID"];
                else
                    return uint.MaxValue;
            }
            set { ViewState["VSSpoolMessageID"] = value; }
        }
		public string VSSpoolMessageIDString
		{
			get { return VSSpoolMessageID.ToString(); }
			set
			{
				if (value != null && value != "")
					VSSpoolMessageID = uint.Parse(value);
			}
		}

		/// <summary>
		/// Falls back to the enum's default value when nothing is stored.
		/// </summary>
		public MessageSortType VSSortType
		{
			get
			{
				if (ViewState["VSSortType"] != null)
					return (MessageSortType) ViewState["VSSortType"];
				else
					return default(MessageSortType);
			}
			set { ViewState["VSSortType"] = value; }
		}
		/// <summary>
		/// Defaults to true when unset, but the first load always stores Convert.ToBoolean of
		/// sortAscending, which gives false when the parameter is missing.
		/// </summary>
		public bool VSSortAscending
		{
			get
			{
				if (ViewState["VSSortAscending"] != null)
					return (bool) ViewState["VSSortAscending"];
				else
					return true;
			}
			set { ViewState["VSSortAscending"] = value; }
		}

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on postbacks too, so the mailbox always follows the sharing helper's current
            // resource owner.
            VSEmail = QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain;
            try
            {
                string IncomingFolder = Request.QueryString["folder"];
                // If VerifyAccess throws, its message is shown as the page failure and the rest of
                // the load is skipped, leaving the toolbar links unset.
                QualeLio.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Folder, IncomingFolder, out m_shared, out m_access);
            }
            catch (Exception ex)
            {
                base.ResultFailure = ex.Message;
                return;
            }

            // A parsable advp is stored in session as an int; text that does not parse is silently
            // ignored.
            if (Request.QueryString["advp"] != null)
            {
                try
                {
                    int advp = int.Parse(Request.QueryString["advp"]);
                    Session["__ADVP"] = advp;
                }
                catch { }
            }

            // Query values are copied into view state only on the first request; postbacks keep
            // those stored values.
            if(! Page.IsPostBack)
            {
                VSSpoolMessageIDString = Request.QueryString["spoolmessage"];
                VSSpoolMessageSpoolName = Request.QueryString["spoolname"];
                if (Request.QueryString["hideprevnext"] != null && Request.QueryString["hideprevnext"] != "")
                {
                    // bool.Parse accepts only true or false text, in any case; other text throws
                    // and is not caught here.
                    VSHidePrevNext = bool.Parse(Request.QueryString["hideprevnext"]);
                }
                // The folder parameter must be present here, as Replace is called on it directly;
                // any remaining %27 becomes an apostrophe before the value is decoded once more.
                VSFolder = HttpUtility.UrlDecode(Request.QueryString["folder"].Replace("%27", "'"));

				VSMessageIDString = Request.QueryString["messageid"];
				VSSortAscending = Convert.ToBoolean(Request.QueryString["sortAscending"]);
				VSSortType = Utility.GetMessageSortType(Request.QueryString["sortType"]);
                // Built only on first load; SetLinks assigns script URLs to the MoveTo items on
                // every request.
                RadMenuHelper.BuildMoveMenu(MoveMenu, this, VSFolder, m_shared, m_access);

                // Names are compared trimmed and lower-cased: Junk E-Mail offers not-spam, Sent
                // Items and Drafts hide the button, and every other folder offers spam.
                if (VSFolder.ToLowerInvariant().Trim() == "junk e-mail")
                {
                    SpamImageButton.ImageFile = "Icons/OK.png";
                    SpamImageButton.ResourceIDPage = "ThisIsNotSpam";
                    SpamImageButton.Visible = true; 
                }
                else if (VSFolder.ToLowerInvariant().Trim() == "sent items" || VSFolder.ToLowerInvariant().Trim() == "drafts")
                {
                    SpamImageButton.Visible = false;
                }
                else
                {
                    SpamImageButton.ImageFile = "Icons/markSpam.png";
                    SpamImageButton.ResourceIDPage = "ThisIsSpam";
                    SpamImageButton.Visible = true; 
                }
            }
            // Order matters: LoadCurrentMessage sets the neighbour ids that SetLinks turns into
            // session URLs.
            LoadCurrentMessage();
            SetLinks();
            LoadMailBody();

            // The enum is compared as integers, so every level ranked below Full hides these
            // buttons; their URLs have already been built by SetLinks but the buttons are not
            // shown.
            if ((int)m_access < (int)EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full)
            {
                ReplyImageButton.Visible = false;
                ReplyAllImageButton.Visible = false;
                ForwardImageButton.Visible = false;
                DeleteImageButton.Visible = false;
                SpamImageButton.Visible = false;
            }
		}

        /// <summary>
        /// Makes a relative body-page link: it drops the text before frmReadMail, renames the page,
        /// and cuts at &amp;return or &amp;msgX along with all later parameters. For example
        /// /app/main/frmReadMail.aspx?folder=Inbox&amp;messageid=7&amp;return=x becomes
        /// frmReadMail_Body.aspx?folder=Inbox&amp;messageid=7, which is URL-encoded and then
        /// followed by an unencoded &amp;Delete=true.
        /// </summary>
        public string GetDeleteURL(uint messageID)
        {
            string sURL = NewMessageURL(messageID);
            int iStr = sURL.IndexOf("frmReadMail");
            
            if (iStr != -1)
                sURL = sURL.Substring(iStr);

            sURL = sURL.Replace("frmReadMail", "frmReadMail_Body");

            iStr = sURL.IndexOf("&return");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            iStr = sURL.IndexOf("&msgX");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            return HttpUtility.UrlEncode(sURL) + "&Delete=" + "true";
        }

        /// <summary>
        /// Trims the URL the same way as GetDeleteURL; the target folder is encoded twice, so a
        /// folder named A B is sent as A%2bB.
        /// </summary>
        public string GetMoveUrl(uint messageID, string folderTo)
        {
            string sURL = NewMessageURL(messageID);
            int iStr = sURL.IndexOf("frmReadMail");

            if (iStr != -1)
                sURL = sURL.Substring(iStr);
            
            sURL = sURL.Replace("frmReadMail", "frmReadMail_Body");

            iStr = sURL.IndexOf("&return");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            iStr = sURL.IndexOf("&msgX");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            return HttpUtility.UrlEncode(sURL) + "&Move=" + HttpUtility.UrlEncode(HttpUtility.UrlEncode(folderTo));
        }

        /// <summary>
        /// Same link as GetDeleteURL, with &amp;Spam=true appended instead.
        /// </summary>
        public string GetSpamURL(uint messageID)
        {
            string sURL = NewMessageURL(messageID);
            int iStr = sURL.IndexOf("frmReadMail");

            if (iStr != -1)
                sURL = sURL.Substring(iStr);

            sURL = sURL.Replace("frmReadMail", "frmReadMail_Body");

            iStr = sURL.IndexOf("&return");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            iStr = sURL.IndexOf("&msgX");

            if (iStr != -1)
                sURL = sURL.Substring(0, iStr);

            return HttpUtility.UrlEncode(sURL) + "&Spam=" + "true";
        }
        
        /// <summary>
        /// Swaps the messageid value in the current path and query for the given id, keeping the
        /// text before &amp;messageid and everything from the next &amp; onward. &amp;messageid
        /// must be present and followed by another parameter; otherwise Substring gets -1 and
        /// throws, and the catch redirects to the mail page for the folder.
        /// </summary>
        private string NewMessageURL(uint messageID)
        {

            string sRetURL;

            try
            {
                sRetURL =  Request.Url.PathAndQuery.Substring(0, Request.Url.PathAndQuery.ToLowerInvariant().IndexOf("&messageid")) + 
                    "&messageid=" + messageID + 
					Request.Url.PathAndQuery.Substring(Request.Url.PathAndQuery.IndexOf("&", Request.Url.PathAndQuery.ToLowerInvariant().IndexOf("&messageid") + 1));
            }
            catch 
            {
                string sURL = UserInformation.UsersMailPage;
                if (Request.QueryString["folder"] != null && Request.QueryString["folder"] != "")
                    sURL += "?folder=" + HttpUtility.UrlEncode(Request.QueryString["folder"]);
                Response.Redirect(sURL);           
                return "";
            }

            return sRetURL;

        }
        public void LoadCurrentMessage()
        {
            #region Page Previous and Page Next Stuff
			if (!VSHidePrevNext)
			{
				// Set Next and Previous, we are going to do it on all page loads to keep it current
				// so that we notice if something was deleted while the user was in this message.
				CenteredMessageListing rows = RemoteWrapper.GetMessageList(Global.CurrentUser, VSEmail, VSFolder, VSMessageID, 1, 1, VSSortType, VSSortAscending);
				try
				{
					// The sentinel is set first so that, if the listing has no earlier entry and
					// indexing throws, the empty catch leaves uint.MaxValue; a neighbour equal to
					// the current message also counts as none.
					VSPrevMessageID = uint.MaxValue;
					VSPrevMessageID = rows.GetPreviousMessagesReversed()[0].Uid;
					if (VSPrevMessageID == VSMessageID)
						VSPrevMessageID = uint.MaxValue;
				}
				catch { }
				try
				{
					// Same handling as the previous id, using the first entry after the current
					// message.
					VSNextMessageID = uint.MaxValue;
					VSNextMessageID = rows.GetNextMessages()[0].Uid;
					if (VSNextMessageID == VSMessageID)
						VSNextMessageID = uint.MaxValue;
				}
				catch { }
			}
            #endregion

			// The iframe's src is BodyUrl, so the body page gets the same query parameters; the
			// PageString text shows only in browsers that do not render iframes.
			BodyPlainTextLiteral.Text = string.Format(@"<iframe name=""contentframe"" id=""contentframe"" height=""100%"" class=""ReadMailFrame"" frameborder=""0"" scrolling=""no"" src=""{0}"">{1}</iframe>", BodyUrl, PageString("IFrameRequired"));
        }

        /// <summary>
        /// Recurses into nested items, so every folder at any depth gets a javascript:Move link
        /// that uses its Value as the target folder.
        /// </summary>
        private void SetMoveMenuJavascript(Telerik.WebControls.RadMenuItemCollection rmic)
        {
            foreach (Telerik.WebControls.RadMenuItem rmi in rmic)
            {
                string url = GetMoveUrl(VSMessageID, rmi.Value);
                rmi.NavigateUrl = "javascript:Move(\"" + url + "\");";
                if (rmi.Items.Count > 0)
                    SetMoveMenuJavascript(rmi.Items);
            }
        }

        /// <summary>
        /// Sets the links on the page
        /// </summary>
        public void SetLinks()
        {
            GetReturnPath(null);

            #region Controls Toolbar
            string mapped = Request.QueryString["mapped"];
            bool bMapped = false;
            
            // Only the text true, in any case and ignoring surrounding spaces, sets these flags;
            // any other value leaves them false.
            if (mapped != null && mapped.Trim().ToLowerInvariant() == "true")
                bMapped = true;

            string user = Request.QueryString["user"];
            if (user == null)
                user = "";
            string folder = Request.QueryString["folder"];
            if (folder == null)
                folder = "";

            bool bToSearch = false;
            string toSearch = Request.QueryString["backtosearch"];
            if (toSearch != null && toSearch.Trim().ToLowerInvariant() == "true")
                bToSearch = true;

            // Back link goes to the mail page for the folder, adding mapped, user and backToSearch
            // only when they are present.
            BackImageButton.NavigateURL = String.Format("{0}?folder={1}", UserInformation.UsersMailPage, HttpUtility.UrlEncode(folder));
            if (bMapped)
                BackImageButton.NavigateURL += "&mapped=true";
            if (user.Length > 0)
                BackImageButton.NavigateURL += String.Format("&user={0}", HttpUtility.UrlEncode(user));
            if (bToSearch)
                BackImageButton.NavigateURL += String.Format("&backToSearch=true");

            //delete
            String deleteURL = GetDeleteURL(VSMessageID);
            DeleteImageButton.NavigateURL = "javascript:Move(\"" + deleteURL + "\");";
            
            //spam
            String spamURL = GetSpamURL(VSMessageID);
            SpamImageButton.NavigateURL = "javascript:Move(\"" + spamURL + "\");";

            //move menu
			SetMoveMenuJavascript(MoveTo.Items);

            //compose reply/replyall/forward
            string replyURL = String.Format("{0}main/frmComposeInner.aspx?action=reply&folder={1}&uid={2}&sb=true", EvbeDex.Web.WebPath.VirtualAppPath, HttpUtility.UrlEncode(TextHelper.EscapeString(HttpUtility.UrlEncode(VSFolder))), VSMessageIDString);
            replyURL = QualeLio.HelperClasses.Sharing.WebHelper.Current.AddSharingQuery(replyURL);
            ReplyImageButton.NavigateURL = "javascript:reply(\"" + replyURL + "\");";
            
            
            String replyAllURL = String.Format("{0}main/frmComposeInner.aspx?action=replytoall&folder={1}&uid={2}&sb=true", EvbeDex.Web.WebPath.VirtualAppPath, HttpUtility.UrlEncode(TextHelper.EscapeString(HttpUtility.UrlEncode(VSFolder))), VSMessageIDString);
            replyAllURL = QualeLio.HelperClasses.Sharing.WebHelper.Current.AddSharingQuery(replyAllURL);
            ReplyAllImageButton.NavigateURL = "javascript:reply(\"" + replyAllURL + "\");";

            String forwardURL = String.Format("{0}main/frmComposeInner.aspx?action=forward&folder={1}&uid={2}&sb=true", EvbeDex.Web.WebPath.VirtualAppPath, HttpUtility.UrlEncode(TextHelper.EscapeString(HttpUtility.UrlEncode(VSFolder))), VSMessageIDString);
            forwardURL = QualeLio.HelperClasses.Sharing.WebHelper.Current.AddSharingQuery(forwardURL);
            ForwardImageButton.NavigateURL = "javascript:reply(\"" + forwardURL + "\");";

            //prev and next
            Session["VSPrevMessageID"] = NewMessageURL(VSPrevMessageID);
            Session["VSPrevMessageVis"] = VSPrevMessageID != uint.MaxValue && !VSHidePrevNext;
            Session["VSNextMessageID"] = NewMessageURL(VSNextMessageID);
            Session["VSNextMessageVis"] = VSNextMessageID != uint.MaxValue && !VSHidePrevNext;
            #endregion
        }
        /// <summary>
        /// Loads the current message to the pane
        /// </summary>
		public void LoadMailBody()
		{
            // Stored on every request, postbacks included.
            Session["LastMessageURL"] = Request.Url.ToString();
			 
            // If it isn't a post back, get the message to put in the view state
            // otherwise get it from the view state so that we don't see it when
            // the user may be viewing attachments
            if (!Page.IsPostBack)
            {
                StringBuilder sbURL = new StringBuilder();
                foreach(String sKey in Request.QueryString.Keys)
                {
                    if(sbURL.Length > 0) sbURL.Append("&");
                    if(sKey == "folder")
                    {
				        sbURL.Append("folder=" + HttpUtility.UrlEncode(Request.QueryString[sKey]));
                    }
                    else
                    {
                        sbURL.Append(sKey + "=" + Request.QueryString[sKey]); 
                    }
                }

                // A spool id takes precedence over the folder message; a failed fetch stores null
                // in CurrentMessage instead of raising an error.
                if (VSSpoolMessageID != uint.MaxValue)
                {
                    try
                    {
                        Session["CurrentMessage"] = RemoteWrapper.GetSpoolMessage(Global.CurrentUser, VSSpoolMessageIDString, VSSpoolMessageSpoolName);
                    }
                    catch
                    {
                        Session["CurrentMessage"] = null;
                    }
                }
                else
                {   
                    try
                    {
                        Session["CurrentMessage"] = RemoteWrapper.GetMessage(Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                    }
                    catch
                    {
                        Session["CurrentMessage"] = null;
                    }
                }
            }
		}

		/// <summary>
		/// Rebuilds the query for frmReadMail_Body.aspx with every key and value re-encoded; the
		/// first pair gets ? because qMark still equals the bare page name, and later pairs get
		/// &amp;. UrlEncode leaves apostrophes alone, so they are replaced: folder=Bob's becomes
		/// folder=Bob%27s.
		/// </summary>
		public string BodyUrl
		{
			get
			{
				string sRetVal = "frmReadMail_Body.aspx";
				string qMark = sRetVal;

				foreach(String sKey in Request.QueryString.Keys)
				{
					if (qMark == sRetVal)
						qMark += "?"; 
					else
						qMark += "&"; 

					qMark += HttpUtility.UrlEncode(sKey) + "=" + HttpUtility.UrlEncode(Request.QueryString[sKey]).Replace("'", "%27");
				}
				return qMark;
			}
		}

        /// <summary>
        /// Redirects to the folder list under main/, with the folder name URL-encoded.
        /// </summary>
        private void BackToFolderButton_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + string.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder));
        }

		/// <summary>
		/// After deleting, it goes to the next message if one is known, else the previous, else the
		/// back link; reading 15 with no next and previous 12 leads to 12. Failures are logged.
		/// </summary>
		private void DeleteImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
                RemoteWrapper.DeleteMessage(Global.CurrentUser, VSEmail, VSFolder, VSMessageID, false);

				uint uiNext = VSMessageID;
				if (VSNextMessageID != uint.MaxValue)
					uiNext = VSNextMessageID;
				else if (VSPrevMessageID != uint.MaxValue)
					uiNext = VSPrevMessageID;
				if (uiNext != VSMessageID)
					Response.Redirect(NewMessageURL(uiNext));
				else
					Response.Redirect(BackImageButton.NavigateURL);
			}
			catch (Exception ex)
			{
				Utility.LogError(ex,"Failed to delete message");
			}
        }

		private void SpamImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Junk E-Mail messages are reported as not spam and moved to Inbox, while any
                // other message is reported and moved to Junk E-Mail; both paths then choose next,
                // previous or the folder list the same way as a delete.
                if (VSFolder.ToLowerInvariant().Trim() == "junk e-mail")
                {
                    RemoteWrapper.ReportNotSpam(Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                    RemoteWrapper.MoveMessage(Global.CurrentUser, VSEmail, VSFolder, VSEmail, "Inbox", VSMessageID);

					uint uiNext = VSMessageID;
					if (VSNextMessageID != uint.MaxValue)
						uiNext = VSNextMessageID;
					else if (VSPrevMessageID != uint.MaxValue)
						uiNext = VSPrevMessageID;
					if (uiNext != VSMessageID)
						Response.Redirect(NewMessageURL(uiNext));
					else
						Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + string.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder));
                }
                else
                {
                    RemoteWrapper.ReportSpam(Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                    RemoteWrapper.MoveMessage(Global.CurrentUser, VSEmail, VSFolder, VSEmail, "Junk E-Mail", VSMessageID);

					uint uiNext = VSMessageID;
					if (VSNextMessageID != uint.MaxValue)
						uiNext = VSNextMessageID;
					else if (VSPrevMessageID != uint.MaxValue)
						uiNext = VSPrevMessageID;
					if (uiNext != VSMessageID)
						Response.Redirect(NewMessageURL(uiNext));
					else
						Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + string.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder));
                }
            }
			catch (Exception ex)
			{
				Utility.LogError(ex,"Failed to delete message");
			}
        }

		private void btnAddToContacts_Click(object sender, System.EventArgs e)
		{
            // The session entry must hold the MessageData stored by LoadMailBody, since its from
            // field is read directly.
            string sFrom = ((MessageData)Session["CurrentMessage"]).from;
            
            // Throw missing email address error
			if((sFrom == null) || (sFrom.Trim().Length == 0))
			{
				base.ResultFailure = PageString("NoFromAddress");
				return;
			}

            string sFromAddress = String.Empty;
            string sFromName = String.Empty;
            // Parse the result to get displayable email address and email address without display
            string[] sFromParts = sFrom.Split('<');
            if(sFromParts.Length == 2)
            {
                if(sFromParts[0].Trim(' ', '\"').Length > 0)
                    sFromName = sFromParts[0].Trim(' ', '\"');
                sFromAddress = sFromParts[1].Trim(' ', '>');
            }
            else if(sFromParts.Length == 1)
            {
                sFromAddress = sFromParts[0];
            }
            
            if(sFromName.Length == 0)
            {
                sFromName = sFromAddress;
            }

			Response.Redirect(string.Format("frmContact.aspx?email={0}&displ={1}", HttpUtility.UrlEncode(sFromAddress), HttpUtility.UrlEncode(sFromName)), true);
		}

        protected void MoveMenu_ItemClick(object sender, Telerik.WebControls.RadMenuEventArgs e)
        {
            string sFolder = VSFolder;
            
            string sUser = QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain;

            string sMoveFolder;
            string sMoveUser;

            // A value such as Archive*user2 targets folder Archive in user2's mailbox in the same
            // domain; a value with no * after its first character targets the current user's own
            // address.
            int index = e.Item.Value.LastIndexOf('*');
            if (index > 0)
            {
                sMoveFolder = e.Item.Value.Substring(0, index);
                sMoveUser = e.Item.Value.Substring(index + 1) + '@' + Global.CurrentUser.domain;
            }
            else
            {
                sMoveFolder = e.Item.Value;
                sMoveUser = Global.CurrentUser.EmailAddress;
            }

            try
            {
                // The message is copied first, and the source is removed only when access is
                // exactly Full, so at lower levels the original stays in place.
                RemoteWrapper.CopyMessage(Global.CurrentUser, sUser, sFolder, VSMessageID, sMoveFolder, sMoveUser);
                // Detects if it is a mailbox shared for Coauthor access, and if so delete message in original restricted folder
                if (m_access == EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full)
                    RemoteWrapper.DeleteMessages(Global.CurrentUser, sUser, sFolder, new uint[] { VSMessageID }, true);

                // Chooses the next, previous or folder-list destination the same way as a delete.
                uint uiNext = VSMessageID;
                if (VSNextMessageID != uint.MaxValue)
                    uiNext = VSNextMessageID;
                else if (VSPrevMessageID != uint.MaxValue)
                    uiNext = VSPrevMessageID;
                if (uiNext != VSMessageID)
                    Response.Redirect(NewMessageURL(uiNext));
                else
                    Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + string.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder));
            }
            catch { }
        }
    }
}
