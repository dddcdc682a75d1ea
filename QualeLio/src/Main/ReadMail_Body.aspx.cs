/*
 * Shows one e-mail message inside a frame of the mail reader. It loads the message from a mailbox
 * folder or from a spool, fills the sender, recipient, subject, date and attachment labels, and
 * renders the body as HTML, plain text, raw source, header text or a calendar invitation.
 * Page_Load drives everything: on the first request it copies folder, message id and sort order
 * from the query string into view state, then ShowHeader and ShowMessage read the same message
 * through a per-request cache, and ChangeFolderList refreshes the unread count in the top frame.
 * It then finds the previous and next messages, wires the navigation buttons, and carries out
 * query-string commands (Move, Spam, Delete, Accept, Decline), usually by redirecting to a
 * neighbouring message. Accepting or declining an invitation rewrites the user's stored calendar
 * events and may mail an iCalendar REPLY to the organizer.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Common.TNEF;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards.Calendaring;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using QualeLio.UserControls;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.Main
{
	/// <summary>
    /// View an e-mail message.
	/// </summary>
	public class frmReadMail_Body : CustomPage
    {
        #region Regexes

        /// <summary>
        /// Matches any special URL in a string body as a regular expression
        /// </summary>
        private static readonly Regex regexURL = new Regex(
            @"(?<=^|[>\s])(?<!<a\s[^>]*>)((?:https?|ftp|mailto):\/" + @"\/(?:[A-Za-z0-9$_.+!*,;/?:@&~=-]|%[A-Fa-f0-9]{2}){4,}(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*,;/?:@&~=%-]*)?)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches any special URL in a string body as a regular expression must start with www.
        /// </summary>
        private static readonly Regex regexURL2 = new Regex(
            @"(?<=^|[>\s])(?<!<a\s[^>]*>)(www\.[A-Za-z0-9.]*\.(?:com|net|gov|org|uk|ca|in|il|de)(?:/(?:(?:[A-Za-z0-9$_.+!*(),;/?{}:@&~=-])|%[A-Fa-f0-9]{2})*(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*(),;/?:@&~=%-]*)?[A-Za-z0-9$_+!*();/?:~-])?)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        
        /// <summary>
        /// Matches '&lt;HTML>' as a regular expression
        /// </summary>
        private static readonly Regex rxHTML = new Regex(@"\<\s*/?\s*HTML[^\>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        
        /// <summary>
        /// Matches '&lt;BODY>' as a regular expression
        /// </summary>
        private static readonly Regex rxBODY = new Regex(@"\<\s*/?\s*BODY[^\>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        
        /// <summary>
        /// Matches '&lt;HEAD>' as a regular expression
        /// </summary>
        private static readonly Regex rxHEAD = new Regex(@"\<\s*/?\s*HEAD[^\>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        
        /// <summary>
        /// Matches '&lt;STYLE>' as a regular expression
        /// </summary>
        private static readonly Regex rxSTYLE = new Regex(@"\<STYLE[^>]*\>[^<]*(body[^{]*\{[^}]*\})[^<]*\</STYLE[^>]*\>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        
        /// <summary>
        /// Default comparer for the dictionary of cid's sort
        /// </summary>
        public class LengthSort : IComparer<string>
        {
            /// <summary>
            /// Compare a string's length to other string's length
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns>y length - x length</returns>
            public int Compare(string x, string y)
            {
                // Returns a positive number when y is longer, so a sort puts longer strings first.
                // Example: Compare("img1", "img10") gives 5 - 4 = 1, so "img10" sorts before
                // "img1". ReplaceInlineAttachments relies on this so that replacing "cid:img1"
                // cannot eat the prefix of "cid:img10" before that longer id has been handled.
                return y.Length - x.Length;
            }
        }

        #endregion

        /// <summary>
        /// The rendered message body
        /// </summary>
        public string FooterContent = "";

        /// <summary>
        /// Gets the header of the message if it exists rendered as HTML
        /// </summary>
        public string Header = "";
        
        private ArrayList Attachments = new ArrayList();

        /// <summary>
        /// Filled, together with m_shared, by the out parameters of VerifyAccess in Page_Load when
        /// the signed-in account is not an admin or is impersonating.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared;

        protected HtmlForm form1;
        protected Literal ScriptLiteral;
        protected GlobalizedLabel Globalizedlabel1;
        protected Literal Literal1;
        protected Label lblFrom;
        protected HtmlTableRow rowTo;
        protected GlobalizedLabel Globalizedlabel3;
        protected Label lblTo;
        protected HtmlTableRow rowCC;
        protected GlobalizedLabel Globalizedlabel6;
        protected Label lblCC;
        protected HtmlTableRow rowSubject;
        protected GlobalizedLabel Globalizedlabel7;
        protected Label lblSubject;
        protected HtmlTableRow rowAttachments;
        protected GlobalizedLabel Globalizedlabel8;
        protected Label lblAttachments;
        /// <summary>
        /// Hidden when the msgX query value is present, and divActions is shown in its place so the
        /// page offers reply, reply-all and forward instead of previous/next.
        /// </summary>
        protected HtmlGenericControl divPrevNext;
        protected SkinTextImageButton PreviousImageButton;
        protected SkinTextImageButton NextImageButton;
        protected HtmlGenericControl divActions;
        protected SkinTextImageButton PrintImageButton;
        protected SkinTextImageButton ReplyImageButton;
        protected SkinTextImageButton ReplyAllImageButton;
        protected SkinTextImageButton ForwardImageButton;
        protected GlobalizedLabel Globalizedlabel2;
        protected Label lblDate;
        protected Label lblView;
        /// <summary>
        /// Row that is made visible only when the script filter in GetHTML changed the HTML;
        /// ShowDangerousScriptsLink then holds a link that reloads the page with allowscripts=true.
        /// </summary>
        protected HtmlTableRow DangerousScriptsRemoved;
        protected Label ShowDangerousScriptsLink;
        /// <summary>
        /// Hidden at the start of every load and by ShowMessage; only DisplayInvitation makes it
        /// visible again, so the invitation panel appears only for text/calendar messages.
        /// </summary>
        protected HtmlGenericControl VCalendarArea;
        protected Label EventAboutLabel;
        protected Spacer Spacer0;
        protected SkinTextImageButton AcceptImageButton;
        protected SkinTextImageButton DeclineImageButton;
        protected SkinTextImageButton CalendarImageButton;
        protected GlobalizedLabel Globalizedlabel5;
        protected Label EventSubjectLabel;
        protected GlobalizedLabel Globalizedlabel9;
        protected Label EventAttendeesLabel;
        protected GlobalizedLabel Globalizedlabel10;
        protected Label EventWhenLabel;
        protected GlobalizedLabel Where;
        protected Label EventWhereLabel;
        protected Label DescriptionLabel;
        /// <summary>
        /// Shown by DisplayInvitation only when a stored calendar event with the same UID records
        /// an earlier accept or decline; AcceptedLabel then explains which.
        /// </summary>
        protected HtmlGenericControl AlreadyAcceptedArea;
        protected Label AcceptedLabel;

        /// <summary>
        /// Constructor, turns off page optimization
        /// </summary>
        public frmReadMail_Body()
        {
            DontOptimize = true;
        }

        /// <summary>
        /// Constructs a path to the JavaScript file
        /// </summary>
        public string JScript
        {
            // Builds a themed script path from the application root. Example: with the theme
            // "Blue" the result is the virtual app path followed by "App_Themes/Blue/readmail.js".
            get { return EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + Page.Theme + "/readmail.js"; }
        }

        #region PageComponentInit

        /// <summary>
        /// Wires up the page and button event handlers
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // The Accept and Decline handlers serve both as postback click handlers and as plain
            // methods that Page_Load calls directly when the Accept or Decline query flag is
            // present.
            AcceptImageButton.Click += new EventHandler(AcceptImageButton_Click);
            DeclineImageButton.Click += new EventHandler(DeclineImageButton_Click);
            // Page_Load is attached here and not through automatic event wiring, so removing this
            // line would leave the page without any of its loading logic.
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        #endregion

        #region Page load stuffs

        #region Viewstates

        #region viewstate constants

        /// <summary>
        /// Resource keys passed to PageString to fetch localized captions and messages for this
        /// page.
        /// </summary>
        private const string PAGE_View_Header = "View_Header";
        private const string PAGE_View_Raw = "View_Raw";
        private const string PAGE_NoAttachments = "NoAttachments";
        private const string PAGE_From = "From";
        private const string PAGE_To = "To";
        private const string PAGE_CC = "CC";
        private const string PAGE_Date = "Date";
        private const string PAGE_View = "View";
        private const string PAGE_Attachments = "Attachments";
        private const string PAGE_UnnamedAttachment = "UnnamedAttachment";
        private const string PAGE_ErrorMessageNotFound = "ErrorMessageNotFound";
        private const string PAGE_DangerousScriptsRemoved = "DangerousScriptsRemoved";
        /// <summary>
        /// Attachment link template. Placeholders: {0} URL-encoded folder, {1} message uid, {2}
        /// part id, {3} URL-encoded file name, {4} HTML-encoded link text, {5} mailbox owner name,
        /// {6} shared-resource flag; {4} is the link text even though it comes after {3} in the
        /// query order.
        /// </summary>
        private const string attString = "<a class=\"readmaillink\" target=\"_self\" href=\"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}\">{4}</a>";
        /// <summary>
        /// Same template as attString with winmaildat=true added; CheckForAtts uses it for files
        /// found inside a winmail.dat part, where {2} is the part id of the winmail.dat container
        /// and {3} names the embedded file.
        /// </summary>
        private const string winMailAttString = "<a class=\"readmaillink\" target=\"_self\" href=\"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}&winmaildat=true\">{4}</a>";

        #endregion
        #region considered vs strings
        /// <summary>
        /// Returns the application's virtual root path.
        /// </summary>
        public string VR
        {
            get
            {
                return WebPath.VirtualAppPath;
            }
        }
        #endregion
        /// <summary>
        /// Mailbox address whose folders are read. On first read it defaults to the signed-in
        /// user's address and is stored in view state so postbacks keep it; Page_Load overwrites it
        /// with the resource owner's address when a normal user or an impersonating admin is signed
        /// in.
        /// </summary>
        public string VSEmail
        {
            get
            {
                if (ViewState["OwnerEmail"] == null)
                    ViewState["OwnerEmail"] = Global.CurrentUser.EmailAddress;
                return (string)ViewState["OwnerEmail"];
            }
            set
            {
                ViewState["OwnerEmail"] = value;
            }
        }
        /// <summary>
        /// Resolved afresh on every read and never stored: an explicit type query value wins
        /// (lowercased, e.g. "HTML" becomes "html"); otherwise spool messages and the junk folder
        /// are forced to "plain", and anything else uses the user's viewMessagesAs setting. Any
        /// exception while reading the setting falls back to "plain". Each read without a type
        /// value may make a remote settings call.
        /// </summary>
        public string VSViewType
        {
            get
            {
                if (Request.QueryString["type"] == null || Request.QueryString["type"] == "")
                {
                    try
                    {
                        if (Request.QueryString["spoolmessage"] != null && Request.QueryString["spoolmessage"] != "")
                            return "plain";

                        // The folder name is compared lowercased, so "Junk E-Mail" and "junk
                        // e-mail" both force plain text.
                        if (VSFolder.ToLowerInvariant() == "junk e-mail")
                            return "plain";

                        return RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).viewMessagesAs;
                    }
                    catch {; }

                    return "plain";
                }

                return Request.QueryString["type"].ToLowerInvariant();
            }
        }
        /// <summary>
        /// Returns an empty string when no folder has been stored yet, for example on the spool
        /// path, which never sets it.
        /// </summary>
        public string VSFolder
        {
            get
            {
                if (ViewState["VSFolder"] != null)
                    return ViewState["VSFolder"].ToString();
                return "";
            }
            set
            {

                ViewState["VSFolder"] = value;
            }
        }
        /// <summary>
        /// uint.MaxValue is the sentinel for "no message"; the same sentinel marks a missing
        /// previous or next message in VSPrevMessageID and VSNextMessageID.
        /// </summary>
        public uint VSMessageID
        {
            get
            {
                if (ViewState["VSMessageID"] != null)
                    return (uint)ViewState["VSMessageID"];
                return uint.MaxValue;
            }
            set
            {

                ViewState["VSMessageID"] = value;
            }
        }
        public string VSMessageIDString
        {
            get
            {
                return VSMessageID.ToString();
            }
            set
            {
                // uint.Parse throws on a missing, negative or non-numeric messageid; in Page_Load
                // that exception is caught by the surrounding try and the not-found message is
                // shown instead.
                VSMessageID = uint.Parse(value);
            }
        }
        /// <summary>
        /// Defaults to date order when no sort type has been stored; LoadCurrentMessageInfo passes
        /// it to the message list so previous and next follow the same order as the list view.
        /// </summary>
        public MessageSortType VSSortType
        {
            get
            {
                if (ViewState["VSSortType"] != null)
                    return (MessageSortType)ViewState["VSSortType"];
                return MessageSortType.Date;
            }
            set
            {
                ViewState["VSSortType"] = value;
            }
        }
        /// <summary>
        /// Defaults to ascending when unset; Page_Load stores Convert.ToBoolean of the
        /// sortAscending query value, which is false when that value is absent.
        /// </summary>
        public bool VSSortAscending
        {
            get
            {
                if (ViewState["VSSortAscending"] == null)
                    return true;
                return (bool)ViewState["VSSortAscending"];
            }
            set
            {
                ViewState["VSSortAscending"] = value;
            }
        }
        /// <summary>
        /// Plain fields, not view state: LoadCurrentMessageInfo recomputes both on every request,
        /// and uint.MaxValue means there is no neighbour in that direction.
        /// </summary>
        public uint VSPrevMessageID = uint.MaxValue;
        public uint VSNextMessageID = uint.MaxValue;
        #endregion

        #region more helper functions


        /// <summary>
        /// Rebuilds the parent reader URL with every current query parameter. The first parameter
        /// gets "?" because parent still equals the bare page name; later ones get "&amp;". Values
        /// are URL-encoded and apostrophes turned into %27, since UrlEncode leaves them as-is and
        /// the URL is later placed inside quoted markup. Example: folder=Bob's becomes
        /// frmReadMail.aspx?folder=Bob%27s.
        /// </summary>
        public string ParentUrl
        {
            get
            {
                string pageName = "frmReadMail.aspx";
                string parent = pageName;

                foreach (string item in Request.QueryString.Keys)
                {
                    parent += ((parent == pageName) ? "?" : "&");
                    parent += item + "=" + HttpUtility.UrlEncode(Request.QueryString[item]).Replace("'", "%27");
                }
                return parent;
            }
        }

        #endregion

        /// <summary>
        /// Calls over to main and update the folder list
        /// </summary>
        private void ChangeFolderList()
        {
            // only update for your own folders
            if (VSEmail != QualeLio.Global.CurrentUser.EmailAddress) return;

            // Only reached for the user's own mailbox; the remote folder info supplies the unread
            // count shown in the folder list.
            FolderInfo fInfo = RemoteWrapper.GetFolderInfo(QualeLio.Global.CurrentUser, VSEmail, VSFolder);
            // The element id is "fl" plus the hash of the lowercased folder name; the script below
            // looks this id up in the top document, so it has an effect only when the folder list
            // element carries exactly that id.
            string folderID = "fl" + TextHelper.HashString(VSFolder.ToLowerInvariant());
            string classStyle = "Unread";
            string normalOrBold = "normal";
            string appending = "";

            if (VSFolder.ToLowerInvariant() == "junk e-mail")
            {
                classStyle = "UnreadJunk";
            }

            // Only a non-zero count turns the entry bold and appends the count. Example: 3 unread
            // gives " <span class="Unread">(3)</span>", or class UnreadJunk for the junk folder.
            if (fInfo.UnreadCount > 0)
            {
                normalOrBold = "bold";
                appending = " <span class=\"" + classStyle + "\">(" + fInfo.UnreadCount + ")</span>";
            }

            // Starts from the untranslated name, but a path separator replaces it with the last
            // segment of the raw folder name; '/' is checked after '\', so "Inbox/Work" and
            // "Inbox\Work" both show "Work".
            string displayName = FolderNameTranslater.UnTranslate(VSFolder);
            if (VSFolder.Contains("\\"))    
                displayName = VSFolder.Substring(VSFolder.LastIndexOf('\\') + 1);
            if (VSFolder.Contains("/"))
                displayName = VSFolder.Substring(VSFolder.LastIndexOf('/') + 1);

            // The text goes into a single-quoted JavaScript string in the script below, so it is
            // passed through EscapeString before the unread suffix is appended.
            string str = TextHelper.EscapeString(displayName) + appending;

            // The emitted script updates the folder entry in the top frame and sets the page's
            // totalUnread variable to the same count.
            ScriptLiteral.Text = String.Format("<script type='text/javascript'>top.document.getElementById('{0}').innerHTML = '{1}'; top.document.getElementById('{0}').style.fontWeight = '{2}'; totalUnread = {3}; </script>", folderID, str, normalOrBold, fInfo.UnreadCount);
        }

        /// <summary>
        /// Page load
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            #region Initial manips.

            if (Request.QueryString["cRow"] != null)
            {
                // Copies the cRow query value into session state whenever it is present.
                Session["cRow"] = Request.QueryString["cRow"];
            }

            // For normal users and impersonating admins, the mailbox becomes the resource owner's
            // and folder access is checked. Any failure sets ResultFailure and returns, so no
            // message, header or navigation is produced. The folder passed here is the raw query
            // value, not the decoded VSFolder.
            if (Global.CurrentAdmin == null || Global.IsImpersonating)
            {
                try
                {
                    VSEmail = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain;
                    string folder = Request.QueryString["folder"];
                    WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out m_shared, out m_access);

                }
                catch (Exception ex)
                {
                    ResultFailure = ex.Message;
                    return;
                }
            }

            VCalendarArea.Visible = false;
            // A base target of _blank makes links inside the message body open in a new window;
            // this page's own links therefore set target=_self or _parent explicitly.
            AddHeadItem("<base target=_blank>");
            try
            {
                // Folder, id and sort are read from the query string only on the first request; on
                // postbacks the view-state values keep them, and the message is not rendered again
                // here.
                if (!IsPostBack)
                {
                    // Spool messages have no folder or uid, so only header and body are shown and
                    // both navigation buttons are hidden.
                    if (Request.QueryString["spoolmessage"] != null &&
                        Request["spoolmessage"] != "")
                    {
                        ShowHeader();
                        ShowMessage();
                        NextImageButton.Visible = false;
                        PreviousImageButton.Visible = false;
                    }
                    else
                    {
                        // Folder, message id and sort must be stored before ShowHeader and
                        // ShowMessage, because GetMessage and the header links read them from view
                        // state. Any exception in this block, including a bad messageid or
                        // sortAscending value, ends in the not-found message.
                        VSFolder = HttpUtility.UrlDecode(Request.QueryString["folder"].Replace("%27", "'"));
                        VSMessageIDString = Request.QueryString["messageid"];
                        VSSortAscending = Convert.ToBoolean(Request.QueryString["sortAscending"]);
                        VSSortType = Utility.GetMessageSortType(Request.QueryString["sortType"]);
                        ShowHeader();
                        ShowMessage();
                        // Runs after ShowMessage has fetched the message, so the unread count is
                        // read after any read-state change that fetch makes.
                        ChangeFolderList();
                        if (Request.QueryString["hideprevnext"] != null)
                        {
                            NextImageButton.Visible = false;
                            PreviousImageButton.Visible = false;
                        }
                        else
                        {
                            NextImageButton.Visible = true;
                            PreviousImageButton.Visible = true;
                        }
                    }
                }
            }
            catch
            {
                // Any failure in the first-request block replaces the body with the not-found
                // text; header labels filled before the failure stay as they are.
                FooterContent = PageString(PAGE_ErrorMessageNotFound);
            }

            // spooled messages get no navigation or actions
            if (Request.QueryString["spoolmessage"] != null &&
                Request.QueryString["spoolmessage"] != "")
            {
                // Spool messages stop here, so they get no neighbour lookup, navigation, move,
                // spam, delete or invitation handling.
                return;
            }

            #endregion

            // Must run before the navigation URLs below, since it fills VSPrevMessageID,
            // VSNextMessageID and the session visibility flags they use.
            LoadCurrentMessageInfo();
            // Tells the parent frame which message is shown, but only when the parent defines a
            // SetID function.
            Page.ClientScript.RegisterStartupScript(GetType(), "test", "<SCRIPT LANGUAGE=\"JavaScript\">if(parent.SetID){parent.SetID(\"" + VSMessageID.ToString() + "\");}</SCRIPT>");

            try
            {
                NextImageButton.NavigateTarget = "_parent";
                // NewMessageURL returns the whole current path and query with messageid swapped;
                // the URL is cut to start at the page name (dropping the virtual directory) and
                // cut before "&return", then URL-encoded into a call to the client Next function.
                // Example:
                // "/app/main/frmReadMail_Body.aspx?folder=Inbox&messageid=7&type=html&return=x"
                // becomes "frmReadMail_Body.aspx?folder=Inbox&messageid=7&type=html".
                string nextUrl = NewMessageURL(VSNextMessageID);
                int startPos = nextUrl.IndexOf("frmReadMail_Body");
                if (startPos != -1)
                    nextUrl = nextUrl.Substring(startPos);
                startPos = nextUrl.IndexOf("&return");
                if (startPos != -1)
                    nextUrl = nextUrl.Substring(0, startPos);

                NextImageButton.NavigateURL = "javascript:Next(\"" + HttpUtility.UrlEncode(nextUrl) + "\",\"" + VSNextMessageID + "\");";
                // The session flag set by LoadCurrentMessageInfo decides whether the button works;
                // a missing flag makes the cast throw and the catch disables the button.
                NextImageButton.Enabled = (bool)Session["VSNextMessageVis"];
            }
            catch
            {
                NextImageButton.Enabled = false;
            }

            try
            {
                PreviousImageButton.NavigateTarget = "_parent";
                string prevUrl = NewMessageURL(VSPrevMessageID);
                int startPos = prevUrl.IndexOf("frmReadMail_Body");
                if (startPos != -1)
                    prevUrl = prevUrl.Substring(startPos);
                startPos = prevUrl.IndexOf("&return");
                if (startPos != -1)
                    prevUrl = prevUrl.Substring(0, startPos);

                PreviousImageButton.NavigateURL = "javascript:Next(\"" + HttpUtility.UrlEncode(prevUrl) + "\",\"" + VSPrevMessageID + "\");";
                PreviousImageButton.Enabled = (bool)Session["VSPrevMessageVis"];
            }
            catch
            {
                PreviousImageButton.Enabled = false;
            }

            // Disabled buttons get the greyed icon, a disabled style and a script that does
            // nothing, replacing any URL set above.
            if (PreviousImageButton.Enabled)
            {
                PreviousImageButton.ImageFile = "icons/previous.png";
            }
            else
            {
                PreviousImageButton.CssClass = "ReadMailImageButtonDisabled";
                PreviousImageButton.ImageFile = "icons/previous_grayedout.png";
                PreviousImageButton.NavigateURL = "javascript:DoNothing();";
            }

            if (NextImageButton.Enabled)
            {
                NextImageButton.ImageFile = "icons/next.png";
            }
            else
            {
                NextImageButton.CssClass = "ReadMailImageButtonDisabled";
                NextImageButton.ImageFile = "icons/next_grayedout.png";
                NextImageButton.NavigateURL = "javascript:DoNothing();";
            }


            // Moves from the resource owner's mailbox; the destination defaults to the signed-in
            // user's mailbox. A value such as "Archive*sales" splits on '*' into folder "Archive"
            // and mailbox sales@ followed by the user's domain.
            if (Request.QueryString["Move"] != null && Request.QueryString["Move"] != "")
            {
                string srFolder = VSFolder;
                string srEmail = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain;
                string destFolder = Request.QueryString["Move"];
                string destEmail = Global.CurrentUser.EmailAddress;
                if (destFolder.Contains("*"))
                {
                    string[] parts = destFolder.Split('*');
                    destFolder = parts[0];
                    destEmail = parts[1] + "@" + Global.CurrentUser.domain;
                }
                try
                {
                    RemoteWrapper.MoveMessage(QualeLio.Global.CurrentUser, srEmail, srFolder, destEmail, destFolder, VSMessageID);
                    // After the message leaves the folder, the page shows the next message, else
                    // the previous one; with neither, the parent window is sent back to the folder
                    // list. Any failure in the move or redirect is ignored and the page stays on
                    // the current message.
                    uint move = VSMessageID;
                    if (VSNextMessageID != uint.MaxValue)
                        move = VSNextMessageID;
                    else if (VSPrevMessageID != uint.MaxValue)
                        move = VSPrevMessageID;

                    if (move != VSMessageID)
                    {
                        string newPath = NewMessageURL(move);
                        int startPos = newPath.IndexOf("frmReadMail_Body");
                        if (startPos != -1)
                            newPath = newPath.Substring(startPos);
                        // Cutting at "&Move" keeps the command from running again on the
                        // redirected page, and drops every parameter that followed it.
                        startPos = newPath.IndexOf("&Move");
                        if (startPos != -1)
                            newPath = newPath.Substring(0, startPos);
                        Response.Redirect(newPath);
                    }
                    else
                    {
                        string redirectPath = WebPath.VirtualAppPath + String.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder);
                        Page.ClientScript.RegisterStartupScript(GetType(), "redirect", "parent.window.location.href='" + redirectPath + "';", true);
                    }
                }
                catch { }
            }
            // Toggles spam status: in the junk folder the message is reported as not spam and
            // moved to Inbox; in any other folder it is reported as spam and moved to "Junk
            // E-Mail". Navigation afterwards works like Move, cutting the URL at "&Spam"; failures
            // are logged.
            if (Request.QueryString["Spam"] != null && Request.QueryString["Spam"] != "")
            {
                try
                {
                    if (VSFolder.ToLowerInvariant().Trim() == "junk e-mail")
                    {
                        RemoteWrapper.ReportNotSpam(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                        RemoteWrapper.MoveMessage(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSEmail, "Inbox", VSMessageID);

                        uint move = VSMessageID;
                        if (VSNextMessageID != uint.MaxValue)
                            move = VSNextMessageID;
                        else if (VSPrevMessageID != uint.MaxValue)
                            move = VSPrevMessageID;

                        if (move != VSMessageID)
                        {
                            string newPath = NewMessageURL(move);
                            int startPos = newPath.IndexOf("frmReadMail_Body");
                            if (startPos != -1)
                                newPath = newPath.Substring(startPos);
                            startPos = newPath.IndexOf("&Spam");
                            if (startPos != -1)
                                newPath = newPath.Substring(0, startPos);
                            Response.Redirect(newPath);
                        }
                        else
                        {
                            string redirectPath = WebPath.VirtualAppPath + String.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder);
                            Page.ClientScript.RegisterStartupScript(GetType(), "redirect", "parent.window.location.href='" + redirectPath + "';", true);
                        }
                    }
                    else
                    {
                        RemoteWrapper.ReportSpam(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                        RemoteWrapper.MoveMessage(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSEmail, "Junk E-Mail", VSMessageID);

                        uint move = VSMessageID;
                        if (VSNextMessageID != uint.MaxValue)
                            move = VSNextMessageID;
                        else if (VSPrevMessageID != uint.MaxValue)
                            move = VSPrevMessageID;

                        if (move != VSMessageID)
                        {
                            string newPath = NewMessageURL(move);
                            int startPos = newPath.IndexOf("frmReadMail_Body");
                            if (startPos != -1)
                                newPath = newPath.Substring(startPos);
                            startPos = newPath.IndexOf("&Spam");
                            if (startPos != -1)
                                newPath = newPath.Substring(0, startPos);
                            Response.Redirect(newPath);
                        }
                        else
                        {
                            string redirectPath = WebPath.VirtualAppPath + String.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder);
                            Page.ClientScript.RegisterStartupScript(GetType(), "redirect", "parent.window.location.href='" + redirectPath + "';", true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Failed to delete message");
                }
            }
            // Deletes the message from VSEmail's folder, then navigates to the next or previous
            // message, or back to the folder list, cutting the URL at "&Delete". Failures are
            // logged and the page stays put.
            if (Request.QueryString["Delete"] != null && Request.QueryString["Delete"] != "")
            {
                try
                {
                    RemoteWrapper.DeleteMessage(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSMessageID, false);
                    uint move = VSMessageID;
                    if (VSNextMessageID != uint.MaxValue)
                        move = VSNextMessageID;
                    else if (VSPrevMessageID != uint.MaxValue)
                        move = VSPrevMessageID;

                    if (move != VSMessageID)
                    {
                        string newPath = NewMessageURL(move);
                        int startPos = newPath.IndexOf("frmReadMail_Body");

                        if (startPos != -1)
                            newPath = newPath.Substring(startPos);

                        startPos = newPath.IndexOf("&Delete");
                        if (startPos != -1)
                            newPath = newPath.Substring(0, startPos);

                        Response.Redirect(newPath);
                    }
                    else
                    {
                        string redirectPath = WebPath.VirtualAppPath + String.Format("main/{0}?folder=", UserInformation.UsersMailPage) + HttpUtility.UrlEncode(VSFolder);
                        Page.ClientScript.RegisterStartupScript(GetType(), "redirect", "parent.window.location.href='" + redirectPath + "';", true);
                    }
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Failed to delete message");
                }
            }

            // With msgX present, reply, reply-all and forward open the compose page in the parent
            // frame, each URL carrying folder, uid, sharing parameters and msgX as the return
            // path. The action bar replaces the previous/next bar in this mode.
            if (Request.QueryString["msgX"] != null && Request.QueryString["msgX"] != "")
            {
                string replyString = String.Format("{0}main/frmComposeInner.aspx?action=reply&folder={1}&uid={2}&sb=true",
                WebPath.VirtualAppPath, HttpUtility.UrlEncode(VSFolder), VSMessageIDString);
                replyString = WebHelper.Current.AddSharingQuery(replyString);
                replyString = AppendReturnPath(replyString, Request.QueryString["msgX"]);
                ReplyImageButton.NavigateURL = replyString;
                ReplyImageButton.NavigateTarget = "_parent";

                string replyAllString = String.Format("{0}main/frmComposeInner.aspx?action=replytoall&folder={1}&uid={2}&sb=true",
                    WebPath.VirtualAppPath, HttpUtility.UrlEncode(VSFolder), VSMessageIDString);
                replyAllString = WebHelper.Current.AddSharingQuery(replyAllString);
                replyAllString = AppendReturnPath(replyAllString, Request.QueryString["msgX"]);
                ReplyAllImageButton.NavigateURL = replyAllString;
                ReplyAllImageButton.NavigateTarget = "_parent";

                string forward = String.Format("{0}main/frmComposeInner.aspx?action=forward&folder={1}&uid={2}&sb=true",
                    WebPath.VirtualAppPath, HttpUtility.UrlEncode(VSFolder), VSMessageIDString);
                forward = WebHelper.Current.AddSharingQuery(forward);
                forward = AppendReturnPath(forward, Request.QueryString["msgX"]);
                ForwardImageButton.NavigateURL = forward;
                ForwardImageButton.NavigateTarget = "_parent";
                divActions.Visible = true;
                divPrevNext.Visible = false;
            }

            // this was for the accepting of invites
            if (Request.QueryString["Accept"] != null)
            {
                AcceptImageButton_Click(sender, e);
                Response.Redirect(PagePathAndQuery.Replace("&Accept=true", ""));
            }
            else if (Request.QueryString["Decline"] != null)
            {
                DeclineImageButton_Click(sender, e);
                Response.Redirect(PagePathAndQuery.Replace("&Decline=true", ""));
            }
        }

        #endregion

        #region Helper functionss

        /// <summary>
        /// Finds the previous and next message ids and stores their urls and visibility in the session
        /// </summary>
        public void LoadCurrentMessageInfo()
        {
            // In msgX mode there is no neighbour lookup: both ids stay at the sentinel and both
            // visibility flags are false, so previous and next are disabled.
            if (Request.QueryString["msgX"] != null && Request.QueryString["msgX"] != "")
            {
                VSPrevMessageID = uint.MaxValue;
                VSNextMessageID = uint.MaxValue;

                Session["VSPrevMessageID"] = NewMessageURL(VSPrevMessageID);
                Session["VSNextMessageID"] = NewMessageURL(VSNextMessageID);
                Session["VSPrevMessageVis"] = (VSPrevMessageID != uint.MaxValue);
                Session["VSNextMessageVis"] = (VSNextMessageID != uint.MaxValue);
                return;
            }

            try
            {
                // Asks for a listing centred on the current message with one message on each side,
                // in the same sort order as the list view.
                CenteredMessageListing listing = RemoteWrapper.GetMessageList(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSMessageID, 1, 1, VSSortType, VSSortAscending);

                try
                {
                    // The sentinel is set before the lookup so that an empty list, whose indexer
                    // throws, leaves "no previous"; a neighbour equal to the current message is
                    // also treated as none. The next-message block below follows the same pattern.
                    VSPrevMessageID = uint.MaxValue;
                    VSPrevMessageID = listing.GetPreviousMessagesReversed()[0].Uid;
                    if (VSPrevMessageID == VSMessageID)
                        VSPrevMessageID = uint.MaxValue;
                }
                catch { }

                try
                {
                    VSNextMessageID = uint.MaxValue;
                    VSNextMessageID = listing.GetNextMessages()[0].Uid;
                    if (VSNextMessageID == VSMessageID)
                        VSNextMessageID = uint.MaxValue;
                }
                catch { }

                // The session entries named ...MessageID hold full URLs from NewMessageURL, and
                // the ...Vis entries hold whether a neighbour exists; Page_Load reads only the Vis
                // flags.
                Session["VSPrevMessageID"] = NewMessageURL(VSPrevMessageID);
                Session["VSPrevMessageVis"] = (VSPrevMessageID != uint.MaxValue);
                Session["VSNextMessageID"] = NewMessageURL(VSNextMessageID);
                Session["VSNextMessageVis"] = (VSNextMessageID != uint.MaxValue);
            }
            catch
            {
                // If the listing itself fails, both directions are disabled; the URL entries from
                // an earlier request are left in the session.
                Session["VSPrevMessageVis"] = false;
                Session["VSNextMessageVis"] = false;
            }
        }

        /// <summary>
        /// Generates a properly formed message URL
        /// </summary>
        /// <param name="messageID"></param>
        /// <returns></returns>
        private string MakeMessageURL(uint messageID)
        {
            return "frmReadMail_Body.aspx?messageid=" + messageID;
        }

        /// <summary>
        /// Replaces existing message id with new message ID
        /// </summary>
        /// <param name="messageID"></param>
        /// <returns></returns>
        private string NewMessageURL(uint messageID)
        {
            string url;
            try
            {
                // Splices the new id into the current path and query: the text before "&messageid"
                // (found case-insensitively), then "&messageid=" and the id, then everything from
                // the next '&'. Example: "...?folder=Inbox&messageid=12&type=html" with 40 gives
                // "...?folder=Inbox&messageid=40&type=html". messageid must follow another
                // parameter and be followed by one; otherwise a Substring call throws and the
                // catch runs.
                url = Request.Url.PathAndQuery.Substring(0, Request.Url.PathAndQuery.ToLowerInvariant().IndexOf("&messageid")) +
                    "&messageid=" + messageID +
                    Request.Url.PathAndQuery.Substring(Request.Url.PathAndQuery.IndexOf("&", Request.Url.PathAndQuery.ToLowerInvariant().IndexOf("&messageid") + 1));
            }
            catch
            {
                // On failure the browser is sent to the user's mail page, keeping the folder if
                // one was given; the empty return value is for the compiler, since
                // Response.Redirect ends the response.
                string redirectTarget = UserInformation.UsersMailPage;
                if (Request.QueryString["folder"] != null && Request.QueryString["folder"] != "")
                    redirectTarget += "?folder=" + Request.QueryString["folder"];
                Response.Redirect(redirectTarget);
                return "";
            }
            return url;
        }

        /// <summary>
        /// Header for the message
        /// </summary>
        public void ShowHeader()
        {
            // GetMessage caches mailbox messages, so ShowHeader and ShowMessage share one fetch; a
            // null message leaves every header label unchanged.
            MessageData msg = GetMessage();
            if (msg != null)
            {
                GetHeaderTable(msg, VSFolder, VSMessageID.ToString(), VSViewType, WebHelper.Current.ResourceOwnerUsername);

                // Builds two lists: addy holds every formatted address for the hover popup, and
                // display holds friendly names cut to 75 characters plus "...". Both drop the
                // trailing ", " separator and are HTML-encoded after the cut, so the cut never
                // splits an entity. The To and CC blocks below work the same way.
                EmailAddress[] emails = EmailParser.GetEmailAddressesFromString(msg.from);
                string addy = "", display = "";
                foreach (EmailAddress addr in emails)
                {
                    addy += addr.Format + ", ";
                    display += addr.FriendlyIfPossible + ", ";
                }
                addy = HttpUtility.HtmlEncode(addy.Trim(',', ' '));
                if (display.Length > 75) display = display.Substring(0, 75) + "...";
                display = HttpUtility.HtmlEncode(display.Trim(',', ' '));
                // The z-index values fall row by row (55 for From, then 54, 53, 52), so a popup
                // from an earlier row stacks above the labels of later rows.
                if (display.Length > 0)
                    lblFrom.Text = String.Format("<div style=\"z-index: 55; position: relative; overflow: visible\"><span onmouseover=\"document.getElementById('lblFromDiv').style.visibility = 'visible';\">{0}</span><div class=\"PopUpBox\" id=\"lblFromDiv\" onmouseout=\"document.getElementById('lblFromDiv').style.visibility = '';\">{1}</div></div>", display, addy);
                else
                    lblFrom.Text = GlobalString("@NoFromAddressBracket");

                // Spool message dates are shown as stored; mailbox dates are converted from UTC to
                // the user's local time before formatting.
                if (Request.QueryString["spoolmessage"] != null &&
                    Request["spoolmessage"] != "")
                    lblDate.Text = HttpUtility.HtmlEncode(msg.internalDate.ToString("f"));
                else
                    lblDate.Text = HttpUtility.HtmlEncode(UserInformation.ConvertUtcToLocal(msg.internalDate.ToUniversalTime()).ToString("f"));

                string sent;
                string text;
                sent = String.Empty;
                text = String.Empty;

                // Splits the raw from value at '<' for the contact link. With a quoted display
                // name followed by an address in angle brackets, text gets the name without quotes
                // and sent gets the address without the closing bracket. A bare address fills only
                // sent, and text falls back to it. More than one '<' leaves both empty.
                string[] parts = msg.from.Split('<');
                if (parts.Length == 2)
                {
                    if (parts[0].Trim(' ', '\"').Length > 0)
                        text = parts[0].Trim(' ', '\"');

                    sent = parts[1].Trim(' ', '>');
                }
                else if (parts.Length == 1)
                    sent = parts[0].Trim('<', '>');

                if (text.Length == 0)
                    text = sent;

                string hint = string.Format(GlobalString("@AddContact"), HttpUtility.HtmlEncode(msg.from));
                string url = String.Format("frmContact.aspx?email={0}&displ={1}", HttpUtility.UrlEncode(sent), HttpUtility.UrlEncode(text));

                // When the address book already knows this sender, the icon links to editing that
                // contact instead of adding a new one.
                string uuid = Global.GetUserAddressBook().GetUIDFromEmail(sent);
                if (uuid != "")
                {
                    url = String.Format("frmContact.aspx?guid={0}", uuid);
                    hint = string.Format(PageString("EditContact"), HttpUtility.HtmlEncode(msg.from));
                }

                // The contact icon is offered only for mailbox messages and only when no admin is
                // signed in.
                if (Request["spoolmessage"] == null ||
                    Request["spoolmessage"].Length == 0)
                {
                    if (QualeLio.Global.CurrentAdmin == null)
                    {
                        Literal1.Text = String.Format("<a target=\"_parent\" href=\"{0}\"><img src=\"{1}\" title=\"{2}\" alt=\"{2}\" class=\"AddContact\"></a>", AppendReturnPath(url, ParentUrl),
                            EvbeDex.Web.WebPath.VirtualSkinPath + Page.Theme + "/Images/Icons/AddContact.png",
                            hint);
                    }
                }

                emails = EmailParser.GetEmailAddressesFromString(msg.to);
                addy = "";
                display = "";
                foreach (EmailAddress addr in emails)
                {
                    addy += addr.Format + ", ";
                    display += addr.FriendlyIfPossible + ", ";
                }
                addy = HttpUtility.HtmlEncode(addy.Trim(',', ' '));
                if (display.Length > 75) display = display.Substring(0, 75) + "...";
                display = HttpUtility.HtmlEncode(display.Trim(',', ' '));
                if (display.Length > 0)
                    lblTo.Text = String.Format("<div style=\"z-index: 54; position: relative; overflow: visible\"><span onmouseover=\"document.getElementById('lblToDiv').style.visibility = 'visible';\">{0}</span><div class=\"PopUpBox\" id=\"lblToDiv\" onmouseout=\"document.getElementById('lblToDiv').style.visibility = '';\">{1}</div></div>", display, addy);

                emails = EmailParser.GetEmailAddressesFromString(msg.cc);
                addy = "";
                display = "";
                foreach (EmailAddress addr in emails)
                {
                    addy += addr.Format + ", ";
                    display += addr.FriendlyIfPossible + ", ";
                }
                addy = HttpUtility.HtmlEncode(addy.Trim(',', ' '));
                if (display.Length > 75) display = display.Substring(0, 75) + "...";
                display = HttpUtility.HtmlEncode(display.Trim(',', ' '));
                if (display.Length > 0)
                    lblCC.Text = String.Format("<div style=\"z-index: 53; position: relative; overflow: visible\"><span onmouseover=\"document.getElementById('lblCCDiv').style.visibility = 'visible';\">{0}</span><div class=\"PopUpBox\" id=\"lblCCDiv\" onmouseout=\"document.getElementById('lblCCDiv').style.visibility = '';\">{1}</div></div>", display, addy);

                if (msg.subject.Length > 75)
                {
                    addy = HttpUtility.HtmlEncode(msg.subject);
                    display = HttpUtility.HtmlEncode(msg.subject.Substring(0, 75)) + "...";
                    lblSubject.Text = String.Format("<div style=\"z-index: 52; position: relative; overflow: visible\"><span onmouseover=\"document.getElementById('lblSubjectDiv').style.visibility = 'visible';\">{0}</span><div class=\"PopUpBox\" id=\"lblSubjectDiv\" onmouseout=\"document.getElementById('lblSubjectDiv').style.visibility = '';\">{1}</div></div>", display, addy);
                }
                else
                    lblSubject.Text = HttpUtility.HtmlEncode(msg.subject);

                StringBuilder sbAttachments = new StringBuilder(1024);
                StringBuilder sbView = new StringBuilder(1024);

                // Query string shared by the view and invitation links: spool messages keep
                // spoolmessage and spoolpath as received, and mailbox messages use the URL-encoded
                // folder and the message id.
                string querystring = "";
                if (HttpContext.Current.Request.QueryString["spoolmessage"] != null &&
                    HttpContext.Current.Request["spoolmessage"] != "")
                    querystring = "spoolmessage=" + HttpContext.Current.Request["spoolmessage"] + "&spoolpath=" + HttpContext.Current.Request["spoolpath"];
                else
                    querystring = string.Format("folder={0}&messageid={1}", HttpUtility.UrlEncode(VSFolder), VSMessageID.ToString());

                string vt = VSViewType;

                string user = Request.QueryString["user"];
                if (user == null)
                    user = Global.CurrentUser.userName;

                // msgX is passed on in every view and invitation link, so switching views keeps
                // the reply/forward action bar instead of previous/next.
                bool showExtended = Request.QueryString["msgX"] != null && Request.QueryString["msgX"] != "";
                string extendedParam = "";
                if (showExtended)
                {
                    extendedParam = "&msgX=" + HttpUtility.UrlEncode(Request.QueryString["msgX"]);
                }
            
                // The Accept and Decline links reload this page with the flag and type=html;
                // Page_Load then runs the matching handler and redirects with the flag removed.
                AcceptImageButton.NavigateURL = string.Format("frmReadMail_Body.aspx?{0}&Accept=true&type=html&user={2}&mapped={3}{4}", querystring,
                    EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);
                DeclineImageButton.NavigateURL = string.Format("frmReadMail_Body.aspx?{0}&Decline=true&type=html&user={2}&mapped={3}{4}", querystring,
                    EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);

                // The current view is shown in bold and the others as links; the raw view is
                // offered only for mailbox messages.
                vt = vt.ToLowerInvariant();
                if (vt == "html")
                    sbView.AppendFormat("<b>{0}</b>", GlobalString("@HTML"));
                else
                    sbView.AppendFormat("<a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=html&user={2}&mapped={3}{4}\">{1}</a>",
                        querystring, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);

                if (vt == "plain")
                    sbView.AppendFormat(" | <b>{0}</b>", GlobalString("@PlainText"));
                else
                    sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=plain&user={2}&mapped={3}{4}\">{1}</a>",
                        querystring, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@PlainText"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);

                if (vt == "header")
                    sbView.AppendFormat(" | <b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Header"));
                else
                    sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=header&user={2}&mapped={3}{4}\">{1}</a>",
                        querystring, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Header"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);
                if (HttpContext.Current.Request.QueryString["spoolmessage"] == null ||
                   HttpContext.Current.Request["spoolmessage"] == "")
                {
                    if (vt == "raw")
                        sbView.AppendFormat(" | <b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_View_Raw"));
                    else
                        sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=raw&user={2}&mapped={3}{4}\">{1}</a>",
                            querystring, EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_View_Raw"), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource, extendedParam);
                }

                int attachmentCount = 0;
                // The count starts at zero here, so the unnamed-attachment numbering and comma
                // placement restart for this list.
                CheckForAtts(msg.mainPart, sbAttachments, ref attachmentCount, msg, VSFolder);
                lblAttachments.Text = sbAttachments.ToString();
                lblView.Text = sbView.ToString();
                // Rows whose label stayed empty are hidden; To and CC are filled only when at
                // least one address was parsed.
                rowAttachments.Visible = (lblAttachments.Text.Trim().Length > 0);
                rowCC.Visible = (lblCC.Text.Trim().Length > 0);
                rowSubject.Visible = (lblSubject.Text.Trim().Length > 0);
                rowTo.Visible = (lblTo.Text.Trim().Length > 0);
            }
        }

        #region header tables info

        /// <summary>
        /// Renders the message's header, statistics, view links and attachments as an HTML table
        /// </summary>
        /// <param name="msg">The message to render</param>
        /// <param name="folder">The folder it is in</param>
        /// <param name="messageID">The unique identifier of the message no.</param>
        /// <param name="currentViewType">The current view type</param>
        /// <param name="pageuser">The owner of the mailbox.</param>
        /// <returns>A large string representing string of HTML with links embedded</returns>
        public static string GetHeaderTable(MessageData msg, string folder, string messageID, string currentViewType, string pageuser)
        {
            // Builds a two-column table: subject, from, to and optional cc on the left, and date,
            // size, view links and attachments on the right. It reads the current request through
            // HttpContext, so it works only during a request.
            StringBuilder sb = new StringBuilder(4096);
            StringBuilder sbStats = new StringBuilder(2048);
            StringBuilder sbHeader = new StringBuilder(3072);
            StringBuilder sbView = new StringBuilder(512);
            StringBuilder sbAttachments = new StringBuilder(2048);

            // Size in KB with one decimal: 0 bytes shows as 1, and tiny sizes are raised to 0.1.
            // Examples: 2560 bytes gives 2.5; 51 bytes gives 0.0498, which rounds to 0.0 and is
            // then raised to 0.1.
            double sizeKB = msg.size / 1024.0;
            if (sizeKB == 0)
                sizeKB = 1;
            sizeKB = Math.Round(sizeKB, 1);
            if (sizeKB < 0.1)
                sizeKB = 0.1;

            // Unlike ShowHeader, the spool query here carries only spoolmessage, without
            // spoolpath.
            string queryStr = "";
            if (HttpContext.Current.Request.QueryString["spoolmessage"] != null &&
                HttpContext.Current.Request["spoolmessage"] != "")
                queryStr = "spoolmessage=" + HttpContext.Current.Request["spoolmessage"];
            else
                queryStr = string.Format("folder={0}&messageid={1}", HttpUtility.UrlEncode(folder), messageID);

            currentViewType = currentViewType.ToLowerInvariant();
            if (currentViewType == "html")
                sbView.AppendFormat("<b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML"));
            else
                sbView.AppendFormat("<a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=html\">{1}</a>", queryStr, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML"));

            if (currentViewType == "plain")
                sbView.AppendFormat(" | <b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("@PlainText"));
            else
                sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=plain\">{1}</a>", queryStr, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@PlainText"));

            if (currentViewType == "header")
                sbView.AppendFormat(" | <b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Header"));
            else
                sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=header\">{1}</a>", queryStr, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Header"));

            if (HttpContext.Current.Request.QueryString["spoolmessage"] == null ||
                HttpContext.Current.Request["spoolmessage"] == "")
            {
                if (currentViewType == "raw")
                    sbView.AppendFormat(" | <b>{0}</b>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_View_Raw"));
                else
                    sbView.AppendFormat(" | <a target=_self class=\"readmaillink\" href=\"frmReadMail_Body.aspx?{0}&type=raw\">{1}</a>", queryStr, EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_View_Raw"));
            }

            int attachmentCount = 0;
            CheckForAtts(msg.mainPart, sbAttachments, ref attachmentCount, msg, folder);

            // With no attachment links, the localized "none" text is shown instead of an empty
            // cell.
            if (sbAttachments.ToString().Trim().Length == 0)
                sbAttachments = new StringBuilder(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ParenthNone"));


            // Subject, from and to are HTML-encoded before insertion; the CC row is added only
            // when the CC value is not blank.
            sbHeader.AppendFormat(
                "<TR class=\"alttable\" valign=\"top\">" +
                "	<TD class=\"alttable\" valign=\"top\">{0}:</TD>" +
                "	<td width=\"1\" rowspan=\"6\">&nbsp;&nbsp;</td>" +
                "	<TD class=\"alttable\">{1}</TD></TR>" +
                "<TR class=\"alttable\" valign=\"top\">" +
                "	<td class=\"alttable\" valign=\"top\">{2}</td>" +
                "	<td class=\"alttable\">{3}</td></TR>" +
                "<TR class=\"alttable\" valign=\"top\">" +
                "	<TD class=\"alttable\" valign=\"top\">{4}</TD>" +
                "	<TD class=\"alttable\">{5}</TD></TR>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Subject"), HttpUtility.HtmlEncode(msg.subject),
                EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_From"), HttpUtility.HtmlEncode(msg.from),
                EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_To"), HttpUtility.HtmlEncode(msg.to));

            if (msg.cc.Trim().Length > 0)
                sbHeader.AppendFormat(

                    "<TR class=\"alttable\" valign=\"top\">" +
                    "	<TD class=\"alttable\" valign=\"top\">{0}</TD>" +
                    "	<TD class=\"alttable\">{1}</TD></TR>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_CC"), HttpUtility.HtmlEncode(msg.cc));

            // {3:N1} formats the size with one decimal in the current culture, followed by the KB
            // label in {8}.
            sbStats.AppendFormat(
                                "				<TR class=\"alttable\" valign=\"top\">" +
                                "					<td align=\"left\" class=\"alttable\" nowrap>{0}</td>" +
                                "					<td width=\"1\" rowspan=\"6\">&nbsp;&nbsp;</td>" +
                                "					<td align=\"left\" class=\"alttable\" nowrap>{1}</td>" +
                                "				</TR>" +
                                "				<TR class=\"alttable\" valign=\"top\">" +
                                "					<td align=\"left\" class=\"alttable\" valign=\"top\" nowrap>{2}:</td>" +
                                "					<td align=\"left\" class=\"alttable\" valign=\"top\" nowrap>{3:N1} {8}</td>" +
                                "				</TR>" +
                                "				<TR class=\"alttable\" valign=\"top\">" +
                                "					<td align=\"left\" class=\"alttable\" valign=\"top\" nowrap>{4}</td>" +
                                "					<td align=\"left\" class=\"alttable\" nowrap>{5}</td>" +
                                "				</TR>" +
                                "				<TR class=\"alttable\" valign=\"top\">" +
                                "					<TD class=\"alttable\" vAlign=\"top\">{6}</TD>" +
                                "					<TD class=\"alttable\">{7}</TD>" +
                                "				</TR>", EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_Date"), HttpUtility.HtmlEncode(msg.internalDate.ToString("f")),
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Size"), sizeKB, EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_View"), sbView,
                                EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_Attachments"), sbAttachments, EvbeDex.Common.ResourceManager.GetGlobalResourceString("@KB"));

            sb.AppendFormat(
				"<TABLE border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" class=\"alttable\">" +
				"	<TR class=\"alttable\" valign=\"top\">" +
				"		<TD class=\"alttable\" valign=\"top\" width=49%>" +
				"			<TABLE border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" class=\"alttable\">" +
				"           {0}" +
				"			</TABLE>" +
				"		</TD>" +
				"		<td width=\"2%\" rowspan=\"6\">&nbsp;</td>" +
				"		<TD class=\"alttable\" valign=\"top\" width=49%>" +
				"			<TABLE border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" class=\"alttable\">" +
				"           {1}" +
				"			</TABLE>" +
				"		</TD>" +
				"	</TR>" +
				"</TABLE>", sbHeader, sbStats);
				            
            return sb.ToString();
        }

        #region Attachments

        /// <summary>
        /// Formats the attachment links of a message part and its sub parts
        /// </summary>
        /// <param name="part">The message part to which to check the attach of</param>
        /// <param name="sbAttachments">The output buffer for the formatted attachment links</param>
        /// <param name="attachmentCount">The Count of the attachments filtered</param>
        /// <param name="msg">The mail message</param>
        /// <param name="currentFolder">The current mail folder</param>
        public static void CheckForAtts(MessagePartData part, StringBuilder sbAttachments, ref int attachmentCount, MessageData msg, string currentFolder)
        {
            // Walks the part tree depth first; only leaf parts whose disposition starts with
            // "attachment" or "inline" become links, in document order.
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData mpd in part.MessageParts)
                {
                    CheckForAtts(mpd, sbAttachments, ref attachmentCount, msg, currentFolder);
                }
            }
            else if (part.disposition.ToLowerInvariant().StartsWith("attachment") || part.disposition.ToLowerInvariant().StartsWith("inline"))
            {
                // Inline text parts are body text, not files, so they get no link.
                if (part.type.Trim().ToLowerInvariant() == "text" && part.disposition.ToLowerInvariant().StartsWith("inline"))
                    return;

                // check for winmail.dat
                if (part.fileName.Trim().ToLowerInvariant() == "winmail.dat")
                {
                    // A winmail.dat part is fetched from the server and parsed as TNEF, and each
                    // valid embedded file gets its own link through winMailAttString. These links
                    // get no comma and do not change attachmentCount, and the container itself is
                    // skipped by the check below.
                    MessagePartData Part_WinmailDat =
                        RemoteWrapper.GetMessagePart(QualeLio.Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + QualeLio.Global.CurrentUser.domain, currentFolder, msg.uid, part.partID);

                    byte[] winMailBytes = Part_WinmailDat.GetBytes();

                    TnefFile tnef = TnefFile.ParseFromWinmailData(winMailBytes);

                    foreach (TnefAttachment tnefAttachment in tnef.Attachments)
                    {
                        if (tnefAttachment.IsValid)
                        {
                            sbAttachments.AppendFormat(winMailAttString,
                                                       HttpUtility.UrlEncode(currentFolder),
                                                       msg.uid,
                                                       part.partID,
                                                       HttpUtility.UrlEncode(tnefAttachment.FileName),
                                                       HttpUtility.HtmlEncode(tnefAttachment.FileName),
                                                       WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
                        }
                    }
                }

                if (part.fileName.Trim().ToLower(CultureInfo.InvariantCulture) != "winmail.dat")
                {
                    // A comma goes before every linked attachment after the first; the count is
                    // raised before naming, so an unnamed attachment gets its 1-based position.
                    // Example: an unnamed third attachment is formatted with 3.
                    if (attachmentCount >= 1)
                        sbAttachments.Append(", ");

                    attachmentCount++;
                    string fileName = CommonTextConverter.FindAndDecodeWords(part.fileName);

                    if (fileName.Trim().Length == 0)
                    {
                        fileName = string.Format(EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmReadMail_Body_UnnamedAttachment"), attachmentCount);
                    }

                    // Attached messages (message/rfc822) get ".eml" appended unless the name
                    // already ends with it.
                    if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822" && !fileName.ToLowerInvariant().EndsWith(".eml"))
                        fileName += ".eml";

                    // Spool messages cannot be fetched by folder and uid, so they get the
                    // URL-encoded file name as plain text instead of a link.
                    if (HttpContext.Current.Request.QueryString["spoolmessage"] == null ||
                    HttpContext.Current.Request["spoolmessage"] == "")
                    {

                        sbAttachments.AppendFormat(attString,
                                                   HttpUtility.UrlEncode(currentFolder),
                                                   msg.uid,
                                                   part.partID,
                                                   HttpUtility.UrlEncode(fileName),
                                                   HttpUtility.HtmlEncode(fileName),
                                                   WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
                    }
                    else
                    {
                        sbAttachments.AppendFormat(HttpUtility.UrlEncode(fileName));
                    }
                }
            }
        }

        #endregion

        #endregion

        #endregion

        private string htmlString(string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        /// <summary>
        /// Fetches the current message, either from the spool or from the mailbox
        /// </summary>
        /// <returns>The current message</returns>
        private MessageData GetMessage()
        {
            // Spool messages bypass the cache, so every call makes a new remote fetch; mailbox
            // messages go through the cached overload.
            if (Request.QueryString["spoolmessage"] != null && Request["spoolmessage"] != "")
                return RemoteWrapper.GetSpoolMessage(QualeLio.Global.CurrentUser, Request["spoolmessage"], Request["spoolpath"]);
            else
                return GetMessage(VSEmail, VSFolder, VSMessageID);
        }

        /// <summary>
        /// Per-page-instance cache, so it lives for one request; the first fetch decides the
        /// markUnread flag for the whole request.
        /// </summary>
        MessageData messageCache;

        /// <summary>
        /// Fetches the current message 
        /// </summary>
        /// <param name="email">The mailbox's email address</param>
        /// <param name="folder">The folder the message is in</param>
        /// <param name="messageid">The unique message identifier to load for this user</param>
        /// <returns>a cached message or an rpc result of type MessageData for the given user in the specified folder</returns>
        private MessageData GetMessage(string email, string folder, uint messageid)
        {
            if (messageCache == null)
            {
                // markUnread is true unless the query value is exactly "false"; it is passed to
                // the remote fetch.
                bool markUnread = true;
                if (Request.QueryString["markUnread"] != null && Request.QueryString["markUnread"] == "false")
                    markUnread = false;

                MessageData message = RemoteWrapper.GetMessage(QualeLio.Global.CurrentUser, email, folder, messageid, markUnread);
                messageCache = message;
            }
            return messageCache;
        }

        /// <summary>
        /// Based on VSViewType displays a message of type plaintext, ?raw, ?header, or calendar otherwise default is HTML
        /// </summary>
        private void ShowMessage()
        {
            VCalendarArea.Visible = false;

            MessageData msg = GetMessage();
            if (msg == null)
            {
                FooterContent = PageString(PAGE_ErrorMessageNotFound);
                return;
            }

            // Dispatches on the resolved view type: raw and header are wrapped in pre, plain uses
            // GetPlainText, and any other value, including "html" or an unknown type, uses the
            // HTML path. In both plain and HTML, a main part of type text/calendar shows the
            // invitation panel instead.
            string currentViewType = VSViewType;
            if (currentViewType == "plain")
            {
                if (msg.mainPart.type.ToLowerInvariant() == "text" &&
                    msg.mainPart.subType.ToLowerInvariant() == "calendar")
                {
                    DisplayInvitation();
                }
                else
                    FooterContent = GetPlainText(msg);
            }
            else if (currentViewType == "raw")
            {
                FooterContent = "<pre>" + GetRaw(msg) + "</pre>";
            }
            else if (currentViewType == "header")
            {
                FooterContent = "<pre>" + GetHeader(msg) + "</pre>";
            }
            else
            {
                if (msg.mainPart.type.ToLowerInvariant() == "text" &&
                                    msg.mainPart.subType.ToLowerInvariant() == "calendar")
                {
                    DisplayInvitation();
                }
                else
                    FooterContent = GetHTML(msg);

                // Rewrites link pseudo-class selectors in the message's own CSS,
                // case-insensitively, so those rules match only anchors with class innerStyle and
                // no longer restyle this page's links.
                FooterContent = ReplaceEx(FooterContent, "a:link", "a.innerStyle:link");
                FooterContent = ReplaceEx(FooterContent, "a:hover", "a.innerStyle:hover");
                FooterContent = ReplaceEx(FooterContent, "a:visited", "a.innerStyle:visited");
            }
        }

        private string ReplaceEx(string original, string pattern, string replacement)
        {
            // Case-insensitive replace of every non-overlapping match, scanning uppercased copies
            // and copying from the original so the case of untouched text is kept.
            int count, position0, position1;
            count = position0 = position1 = 0;
            string upperString = original.ToUpperInvariant();
            string upperPattern = pattern.ToUpperInvariant();
            // The buffer allows for the largest possible number of matches, original length
            // divided by pattern length, each growing by the length difference. Example: a
            // 30-character text, "a:link" (6) and "a.innerStyle:link" (17) give 5 * 11 = 55 extra
            // characters, a buffer of 85.
            int inc = (original.Length / pattern.Length) * (replacement.Length - pattern.Length);
            char[] chars = new char[original.Length + Math.Max(0, inc)];
            while ((position0 = upperString.IndexOf(upperPattern, position1)) != -1)
            {
                for (int i = position1; i < position0; ++i)
                    chars[count++] = original[i];
                for (int i = 0; i < replacement.Length; ++i)
                    chars[count++] = replacement[i];
                position1 = position0 + pattern.Length;
            }
            // position1 stays 0 only when nothing matched, so the original string is returned
            // unchanged; a match at index 0 still moves position1 past the pattern.
            if (position1 == 0) return original;
            for (int i = position1; i < original.Length; ++i)
                chars[count++] = original[i];
            return new string(chars, 0, count);
        }

        private void DisplayInvitation()
        {
            // The panel is made visible before parsing, so a parse failure leaves it visible with
            // ResultFailure set.
            VCalendarArea.Visible = true;
            MessageData msg = GetMessage();
            AlreadyAcceptedArea.Visible = false;
            VCalendar vCal;
            try
            {
                // The invitation is parsed from the decoded main part, and only the first event of
                // the calendar is shown.
                vCal = VCalendar.Parse(msg.mainPart.GetDecodedString());
            }
            catch
            {
                ResultFailure = PageString("ErrorParsingVCal");
                return;
            }

            Event ev = vCal.EventList[0];
            if (ev == null)
            {
                ResultFailure = PageString("ErrorParsingVCal");
                return;
            }

            // A REPLY is an answer to an event the user organized: the accept and decline buttons
            // are hidden and each attendee is listed with their accepted or declined status.
            if (vCal.Method == MethodTypes.REPLY)
            {
                // this is a response to our event, show who accepted or declined
                AcceptImageButton.Visible = false;
                DeclineImageButton.Visible = false;
                CalendarImageButton.Visible = true;
                CalendarImageButton.NavigateURL = "Calendar/frmEvent.aspx?details=true&edit=" + ev.UID;

                EventSubjectLabel.Text = HttpUtility.HtmlEncode(ev.Summary);

                string attendees = "";
                foreach (Attendee attendee in ev.AttendeeList)
                {
                    string address = attendee.Address;
                    // A "MAILTO:" prefix is removed in any letter case by dropping its 7
                    // characters.
                    if (address.ToUpperInvariant().StartsWith("MAILTO:"))
                        address = address.Substring(7);

                    if (attendee.ParticipationStatus.ToLowerInvariant() == "accepted")
                        attendees += address + " " + PageString("HasAccepted") + "\r\n";
                    else if (attendee.ParticipationStatus.ToLowerInvariant() == "declined")
                        attendees += address + " " + PageString("HasDeclined") + "\r\n";
                    else
                        attendees += address + "\r\n";
                }

                EventAboutLabel.Text = string.Format(PageString("EventReply"), HttpUtility.HtmlEncode(msg.from));
                // Attendees are collected as plain text lines, then HTML-encoded and joined with
                // br, so addresses in angle brackets show literally.
                EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>");

                // The start is adjusted by the user's time-zone bias for the event date; en-US
                // adds the recurrence description and other cultures add the long time.
                EventWhenLabel.Text = vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)).ToLongDateString();
                if (System.Globalization.CultureInfo.CurrentUICulture.Name == "en-US")
                {
                    EventWhenLabel.Text += "<br />" + ev.RRule.Describe(vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)));
                }
                else
                {
                    EventWhenLabel.Text += "<br />" + vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)).ToLongTimeString();
                }

                EventWhereLabel.Text = HttpUtility.HtmlEncode(ev.Location);
                DescriptionLabel.Text = HttpUtility.HtmlEncode(ev.Description).Replace("\r\n", "<br>");

                VCalendarArea.Visible = true;
            }
            else
            {
                CalendarImageButton.Visible = false;
                // For an invitation, the user's calendar is searched for an event with the same
                // UID that has a non-empty Accepted value, written earlier by the Accept or
                // Decline handler.
                CalendarData calData = RemoteWrapper.GetCalendarEvents(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, "");
                foreach (CalendarEventData calEv in calData.Events)
                {
                    if (calEv.UID == ev.UID &&
                        calEv.Accepted != null &&
                        calEv.Accepted != "")
                    {
                        // A leading '!' marks a decline (the decline handler writes "!" plus a
                        // timestamp): only Accept stays available, and the text shows the date
                        // after the '!'.
                        if (calEv.Accepted[0] == '!')
                        {
                            // we declined this event
                            AcceptImageButton.Visible = true;
                            DeclineImageButton.Visible = false;
                            CalendarImageButton.Visible = false;
                            AlreadyAcceptedArea.Visible = true;
                            AcceptedLabel.Text = string.Format(PageString("DeclinedOn"), calEv.Accepted.Substring(1));
                            break;
                        }
                        else
                        {
                            // we accepted this event... check to see if this mail is newer
                            // than our accepted event
                            CalendarImageButton.NavigateURL = "Calendar/frmEvent.aspx?details=true&edit=" + ev.UID;
                            // For an earlier accept, the Sequence stored with the saved event is
                            // compared with the one in this mail: equal hides both buttons; stored
                            // lower means this mail is an update, so the buttons stay; stored
                            // higher means this mail is outdated, so both buttons are hidden.
                            VCalendar pastVCal;
                            pastVCal = VCalendar.Parse(calEv.Data);
                            Event pastEvent = pastVCal.EventList[0];
                            if (pastEvent.Sequence == ev.Sequence)
                            {
                                AcceptImageButton.Visible = false;
                                DeclineImageButton.Visible = false;
                                CalendarImageButton.Visible = true;
                                AlreadyAcceptedArea.Visible = true;
                                AcceptedLabel.Text = string.Format(PageString("AcceptedOn"), calEv.Accepted);
                            }
                            else if (pastEvent.Sequence < ev.Sequence)
                            {
                                AlreadyAcceptedArea.Visible = true;
                                AcceptedLabel.Text = PageString("AnOlderVersionWasFound");
                                CalendarImageButton.Visible = true;
                            }
                            else
                            {
                                AlreadyAcceptedArea.Visible = true;
                                AcceptedLabel.Text = PageString("ANewerVersionWasFound");
                                AcceptImageButton.Visible = false;
                                DeclineImageButton.Visible = false;
                                CalendarImageButton.Visible = true;
                                break;
                            }
                        }
                    }
                }
                
                EventSubjectLabel.Text = HttpUtility.HtmlEncode(ev.Summary);

                string attendees = "";
                foreach (Attendee attendee in ev.AttendeeList)
                {
                    string address = attendee.Address;
                    if (address.ToUpperInvariant().StartsWith("MAILTO:"))
                        address = address.Substring(7);

                    if (attendee.CommonName != null && attendee.CommonName != "")
                    {
                        // Attendees with a common name are listed as "Name" <address>, others by
                        // address alone.
                        attendees += @"""" + attendee.CommonName + @""" <" + address + ">\r\n";
                    }
                    else
                        attendees += address + "\r\n";
                }

                EventAboutLabel.Text = string.Format(PageString("InvitedTo"), HttpUtility.HtmlEncode(msg.from));
                EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>");

                EventWhenLabel.Text = vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)).ToLongDateString();
                if (System.Globalization.CultureInfo.CurrentUICulture.Name == "en-US") 
                {
                    EventWhenLabel.Text += "<br />" + ev.RRule.Describe(vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)));
                }
                else
                {
                    EventWhenLabel.Text += "<br />" + vCal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)).ToLongTimeString();                    
                }
                
                EventWhereLabel.Text = HttpUtility.HtmlEncode(ev.Location);
                DescriptionLabel.Text = HttpUtility.HtmlEncode(ev.Description).Replace("\r\n", "<br>");

                VCalendarArea.Visible = true;
            }
        }
        
        private string SwitchEncoding(byte[] bytes, string charSet)
        {
            if (charSet == null || charSet.ToLowerInvariant() == "iso-8859-1" || charSet.Length == 0) return Encoding.Default.GetString(bytes);
            try
            {
                return CommonTextConverter.SwitchEncoding(bytes, charSet);
            }
            catch
            {
                return Encoding.Default.GetString(bytes);
            }
        }

        private string SwitchEncoding(string text, string charSet)
        {
            if (charSet == null || charSet.ToLowerInvariant() == "iso-8859-1" || charSet.Length == 0) return text;

            string prev = text;
            try
            {
                return CommonTextConverter.SwitchEncoding(text, charSet);
            }
            catch { }

            return prev;
        }

        /// <summary>
        /// Decodes quoted-printable text
        /// </summary>
        /// <param name="original">The text to decode</param>
        /// <returns>The decoded text</returns>
        private string translateFromQP(string original)
        {
            return CommonTextConverter.DecodeQuotedPrintable(original);
        }

        private string AddHeader(MessageData msg, string text, bool html)
        {
            StringBuilder sb = new StringBuilder();
            if (html)
            {
                // inject our e-mail header in right after body
                string lowerText = text.ToLowerInvariant();
                // The search runs on a lowercased copy, which keeps character positions, so the
                // indexes can be used on the original text. If "<body" has no closing '>', IndexOf
                // gives -1, pos becomes 0, and the header is inserted at the start.
                int pos = lowerText.IndexOf("<body");
                if (pos > -1)
                {
                    pos = lowerText.IndexOf(">", pos) + 1;
                    sb.Append(text.Substring(0, pos));
                    AddHeader(sb, msg);
                    sb.Append(text.Substring(pos));
                }
                else
                {
                    // Without a body tag the header is prepended; GetHTML strips all body tags
                    // before calling this, so its print-friendly output always takes this branch.
                    AddHeader(sb, msg);
                    sb.Append(text);
                }
            }
            else
            {
                AddHeader(sb, msg);
                sb.Append(text);
            }
            return sb.ToString();
        }

        private void AddHeader(StringBuilder sb, MessageData msg)
        {
            // Five rows (from, to, cc, date, subject), all HTML-encoded, in fixed black on white
            // so the printed header does not depend on the theme.
            sb.Append("<table bgcolor=white width=100%>");
            string rowFormat = "<tr><td width=60 valign=top><b><font color=black face=arial size=2>{0}</font></b></td><td><font color=black face=arial size=2>{1}</font></td></tr>\r\n";
            sb.AppendFormat(rowFormat, PageString(PAGE_From), htmlString(msg.from));
            sb.AppendFormat(rowFormat, PageString(PAGE_To), htmlString(msg.to));
            sb.AppendFormat(rowFormat, PageString(PAGE_CC), htmlString(msg.cc));
            sb.AppendFormat(rowFormat, PageString(PAGE_Date), htmlString(msg.date));
            sb.AppendFormat(rowFormat, GlobalString("@Subject"), htmlString(msg.subject));
            sb.Append("</table><hr>");
        }

        /// <summary>
        /// Grabs and returns a raw message of the requested email
        /// </summary>
        /// <param name="msg">The data to message fully</param>
        /// <returns>The HTML encoded raw message text</returns>
        private string GetRaw(MessageData msg)
        {
            if (Request.QueryString["spoolmessage"] != null &&
                Request["spoolmessage"] != "")
            {
                // Spool messages use the main part's text as their raw source; mailbox messages
                // fetch the full message text from the server. Either way the text is HTML-encoded
                // so markup shows literally.
                string rawFull = msg.mainPart.text;
                rawFull = string.Format("<span class=\"ReadMailPlainText\">{0}</span>", HttpUtility.HtmlEncode(rawFull));
                return rawFull;
            }
            else
            {
                string rawFull = RemoteWrapper.GetFullMessageText(QualeLio.Global.CurrentUser, VSEmail, VSFolder, VSMessageID);
                rawFull = string.Format("<span class=\"ReadMailPlainText\">{0}</span>", HttpUtility.HtmlEncode(rawFull));
                return rawFull;
            }
        }

        private string GetHeader(MessageData msg)
        {
            // The stored header text is HTML-encoded, and ShowMessage wraps it in pre.
            string header = msg.header;
            header = string.Format("<span class=\"ReadMailPlainText\">{0}</span>", HttpUtility.HtmlEncode(header));
            return header;
        }

        /// <summary>
        /// Renders the message as plain text
        /// </summary>
        /// <param name="msg">Inputted message to render to plain text.</param>
        /// <returns>The plain text as HTML</returns>
        private string GetPlainText(MessageData msg)
        {
            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(QualeLio.Global.CurrentUser, Global.CurrentUser.EmailAddress);
            bool wasOriginallyText;
            // The body name of the user's text-encoding setting is passed to the conversion;
            // wasOriginallyText tells whether an HTML body had to be turned into plain text first.
            string t = msg.GetPlainText(out wasOriginallyText, EvbeDex.Common.Text.Encoder.GetEncoder(settings.textEncoding).BodyName);
			if (wasOriginallyText)
			{
				t = HttpUtility.HtmlEncode(t);
			}
			else
			{
				t = HttpUtility.HtmlEncode(HtmlConverter.HtmlToPlainText(t));
			}
			// Collapses runs of three or more line breaks, repeating until the length stops
			// changing. Example: five CRLFs become 4, then 3, then 2, leaving at most one blank
			// line. The result is then trimmed and each CRLF becomes br; lone LF characters are
			// not converted.
			string tmp = t.Replace("\r\n\r\n\r\n", "\r\n\r\n");
			while (t.Length != tmp.Length)
			{
				t = tmp;
				tmp = t.Replace("\r\n\r\n\r\n", "\r\n\r\n");
			}
			tmp = tmp.Trim();
			t = string.Format("<span class=\"ReadMailPlainText\">{0}</span>", tmp.Replace("\r\n", "<br>"));
            return t;
        }

        /// <summary>
        /// Mini-wrapper for HTML message data state.
        /// </summary>
        /// <param name="msg">Input message data to convert</param>
        /// <returns>A string that represents HTML</returns>
        private string GetHTML(MessageData msg)
        {
            // Print-friendly mode is on only for the exact value "true" and adds the header table
            // at the end.
            bool printFriendly = Request.QueryString["printfriendly"] == "true";

			UserMailSettingsData usersMailSettings = RemoteWrapper.GetUsersMailSettings(QualeLio.Global.CurrentUser, Global.CurrentUser.EmailAddress);

			StringBuilder sb = new StringBuilder();
			sb.Append(msg.GetHTML(EvbeDex.Common.Text.Encoder.GetEncoder(usersMailSettings.textEncoding).BodyName));
            // The map is rebuilt on each call, and parts must be collected before the cid
            // references are replaced.
            cidParts = new Dictionary<string, MessagePartData>();
            ReplaceInlineAttachments(msg.mainPart, sb);
            ReplaceInlineAttachments(sb);
            string finalHTML = sb.ToString();

			// Remove top-level HTML, BODY, and HEAD tags
			finalHTML = rxHTML.Replace(finalHTML, "");
			finalHTML = rxBODY.Replace(finalHTML, "");
			finalHTML = rxHEAD.Replace(finalHTML, "");

			// Rename margin and padding definitions of the body style in HTML emails
			Match m = rxSTYLE.Match(finalHTML);
			if (m.Success)
			{
				string oldValue = m.Groups[1].ToString();
				string newValue = ReplaceEx(oldValue, "margin", "xmargin").Replace("padding", "xpadding");
				finalHTML = finalHTML.Replace(oldValue, newValue);
			}

            // Unless allowscripts is exactly "true", the HTML is filtered; if the filter changed
            // anything, the notice row shows a link to the same URL with allowscripts=true.
            if (Request.QueryString["allowscripts"] != "true")
            {
                string filtered = HtmlFilter.filter(finalHTML, 16);
                if (filtered != finalHTML)
                {
                    DangerousScriptsRemoved.Visible = true;
                    ShowDangerousScriptsLink.Text = string.Format(PageString(PAGE_DangerousScriptsRemoved),
                        Request.Url.PathAndQuery + "&allowscripts=true");
                    finalHTML = filtered;
                }
                else
                    DangerousScriptsRemoved.Visible = false;
            }

            finalHTML = regexURL.Replace(finalHTML, "<a target=\"_blank\" href=\"$1\">$1</a>");
            finalHTML = regexURL2.Replace(finalHTML, "<a target=\"_blank\" href=\"http://$1\">$1</a>");

            if (printFriendly)
                finalHTML = AddHeader(msg, finalHTML, true);

            return finalHTML;
        }

        /// <summary>
        /// Maps each trimmed content id to its leaf part; filled by ReplaceInlineAttachments and
        /// read by the StringBuilder overload. A repeated content id makes Dictionary.Add throw,
        /// which ends in the not-found message on the first request.
        /// </summary>
        public Dictionary<string, MessagePartData> cidParts = null;

        /// <summary>
        /// Collects the parts of the message that have a content id
        /// </summary>
        /// <param name="part">The part for which to determine content of the cid for</param>
        /// <param name="sbHTML">The HTML of the message</param>
        public void ReplaceInlineAttachments(MessagePartData part, StringBuilder sbHTML)
        {
            // Recurses to leaf parts and records each one whose content id is not blank.
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                {
                    ReplaceInlineAttachments(subPart, sbHTML);
                }
            }
            else if (part.contentIdStripped.Trim().Length > 0)
            {
                cidParts.Add(part.contentIdStripped.Trim(), part);
            }
        }

        /// <summary>
        /// Replaces the cid references in the HTML with attachment links
        /// </summary>
        /// <param name="sbHTML">the HTML of the message</param>
        public void ReplaceInlineAttachments(StringBuilder sbHTML)
        {
            // The comparer ensures that we will not replace the contained content-ids.  It sorts descending by length
            List<string> keys = new List<string>(cidParts.Keys);
            // Longest id first. Example: with "logo" and "logo2", "cid:logo2" is replaced first;
            // in the other order, replacing "cid:logo" would turn "cid:logo2" into the logo URL
            // followed by a stray "2".
            keys.Sort(new LengthSort());

            foreach (string key in keys)
            {
                MessagePartData part = cidParts[key];

                string name = part.fileName;
                if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822")
                    name += ".eml";

                string attPath = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}";
                // Every exact "cid:" plus id text in the HTML becomes a relative attachment URL;
                // attached messages get ".eml" added to the file-name parameter.
                sbHTML.Replace(
                    "cid:" + part.contentIdStripped,
                    string.Format(attPath,
                    HttpUtility.UrlEncode(VSFolder), VSMessageID.ToString(), part.partID,
                    HttpUtility.UrlEncode(name), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource));
            }
        }

        /// <summary>
        /// Accepts the invitation, saves it to the calendar and answers the organizer if asked to
        /// </summary>
        private void AcceptImageButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                MessageData mail = GetMessage();
                // Parses the main part's text, reads the user's calendar, and prepares the stored
                // entry: UID of the first event, the full calendar text, and the current local
                // time as Accepted. DisplayInvitation treats an Accepted value without '!' as
                // accepted.
                VCalendar vCal = VCalendar.Parse(mail.mainPart.text);
                CalendarData calData = RemoteWrapper.GetCalendarEvents(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, "");
                CalendarEventData calEv = new CalendarEventData();
                calEv.UID = vCal.EventList[0].UID;
                calEv.Data = vCal.ToString();
                calEv.Accepted = DateTime.Now.ToString();

                // check all attendees to see if this user requests rsvp
                // if so, then we will make a message to send to the
                // organizer requesting rsvp
                foreach (Event ev in vCal.EventList)
                {
                    // For each event, the first attendee matching the user's address (after an
                    // upper-case "MAILTO:" prefix is stripped) with RSVP true gets a REPLY; the
                    // break stops at that attendee.
                    foreach (Attendee attendee in ev.AttendeeList)
                    {
                        string address = attendee.Address;
                        if (address.StartsWith("MAILTO:"))
                            address = address.Substring(7);

                        if (address == QualeLio.Global.CurrentUser.EmailAddress &&
                            attendee.RSVP.ToString().ToUpperInvariant() == "TRUE")
                        {
                            string organizer = ev.OrganizedBy.Address;
                            if (organizer.StartsWith("MAILTO:"))
                                organizer = organizer.Substring(7);

                            // build our RSVP
                            VCalendar vCalRSVP = new VCalendar();
                            vCalRSVP.Method = MethodTypes.REPLY;

                            // The REPLY copies UID, Sequence, times and other identity fields from
                            // the invitation and lists only the user, marked ACCEPTED.
                            Event rsvp = new Event();
                            rsvp.UID = ev.UID;
                            rsvp.OrganizedBy = ev.OrganizedBy;
                            rsvp.DateStart = ev.DateStart;
                            rsvp.DateEnd = ev.DateEnd;
                            rsvp.Location = ev.Location;
                            rsvp.Transparent = ev.Transparent;
                            rsvp.Sequence = ev.Sequence;
                            rsvp.TimeStamp = ev.TimeStamp;
                            rsvp.Summary = ev.Summary;
                            rsvp.Class = ev.Class;

                            Attendee newID = new Attendee();
                            newID.Address = "MAILTO:" + QualeLio.Global.CurrentUser.EmailAddress;
                            newID.ParticipationStatus = "ACCEPTED";
                            rsvp.AttendeeList.Add(newID);

                            vCalRSVP.EventList.Add(rsvp);

                            UserMailSettingsData ums = RemoteWrapper.GetUsersMailSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
                            // The reply-to falls back to the user's own address when the setting
                            // is blank.
                            string replyto = ums.replyToAddress.Trim();
                            if (replyto.Length == 0)
                                replyto = Global.CurrentUser.EmailAddress;

                            try
                            {
                                // A text/calendar MIME message with method=reply is built and sent
                                // to the organizer; if building or sending fails, the calendar is
                                // still updated below.
                                Abderaware.Net.Mime.Message reply = new Abderaware.Net.Mime.Message("text", "calendar", vCalRSVP.ToString());
                                reply.ContentSubtypeParameters.Add("method", "reply");
                                
                                reply.Subject = PageString("Accepted") + " " + rsvp.Summary;
                                reply.From = Global.CurrentUser.EmailAddress;
                                reply.ReplyTo = replyto;
                                reply.To = organizer;
                                reply.MessageID = rsvp.UID + "@" + Global.SystemDnsName;


                                string mime = reply.GetMimeText(); // might throw
                                reply.Dispose();
                                reply = null;

                                RemoteWrapper.SendMessage(QualeLio.Global.CurrentUser, Global.CurrentUser.EmailAddress, new string[] { organizer }, mime);
                            }
                            catch
                            {
                                // the reply is not sent if it cannot be built or sent
                            }

                            break;
                        }
                    }
                }

                // remove any existing equivalents to our calendar event
                foreach (CalendarEventData remData in calData.Events)
                {
                    if (remData.UID == calEv.UID)
                    {
                        calData.Events.Remove(remData);
                        break;
                    }
                }
                calData.Events.Add(calEv);

                // The whole event list is written back, then DisplayInvitation redraws the panel
                // from it; any failure in the handler shows the save-error message.
                RemoteWrapper.UpdateCalendarEvents(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, "", calData);
                DisplayInvitation();

            }
            catch
            {
                ResultFailure = PageString("UnableToSaveVCal");
            }
        }

        /// <summary>
        /// Declines the invitation, records it in the calendar and answers the organizer if asked to
        /// </summary>
        private void DeclineImageButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                MessageData mail = GetMessage();
                VCalendar vCal = VCalendar.Parse(mail.mainPart.text);
                CalendarData calData = RemoteWrapper.GetCalendarEvents(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, "");
                
                // only a minimal event is stored to record that the user declined
                CalendarEventData calEv = new CalendarEventData();
                // A decline is stored as a minimal calendar with only the UID, and Accepted is "!"
                // plus the current time, which DisplayInvitation reads as declined.
                calEv.UID = vCal.EventList[0].UID;
                calEv.Data = "BEGIN:VCALENDAR\r\n" +
                             "METHOD:PUBLISH\r\n" +
                             "BEGIN:VEVENT\r\n" +
                             "UID:" + calEv.UID + "\r\n" +
                             "END:VEVENT\r\n" +
                             "END:VCALENDAR";

                calEv.Accepted = "!" + DateTime.Now.ToString();
                
                // remove any existing equivalents to our calendar event
                foreach (CalendarEventData remData in calData.Events)
                {
                    if (remData.UID == calEv.UID)
                    {
                        calData.Events.Remove(remData);
                        break;
                    }
                }
                calData.Events.Add(calEv);

                // if this event has rsvp's that are true, send a rsvp to the organizer
                // that our user declined the event
                foreach (Event ev in vCal.EventList)
                {
                    // Same RSVP search and message building as in the accept handler, with the
                    // user marked DECLINED and the "Declined" subject prefix.
                    foreach (Attendee attendee in ev.AttendeeList)
                    {
                        string address = attendee.Address;
                        if (address.StartsWith("MAILTO:"))
                            address = address.Substring(7);

                        if (address == QualeLio.Global.CurrentUser.EmailAddress &&
                            attendee.RSVP.ToString().ToUpperInvariant() == "TRUE")
                        {
                            string organizer = ev.OrganizedBy.Address;
                            if (organizer.StartsWith("MAILTO:"))
                                organizer = organizer.Substring(7);

                            // build our RSVP
                            VCalendar vCalRSVP = new VCalendar();
                            vCalRSVP.Method = MethodTypes.REPLY;

                            Event rsvp = new Event();
                            rsvp.UID = ev.UID;
                            rsvp.OrganizedBy = ev.OrganizedBy;
                            rsvp.DateStart = ev.DateStart;
                            rsvp.DateEnd = ev.DateEnd;
                            rsvp.Location = ev.Location;
                            rsvp.Transparent = ev.Transparent;
                            rsvp.Sequence = ev.Sequence;
                            rsvp.TimeStamp = ev.TimeStamp;
                            rsvp.Summary = ev.Summary;
                            rsvp.Class = ev.Class;

                            Attendee newID = new Attendee();
                            newID.Address = "MAILTO:" + QualeLio.Global.CurrentUser.EmailAddress;
                            newID.ParticipationStatus = "DECLINED";
                            rsvp.AttendeeList.Add(newID);

                            vCalRSVP.EventList.Add(rsvp);

                            UserMailSettingsData ums = RemoteWrapper.GetUsersMailSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
                            string replyto = ums.replyToAddress.Trim();
                            if (replyto.Length == 0)
                                replyto = Global.CurrentUser.EmailAddress;

                            try
                            {
                                Abderaware.Net.Mime.Message reply = new Abderaware.Net.Mime.Message("text", "calendar", vCalRSVP.ToString());
                                reply.ContentSubtypeParameters.Add("method", "reply");
                                reply.Subject = PageString("Declined") + " " + rsvp.Summary;
                                reply.From = Global.CurrentUser.EmailAddress;
                                reply.ReplyTo = replyto;
                                reply.To = organizer;
                                reply.MessageID = rsvp.UID + "@" + Global.SystemDnsName;
                                string mime = reply.GetMimeText(); // might throw
                                reply.Dispose();
                                reply = null;

                                RemoteWrapper.SendMessage(QualeLio.Global.CurrentUser, Global.CurrentUser.EmailAddress, new string[] { organizer }, mime);
                            }
                            catch
                            {
                                // the reply is not sent if it cannot be built or sent
                            }

                            break;
                        }
                    }
                }

                // Saves the list with the decline entry and redraws the invitation panel; any
                // failure shows the save-error message.
                RemoteWrapper.UpdateCalendarEvents(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, "", calData);
                DisplayInvitation();
            }
            catch
            {
                ResultFailure = PageString("UnableToSaveVCal");
            }
        }
		
		private void PrintImageButton_Click(object sender, EventArgs e)
		{
		
		}
	}
}
