/*
 * Prefills, sends and saves e-mail from a web compose page, covering new messages, replies,
 * reply-all, forwards and reopened drafts. On the first request Page_Load creates a Guid kept in a
 * hidden field, runs PrefillItems and LoadDraftIfRequested, and SessionizeAttachments moves the
 * gathered attachments into a session string keyed by that Guid. Send, Save and the auto-save
 * timer read the visible editor and that string, turn inline image links back into cid references,
 * build a MIME message and pass it to the remote mail service. Session entries keyed by the Guid
 * hold the send flag, latest draft id and auto-save baselines.
 */
namespace QualeLio.Main
{
    using EvbeDex.Common;
    using EvbeDex.Common.MIME;
    using EvbeDex.Common.Text;
    using EvbeDex.MasterPages.V5;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.ZallaLio.Remoting.DataClasses;
    using EvbeDex.ZallaLio.Remoting.Sharing;
    using EvbeDex.Standards;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using QualeLio.HelperClasses;
    using QualeLio.HelperClasses.Contacts;
    using QualeLio.HelperClasses.Handler;
    using QualeLio.HelperClasses.Licensing;
    using QualeLio.HelperClasses.Sharing;
    using QualeLio.UserControls.PanelBarTemplates;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Telerik.WebControls;
    using Encoder = EvbeDex.Common.Text.Encoder;

    /// <summary>
    /// A fresh instance of this page serves each request, so handlers share state only through
    /// session entries keyed by HiddenGuid; per-request fields such as WindowClosing and
    /// failedToSaveDraft never outlive the request that set them.
    /// </summary>
    public class frmComposeInner : CustomPage
    {
        protected ButtonBarIcon SendImagebutton;
        protected ButtonBarIcon SaveImagebutton;
        protected ButtonBarIcon btnCancel;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Tab Tab1;
        protected Tab Tab2;
        protected Tab Tab3;
        protected RadMultiPage MP1;
        protected PageView BlankTab;
        protected PageView AttachTab;
        protected AttachmentsIframe AttachmentsIFrame;
        protected PageView ComposeTab;
        protected GlobalizedLabel Globalizedlabel1;
        protected RadComboBox txtTo;
        protected GlobalizedLabel Globalizedlabel2;
        protected RadComboBox txtCC;
        protected GlobalizedLabel Globalizedlabel3;
        protected RadComboBox txtBCC;
        protected GlobalizedLabel Globalizedlabel4;
        protected System.Web.UI.WebControls.TextBox txtSubject;
        protected System.Web.UI.WebControls.TextBox PlainTextBox1;
        protected RadEditor RadText;
        protected System.Web.UI.WebControls.ListBox lstRealAttachments;
        protected HtmlGenericControl keepaliveIFrame;
        protected UpdatePanel UP1;
        /// <summary>
        /// Ajax timer whose ticks run tmrAutoSave_Tick; Page_Load enables it only when the user's
        /// auto-save interval setting is non-zero.
        /// </summary>
        protected Timer tmrAutoSave;
        protected System.Web.UI.WebControls.LinkButton AttachmentError;
        /// <summary>
        /// Carries the compose Guid created on the first GET across postbacks. Every session key
        /// this page uses ("Attachment", "sendmail", "ComposeMessage", "InitialComposeText",
        /// "InitialComposeTextHTML") is one of those prefixes plus this value, so two compose
        /// windows in one session keep separate state.
        /// </summary>
        protected HiddenField HiddenGuid;
        protected PageView OptionsTab;
        protected HtmlTableRow fromRow;
        protected GlobalizedLabel Globalizedlabel6;
        protected System.Web.UI.WebControls.DropDownList ddFromList;
        protected GlobalizedLabel Globalizedlabel5;
        protected System.Web.UI.WebControls.DropDownList drpMessagePriority;
        protected System.Web.UI.WebControls.CheckBox chkReadReceipt;
        protected Telerik.WebControls.RadWindowManager RadWindowManager1;
        protected RadWindow GenericWindow;
        /// <summary>
        /// Set by CloseWindow during the current request so that OnPreRender drops the cached
        /// folder counts before the page is rendered.
        /// </summary>
        private bool WindowClosing;
        /// <summary>
        /// Sharing result for the folder named in the query string, written by CheckSharing through
        /// out parameters together with m_shared.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared = false;

        /// <summary>
        /// Upload page URL rebuilt on every load with the compose Guid appended, so uploads are
        /// tied to the same session key as this window.
        /// </summary>
        public string AttachmentsPage = "";

        /// <summary>
        /// Link template for an attachment part served by the read-mail attachment page;
        /// LoadAttachments fills positions 0 to 3, 5 and 6 (folder, uid, part id, encoded file
        /// name, owner user name, shared flag), and the result becomes the image source the editor
        /// shows in place of a cid reference.
        /// </summary>
        private const string attString = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}";

        /// <summary>
        /// Looked up through the user cache on every access, so a handler that reads it many times
        /// goes to the cache each time instead of holding one copy.
        /// </summary>
        private UserMailSettingsData UserSettings
        {
            get
            {
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        /// <summary>
        /// Wires every handler before base.OnInit runs. The To, CC and BCC combo boxes share
        /// txtTo_ItemsRequested, which tells them apart only through the sender argument it fills
        /// with items.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.txtTo.ItemsRequested += new RadComboBoxItemsRequestedEventHandler(this.txtTo_ItemsRequested);
            this.txtCC.ItemsRequested += new RadComboBoxItemsRequestedEventHandler(this.txtTo_ItemsRequested);
            this.txtBCC.ItemsRequested += new RadComboBoxItemsRequestedEventHandler(this.txtTo_ItemsRequested);
            this.SendImagebutton.Click += new EventHandler(this.SendImagebutton_Click);
            this.SaveImagebutton.Click += new EventHandler(this.SaveImagebutton_Click);
            tmrAutoSave.Tick += new EventHandler<EventArgs>(tmrAutoSave_Tick);
            AttachmentError.Click += new EventHandler(AttachmentError_Click);
            // Page_Load is attached here explicitly, so it runs on the page's Load event after
            // this registration.
            base.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Only shows the attachment-too-big message; no attachment list or session state changes
        /// here.
        /// </summary>
        void AttachmentError_Click(object sender, EventArgs e)
        {
            ResultFailure = GlobalString("@AttachmentTooBig");
        }

        public string TipTextDiv
        {
            get { return (this.Master as Inner).TipTextDivClientID; }
        }

        /// <summary>
        /// Sets the master page's tip area style, then, when CloseWindow ran during this request,
        /// drops the folder counts cached for this session after a send, a save-and-close or a
        /// cancel.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            (this.Master as Inner).TipTextCssClass = "ComposeBackground";
            base.OnPreRender(e);
            if (WindowClosing)
            {
                FolderCountHelper.InvalidateFolderCounts(Session);
            }
        }

        /// <summary>
        /// Passing true removes only a draft auto-saved by this window, and only if the user did
        /// not store it with the Save button; a draft the window was opened from is kept.
        /// CloseWindow then leaves the page.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DeleteOldDraft(true);
            this.CloseWindow(false);
        }

        /// <summary>
        /// Autocomplete for the address boxes: only the text after the last semicolon is completed,
        /// matched as a lowercase prefix of a contact's email or display name. For typed text "a@x;
        /// Bo" the semicolon sits at index 3, so the substring from index 4 is " Bo", trimmed and
        /// lowered to "bo", and contacts whose email or display name starts with "bo" are offered.
        /// </summary>
        private void txtTo_ItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            int iEmailIndex = e.Text.LastIndexOf(";") + 1;
            string sEnteredEmail;
            if (iEmailIndex > 0)
            {
                sEnteredEmail = e.Text.Substring(iEmailIndex, e.Text.Length - iEmailIndex);
            }
            else
            {
                sEnteredEmail = e.Text;
            }
            sEnteredEmail = sEnteredEmail.Trim().ToLowerInvariant();

            // Empty text, including text that ends with a semicolon and spaces, offers nothing, so
            // typing a separator never lists the whole contact set.
            if (sEnteredEmail.Length == 0)
            {
                return;
            }

            // Contacts live in the per-user cache for five minutes (see CacheContacts); a miss
            // rebuilds them once and gives up if the cache still returns nothing.
            List<Object> contacts = UserCache.GetCachedItem(Global.CurrentUser.EmailAddress + "~ContactsCache") as List<Object>;
            if (contacts == null)
            {
                this.CacheContacts();
                contacts = UserCache.GetCachedItem(Global.CurrentUser.EmailAddress + "~ContactsCache") as List<Object>;
                if (contacts == null)
                {
                    return;
                }
            }

            List<string> sContacts = new List<string>();

            string currentEmail;
            string currentName;
            // The cached list is built from ContactData and GALUser objects only, which is what
            // lets the else branch cast everything that is not a contact to GALUser.
            foreach (Object theItem in contacts)
            {
                if (theItem is ContactData)
                {
                    currentEmail = ((ContactData)theItem).email.Trim().ToLowerInvariant();
                    currentName = ((ContactData)theItem).DisplayAs.Trim().ToLowerInvariant();
                }
                else
                {
                    currentEmail = ((GALUser)theItem).email.Trim().ToLowerInvariant();
                    currentName = ((GALUser)theItem).DisplayAs.Trim().ToLowerInvariant();
                }
                // Matches are de-duplicated by lowercase email, so an address found in the
                // personal book, the global list and a shared book appears once; an entry with an
                // empty email is never offered even when its name matches.
                if (!sContacts.Contains(currentEmail))
                {
                    if ((currentEmail.Length > 0 && currentEmail.StartsWith(sEnteredEmail)) || (currentEmail.Length > 0 && currentName.StartsWith(sEnteredEmail)))
                    {
                        sContacts.Add(currentEmail);
                    }
                }
                // Checked after every item, so scanning stops once 30 distinct matches exist; the
                // cap applies before sorting, so which 30 are shown depends on cache order rather
                // than alphabetical order.
                if (sContacts.Count > 29)
                {
                    break;
                }
            }

            // Sorted by lowercase email, which is also the text each combo item shows.
            sContacts.Sort();

            foreach (string sContact in sContacts)
            {
                ((RadComboBox)o).Items.Add(new RadComboBoxItem(sContact));
            }
        }

        /// <summary>
        /// Verifies the current user may use the folder named in the query string and records
        /// whether it is shared and with what access. Any exception becomes the page's failure
        /// message and a false result, which makes Page_Load stop before prefill.
        /// </summary>
        private bool CheckSharing()
        {
            try
            {
                string sFolderName = Request.QueryString["folder"];
                QualeLio.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(SharingItem.Folder, sFolderName, out m_shared, out m_access);
            }
            catch (Exception exc)
            {
                this.ResultFailure = exc.Message;
                return false;
            }
            return true;
        }

        public string AttachmentsPageUrl
        {
            get { return WebPath.VirtualAppPath + "UserControls/UploadAttachments.aspx"; }
        }

        public string AttachmentsText
        {
            get { return GlobalString("@Attachments"); }
        }

        /// <summary>
        /// Merges attachments into the session string keyed by the compose Guid: list-box items
        /// whose temp file lies under the mail processing path come first, followed by whatever the
        /// session already held. The list box is then cleared, so from here on send and save find
        /// these files in the session string; an item outside the processing path is dropped from
        /// both.
        /// </summary>
        private void SessionizeAttachments()
        {
            List<AttachmentItem> listNewAttachments = null;
            string listOldAttachments;
            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                listOldAttachments = (string)Session["Attachment" + HiddenGuid.Value];
                listNewAttachments = QualeLio.UserControls.PanelBarTemplates.Attachments.DecodeAttachmentString(listOldAttachments, false);
            }

            StringBuilder atts = new StringBuilder();
            TempFileInfo tempInfo;
            // Each list-box value is a TempFileInfo serialized by ToString, so Parse restores temp
            // path, display name, size, content id and link.
            foreach (ListItem item in Attachments)
            {
                tempInfo = new TempFileInfo();
                tempInfo.Parse(item.Value);
                // Files outside the processing directory are skipped, so only temp files written
                // under that directory are carried into the session list.
                if (!IsInProcessingPath(tempInfo.TempFileName))
                {
                    continue;
                }

                atts.Append(new AttachmentItem(tempInfo.TempFileName, tempInfo.ActualFileName, (int)tempInfo.Size, tempInfo.ContentID, tempInfo.link).ToString());
            }

            if (listNewAttachments != null)
            {
                foreach (AttachmentItem ai in listNewAttachments)
                {
                    atts.Append(ai.ToString());
                }
            }

            // Replaces the session value wholesale; no earlier entry is lost because the old
            // entries were decoded and re-appended above.
            Session["Attachment" + HiddenGuid.Value] = atts.ToString();
            Attachments.Clear();
        }

        /// <summary>
        /// Runs on every request, but most setup happens only on the first GET. Autocomplete
        /// callbacks from the three combo boxes return right after the controls are set up,
        /// skipping the sharing check and everything after it.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@NewMessage");
            HideTabStripBreak = true;

            // A new Guid is made only on the first request; postbacks reuse the value posted back
            // in the hidden field, which keeps session keys stable for the life of the window.
            if (!IsPostBack)
            {
                HiddenGuid.Value = Guid.NewGuid().ToString("n");
            }

            AttachmentsPage = WebPath.VirtualAppPath + "UserControls/UploadAttachments.aspx?AttachGuid=" + HiddenGuid.Value;

            // A zero setting leaves auto-save off. The first GET uses 5000 ms so the first tick
            // comes soon and stores the starting body text as a baseline; later postbacks switch
            // to the user's interval.
            if (UserSettings.autoSaveDraftTime != 0)
            {
                if (IsPostBack)
                {
                    tmrAutoSave.Interval = UserSettings.autoSaveDraftTime;
                    tmrAutoSave.Enabled = true;
                }
                else
                {
                    tmrAutoSave.Interval = 5000;
                    tmrAutoSave.Enabled = true;
                }
            }

            // Registered on every full page load: if the opening window defines CloseMessage, the
            // rendered page calls it.
            string closeScript = "if (window.opener && window.opener.CloseMessage) window.opener.CloseMessage();";
            ClientScript.RegisterStartupScript(GetType(), "closeWindow", closeScript, true);

            AttachmentsIFrame.ComposeGuid = HiddenGuid.Value;

            RadHelper.Setup(RadWindowManager1, Page);
            RadHelper.Setup(TabStrip, MP1, this);
            MP1.SelectedIndex = 0;

            RadHelper.Setup(txtTo, this);
            RadHelper.Setup(txtCC, this);
            RadHelper.Setup(txtBCC, this);

            // Combo callbacks only need the controls set up above; returning here keeps
            // autocomplete requests from reloading messages or touching attachments.
            if (txtTo.IsCallBack || txtCC.IsCallBack || txtBCC.IsCallBack)
            {
                return;
            }

            if (!CheckSharing())
            {
                return;
            }

            // First-request setup in order: alias list, Cancel visibility, contact cache, editor,
            // options, prefill and draft loading, and finally moving the attachments found into
            // the session.
            if (!IsPostBack)
            {
                DomainAliasData[] list = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.domain);
                // The From row shows only when the domain enables the alias menu and has at least
                // one alias; the list then offers the primary address followed by the user name at
                // each alias domain, and SendFromAddress reads the selection.
                if (!RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).showDomainAliasMenu || list.Length < 1)
                {
                    fromRow.Visible = false;
                }
                else
                {
                    ddFromList.Items.Clear();
                    ddFromList.Items.Add(Global.CurrentUser.EmailAddress);
                    foreach (DomainAliasData dad in list)
                    {
                        ddFromList.Items.Add(Global.CurrentUser.userName + "@" + dad.Name);
                    }
                }

                // Cancel is shown when the page was opened from a draft, preview, read view,
                // contact list (toguid) or message list, or when new messages open in a popup.
                if (Request.QueryString["isDraft"] != null || Request.QueryString["fromPreview"] != null || Request.QueryString["fromReadMessage"] != null || this.UserSettings.popupNewMessage
                    || Request.QueryString["toguid"] != null || Request.QueryString["fromMessages"] != null)
                {
                    btnCancel.Visible = true;
                }
                else
                {
                    btnCancel.Visible = false;
                }

                this.CacheContacts();
                this.SetupComposeArea();
                this.SetupOptions();

                // PrefillItems and LoadDraftIfRequested share one catch, so a failure in either,
                // for example a non-numeric uid, shows the general page error instead of throwing,
                // and SessionizeAttachments still runs with whatever was added before the failure.
                try
                {
                    this.PrefillItems();
                    this.LoadDraftIfRequested();
                }
                catch
                {
                    ResultFailure = GlobalString("@GeneralPageError");
                }

                SessionizeAttachments();
            }
        }

        /// <summary>
        /// Uses the alias dropdown only while its row is visible; otherwise the user's primary
        /// address.
        /// </summary>
        public string SendFromAddress
        {
            get
            {
                string retVal = fromRow.Visible ? ddFromList.SelectedValue : Global.CurrentUser.EmailAddress;
                return retVal;
            }
        }

        /// <summary>
        /// Fills the priority list with values "", "low" and "high", which DeterminePriorityWeight
        /// and DeterminePriorityText switch on. When both folder and messageid are given, receipt
        /// and priority come from that stored message's headers; otherwise the receipt box takes
        /// the user's default.
        /// </summary>
        private void SetupOptions()
        {
            chkReadReceipt.Text = PageString("EnableReceipt");

            drpMessagePriority.Items.Add(new ListItem(GlobalString("@Normal"), ""));
            drpMessagePriority.Items.Add(new ListItem(GlobalString("@Low"), "low"));
            drpMessagePriority.Items.Add(new ListItem(GlobalString("@High"), "high"));

            string folder = Request.QueryString["folder"];
            string uid = Request.QueryString["messageid"];
            if (folder != null && uid != null)
            {
                // messageid must be a decimal unsigned integer here; uint.Parse throws otherwise.
                uint mUid = uint.Parse(uid);
                MessageData message = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, folder, mUid);
                if (message != null)
                {
                    // Any non-empty receipt name checks the box; GetReceiptNameValue returns text
                    // only when the stored message has the header and is not already marked as
                    // receipt-checked.
                    chkReadReceipt.Checked = GetReceiptNameValue(message) != "" ? true : false;
                    // The returned localized text is lowercased to match the list values; an empty
                    // result selects Normal.
                    drpMessagePriority.SelectedValue = GetImportanceHeaderValue(message).ToLowerInvariant();
                }
                else
                {
                    chkReadReceipt.Checked = UserSettings.requestReceipts;
                }
            }
            else
            {
                chkReadReceipt.Checked = UserSettings.requestReceipts;
            }
        }

        /// <summary>
        /// Sets up the Rich-Text Editor on the UI
        /// </summary>
        private void SetupComposeArea()
        {
            // HTML compose needs both the user's "html" setting and a browser the rich editor
            // supports; otherwise the plain text box is shown in the user's compose font. Exactly
            // one of the two is visible, and send, save and auto-save decide the body format by
            // checking that visibility.
            RadHelperMail.Setup(RadText, this, Request.Browser);

            if (this.UserSettings.composeMethod.ToLowerInvariant() == "html" && !RadHelper.EditorDownlevel(Request.Browser))
            {
                PlainTextBox1.Visible = false;
                this.RadText.Visible = true;
            }
            else
            {
                PlainTextBox1.Visible = true;
                // Font face and size fall back to Courier New and 10pt when reading the settings
                // throws.
                PlainTextBox1.Attributes.Add("style", String.Format("font-family: {0}; font-size: {1};", GetFontFace(), GetFontSize()));
                this.RadText.Visible = false;
            }
        }

        #region File List & Attachment Functions

        /// <summary>
        /// Attaches the original message as a MIME encoded attachment
        /// </summary>
        /// <param name="folder">Folder message was in</param>
        /// <param name="uid">Id of the message</param>
        private void AttachOriginalMessage(string email, string folder, uint uid)
        {
            // Writes the full source text of the original message to a new Guid-named .tmp file
            // under the processing path and lists it under the localized original-message name
            // plus ".eml". The item is added only after the write succeeds; exceptions propagate
            // to PrefillItems, which logs them and shows an error, and the finally block closes
            // the writer either way.
            TempFileInfo fileInfo = new TempFileInfo();
            fileInfo.TempFileName = Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            fileInfo.ActualFileName = PageString("OriginalMessage") + ".eml";

            StreamWriter tempFileWriter = null;

            try
            {
                tempFileWriter = new StreamWriter(fileInfo.TempFileName, false);
                tempFileWriter.Write(RemoteWrapper.GetFullMessageText(Global.CurrentUser, email, folder, uid));
                lstRealAttachments.Items.Add(new ListItem(fileInfo.ActualFileName, fileInfo.ToString()));
            }
            catch
            {
                throw;
            }
            finally
            {
                if (tempFileWriter != null)
                {
                    tempFileWriter.Close();
                }
            }
        }

        /// <summary>
        /// Case-insensitive check that needs the trailing space: "FWD: Plan" is kept, while "Plan"
        /// becomes "fw: Plan" and "Fwd:Plan" becomes "fw: Fwd:Plan".
        /// </summary>
        private string MakeFwdSubject(string subject)
        {
            if (subject.ToLowerInvariant().StartsWith("fw: ") || subject.ToLowerInvariant().StartsWith("fwd: "))
            {
                return subject;
            }
            return "fw: " + subject;
        }

        /// <summary>
        /// Same rule for replies: "RE: Plan" is kept, while "Plan" becomes "re: Plan".
        /// </summary>
        private string MakeReSubject(string subject)
        {
            if (subject.ToLowerInvariant().StartsWith("re: "))
            {
                return subject;
            }
            return "re: " + subject;
        }

        /// <summary>
        /// Builds the quoted original placed under the signature in replies and forwards. Plain
        /// mode (plain compose or PlainTextOnly) produces monospace HTML whose every line starts
        /// with the encoded reply indicator; HTML mode embeds the original HTML under a rule with
        /// no indicator. The user's header setting picks either the raw header block or a short
        /// From, Sent, To and Subject block.
        /// </summary>
        private string GetEmbeddedMessageContent(UserMailSettingsData settings, MessageData msg, bool PlainTextOnly)
        {
            StringBuilder toReturn = new StringBuilder();

            bool isPlainText = false;
            string bodyOriginal;
            // The indicator is HTML-encoded plus a space; an unset indicator gives a lone space,
            // which is reduced to empty so quoted lines get no stray leading space. For example
            // ">" becomes "&gt; ".
            string indicator = HttpUtility.HtmlEncode(settings.replyMessageIndicator) + " ";
            if (indicator == " ")
            {
                indicator = "";
            }

            string embedFormat = "";
            string embedFormat2 = "";

            if ((settings.composeMethod.ToLowerInvariant() != "html") || PlainTextOnly)
            {
                // Plain text is taken in the user's chosen charset; an original that has only HTML
                // is flattened to text first.
                bodyOriginal = msg.GetPlainText(out isPlainText, Encoder.GetEncoder(settings.textEncoding).BodyName);

                if (!isPlainText)
                {
                    bodyOriginal = HtmlConverter.HtmlToPlainText(bodyOriginal);
                }

                // Each CRLF in the encoded body becomes a break followed by the indicator, and the
                // body is led by an indicator-only line. With indicator "&gt; " and body "a\r\nb"
                // the result is "&gt; <br>&gt; a<br>&gt; b".
                bodyOriginal = indicator + "<br>" + indicator + HttpUtility.HtmlEncode(bodyOriginal.Trim()).Replace("\r\n", "<br>" + indicator);

                // embedFormat slots: {0} indicator, {1} header block, {2} body, {3} localized
                // original-message title. embedFormat2 slots: {0} indicator, {1} From, {2} To, {3}
                // subject, {4} sent time, {5} body, {6} title, and {7} to {10} the localized
                // Subject, From, Sent and To labels.
                embedFormat =
                    "<font size=2 face='Courier New, Arial, Sans-Serif'>-------- {3} --------<br>{0}{1}<br>{2}</font><br>";
                embedFormat2 =
                    "<font size=2 face='Courier New, Arial, Sans-Serif'>-------- {6} --------<br>" +
                    "{0}{8}: {1}<br>{0}{9}: {4}<br>{0}{10}: {2}<br>{0}{7}: {3}<br>{5}" +
                    "</font><br>";
            }
            else
            {
                string originalHTML = msg.GetHTML(Encoder.GetEncoder(settings.textEncoding).BodyName);
                bodyOriginal = HtmlConverter.HtmlToEmbeddableHtml(originalHTML);
                bodyOriginal = "<br>" + bodyOriginal.Trim();

                embedFormat =
                    "<font size=2 face='Tahoma, Arial, Sans-Serif'><hr size=2 width=\"100%\" align=center>{1}</font><br>{2}<br>";
                embedFormat2 =
                    "<font size=2 face='Tahoma, Arial, Sans-Serif'><hr size=2 width=\"100%\" align=center>" +
                    "<b>{8}</b>: {1}<br><b>{9}</b>: {4}<br><b>{10}</b>: {2}<br><b>{7}</b>: {3}</font><br>{5}<br>";

                // HTML mode quotes with the rule rather than an indicator, so the indicator is
                // blanked before the formats use it.
                indicator = "";
            }

            // Any header display setting containing "full" shows the raw header; each header line
            // is HTML-encoded and gets the indicator after its break.
            bool showAllHeaders = (settings.headerDisplay.ToLowerInvariant().IndexOf("full") > -1);

            if (showAllHeaders)
            {
                toReturn.AppendFormat(embedFormat,
                    indicator,
                    HttpUtility.HtmlEncode(msg.header.Trim()).Replace("\r\n", "<br>" + indicator),
                    bodyOriginal,
                    PageString("OriginalMessage"));
            }
            else
            {
                // Addresses are re-joined with ", " and the trailing separator trimmed, giving a
                // clean list even for a single address.
                EmailAddress[] toAddresses = EmailParser.GetEmailAddressesFromString(msg.to);
                EmailAddress[] fromAddress = EmailParser.GetEmailAddressesFromString(msg.from);

                StringBuilder toBuilder = new StringBuilder();
                foreach (EmailAddress email in toAddresses)
                {
                    toBuilder.Append(email.Format + ", ");
                }
                string toText = toBuilder.ToString().Trim(new char[] { ',', ' ' });

                toBuilder = new StringBuilder();
                foreach (EmailAddress email in fromAddress)
                {
                    toBuilder.Append(email.Format + ", ");
                }
                string fromText = toBuilder.ToString().Trim(new char[] { ',', ' ' });

                // The stored internal date is turned into UTC, then shifted by the user's time
                // zone bias for that instant and printed with the full date and time pattern of
                // the current culture.
                DateTime UTCTimeSent = msg.internalDate.ToUniversalTime();
                DateTime msgTime = UTCTimeSent.Add(UserInformation.GetUserTimeZoneBias(UTCTimeSent));

                toReturn.AppendFormat(embedFormat2,
                    indicator,
                    HttpUtility.HtmlEncode(fromText),
                    HttpUtility.HtmlEncode(toText),
                    HttpUtility.HtmlEncode(msg.subject.Trim()),
                    HttpUtility.HtmlEncode(msgTime.ToString("f")),
                    bodyOriginal,
                    PageString("OriginalMessage"),
                    GlobalString("@Subject"),
                    GlobalString("@From"),
                    PageString("Sent"),
                    GlobalString("@To"));
            }

            return toReturn.ToString();
        }

        /// <summary>
        /// Fills the form from the query string: To and Subject directly, To from the application
        /// cache when toguid is set, and for reply, replytoall and forward, fields taken from the
        /// original message. The body always starts with two breaks and the signature, followed by
        /// any quoted or forward content; inline image cid references are then swapped for viewer
        /// links and the plain box gets a text copy. It also registers the InitialFocus script
        /// naming the control that should get the cursor.
        /// </summary>
        private void PrefillItems()
        {
            string toText = Request.QueryString["To"];
            string subject = Request.QueryString["Subject"];
            string action = Request.QueryString["action"];
            string attachmsg = Request.QueryString["attachmsg"];
            string origFolder = Request.QueryString["folder"];
            string origUid = Request.QueryString["uid"];

            // Focus defaults to the To box, moves to the subject when one is prefilled, and to the
            // body for replies.
            Control FocusControl = txtTo;
            action = (action != null ? action.ToLowerInvariant().Trim() : "");
            toText = (toText != null ? toText.Trim() : "");
            subject = (subject != null ? subject.Trim() : "");
            attachmsg = (attachmsg != null ? attachmsg.Trim() : "");
            origFolder = (origFolder != null ? origFolder.Trim() : "");
            origUid = (origUid != null ? origUid.Trim() : "");

            if (toText != "")
            {
                txtTo.Text = toText + "; ";
            }

            // A non-empty toguid overrides any To parameter with the text stored in the
            // application cache under "--ContactListData" plus that value.
            if (Request.QueryString["toguid"] != null && Request.QueryString["toguid"] != "")
            {
                txtTo.Text = (string)HttpContext.Current.Cache["--ContactListData" + Request.QueryString["toguid"]];
            }

            if (subject != "")
            {
                txtSubject.Text = subject;
                FocusControl = txtSubject;
            }

            // The 8192 capacity is only a starting size; the signature, quoted text and forwarded
            // content can grow past it.
            StringBuilder signature = new StringBuilder(8192);

            //Regardless signature will go at the top of the message
            signature.Append("<br><br>");
            // In plain compose mode the signature is plain text, so its line breaks become <br> in
            // this HTML staging string; in HTML mode it is used as stored.
            if (this.UserSettings.composeMethod.ToLowerInvariant() != "html")
            {
                signature.Append(UserSettings.signature.Trim().Replace("\r\n", "<br>"));
            }
            else
            {
                signature.Append(UserSettings.signature);
            }

            if (action.Length > 0)
            {
                // The original is read from the resource owner's mailbox (owner user name at the
                // current domain), so replies work in shared folders; uid must parse as unsigned
                // or this throws into Page_Load's catch.
                MessageData data = RemoteWrapper.GetMessage(Global.CurrentUser, QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, origFolder, uint.Parse(origUid));

                // A non-blank Reply-To of the original wins over its From as the reply target.
                string originalSender = (data.replyTo != null && data.replyTo.Trim().Length > 0 ? data.replyTo : data.from);

                // With a signature present, two more breaks separate it from the original content
                // when that content will be embedded or attached.
                if (UserSettings.signature.Trim().Length > 0)
                {
                    if (attachmsg == "true" || UserSettings.embedReplies)
                    {
                        signature.Append("<br><br>");
                    }
                }

                switch (action)
                {
                    case "reply":
                        // GetEmails keeps only addresses that parse and verify, formatted with
                        // angle brackets and joined by ", ".
                        txtTo.Text = GetEmails(originalSender);
                        txtSubject.Text = MakeReSubject(data.subject);
                        if (UserSettings.embedReplies) signature.Append(GetEmbeddedMessageContent(UserSettings, data, false));
                        if (RadText.Visible)
                        {
                            FocusControl = RadText;
                        }
                        else
                        {
                            FocusControl = PlainTextBox1;
                        }
                        break;
                    case "replytoall":
                        // Reply-all sends to the original sender plus its To list and copies its
                        // CC list, each with the current user's own address removed.
                        txtTo.Text = GetEmails(originalSender + "; " + data.to, Global.CurrentUser.EmailAddress);
                        txtCC.Text = GetEmails(data.cc, Global.CurrentUser.EmailAddress);
                        txtSubject.Text = MakeReSubject(data.subject);
                        if (UserSettings.embedReplies) signature.Append(GetEmbeddedMessageContent(UserSettings, data, false));
                        if (RadText.Visible)
                        {
                            FocusControl = RadText;
                        }
                        else
                        {
                            FocusControl = PlainTextBox1;
                        }
                        break;
                    case "forward":
                        // forwardAs picks one of three modes: "attachment" attaches the full
                        // original as .eml; "normal" re-attaches its files and quotes it in the
                        // compose format; "plain" does the same but always quotes as plain text.
                        // Any other value adds no content but still sets the subject.
                        if (UserSettings.forwardAs == "attachment")
                        {
                            try
                            {
                                this.AttachOriginalMessage(ResourceOwnerEmail, origFolder, uint.Parse(origUid));
                                signature.Append("<font size=2 face='Courier New, Arial, Sans-Serif'>Original message attached.</font>");
                            }
                            catch (Exception ex)
                            {
                                Utility.LogError(ex, "Failed to attach original message");
                                this.ResultFailure = PageString("ErrorFailedToAttachMessage");
                            }
                        }
                        else if (UserSettings.forwardAs == "normal")
                        {
                            LoadAttachments(data);

                            signature.Append(GetEmbeddedMessageContent(UserSettings, data, false));
                        }
                        else if (UserSettings.forwardAs == "plain")
                        {
                            LoadAttachments(data);

                            signature.Append(GetEmbeddedMessageContent(UserSettings, data, true));
                        }

                        txtSubject.Text = MakeFwdSubject(data.subject);
                        break;
                }
            }

            // The focus script differs per control: the combo box's typing element has the
            // "_Input" suffix, the rich editor exposes SetFocus, and other controls are focused by
            // their client id.
            if (FocusControl.GetType() == typeof(RadComboBox))
            {
                ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "Focus", "function InitialFocus() { document.getElementById('" + FocusControl.ClientID + "_Input').focus(); }", true);
            }
            else if (FocusControl.GetType() == typeof(RadEditor))
            {
                ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "Focus", "function InitialFocus(editor) { if (editor) editor.SetFocus(); else " + FocusControl.ClientID + ".SetFocus(); }", true);
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "Focus", "function InitialFocus() { document.getElementById('" + FocusControl.ClientID + "').focus(); }", true);
            }

            // Forwarded images referenced as cid:<content id> in the body are pointed at their
            // attachment links so the editor can display them; Send and SaveDraft turn those links
            // back into cid references.
            string atts = signature.ToString();
            foreach (ListItem item in Attachments)
            {
                TempFileInfo temp = new TempFileInfo();
                temp.Parse(item.Value);
                string contentID = "cid:" + temp.ContentID.Trim(new char[] { '<', '>' });
                if (!String.IsNullOrEmpty(temp.link) && !String.IsNullOrEmpty(contentID))
                {
                    atts = atts.Replace(contentID, temp.link);
                }
            }

            RadText.Html = atts;
            // A body holding nothing but the empty default font wrapper with two breaks is cleared
            // so the editor starts blank.
            if (RadText.Html.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "<font size=2 face=arial><br><br></font>") { RadText.Html = ""; }

            // The plain copy is the HTML converted to text with leading whitespace trimmed; a
            // non-empty copy is then led by three line breaks, giving typing room above a
            // signature or quote. For converted text "Bye" the box holds three CRLFs followed by
            // "Bye".
            this.PlainTextBox1.Text = ("\r\n" + HtmlConverter.HtmlToPlainText(RadText.Html)).TrimStart(new char[0]);

            if (this.PlainTextBox1.Text.Length > 0)
            {
                this.PlainTextBox1.Text = "\r\n\r\n\r\n" + this.PlainTextBox1.Text;
            }
        }

        /// <summary>
        /// Checks if we need to load a draft message
        /// </summary>
        public void LoadDraftIfRequested()
        {
            // Runs only when isdraft is present and not "false" and a messageid is given. It
            // refills every field from the stored draft in the current user's mailbox, restoring
            // BCC from the custom header SaveDraft writes; attachments are copied out to fresh
            // temp files and replace the list box contents, and Page_Load then moves them into the
            // session.
            string draft = Request.QueryString["isdraft"];
            if (draft == null || draft == "" || draft == "false")
            {
                return;
            }

            string uid = Request.QueryString["messageid"];
            if (uid == null || uid == "" || uid == "")
            {
                return;
            }

            string folder = Request.QueryString["folder"];

            if (String.IsNullOrEmpty(folder))
            {
                folder = "";
            }

            // Both editors are filled; only the visible one, as chosen by SetupComposeArea, is
            // later read.
            MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, folder, uint.Parse(uid));
            this.txtTo.Text = msg.to;
            this.txtCC.Text = msg.cc;
            this.txtBCC.Text = GetBccInHeader(msg);
            this.txtSubject.Text = msg.subject;
            this.RadText.Html = msg.GetHTML(Encoder.GetEncoder(this.UserSettings.textEncoding).BodyName);

            bool plainText = false;
            PlainTextBox1.Text = msg.GetPlainText(out plainText, Encoder.GetEncoder(this.UserSettings.textEncoding).BodyName);

            // Attachment names key the dictionary, so when two parts share a file name only the
            // later one is kept.
            int attachmentCount = 0;
            Dictionary<string, TempFileInfo> attachmentNames = new Dictionary<string, TempFileInfo>();
            this.CheckForAtts(msg.mainPart, attachmentNames, ref attachmentCount, msg, folder);
            Attachments.Clear();

            //Now go through the list and add pertinent attachment information to this list box
            ListItem temp;
            foreach (string fileName in attachmentNames.Keys)
            {
                temp = new ListItem(fileName, attachmentNames[fileName].ToString());

                Attachments.Add(temp);
            }
        }

        /// <summary>
        /// Finds the first occurrence of the BCC header name anywhere in the header text, ignoring
        /// case, and returns the trimmed value up to the end of that line; splitting only on the
        /// first colon keeps colons inside the value. Without such a header it returns an empty
        /// string.
        /// </summary>
        public string GetBccInHeader(MessageData message)
        {
            int i = message.header.ToLowerInvariant().IndexOf("x-smartermail-bcc:");
            if (i != -1)
            {
                string s = message.header.Substring(i);
                s = s.Split(new char[] { '\n' })[0].Trim();
                string[] b = s.Split(new char[] { ':' }, 2);
                if (b.Length == 2)
                {
                    return b[1].Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Describes one attachment copied to a temp file and round-trips through a list item
        /// value; ToString and Parse must keep the same field order.
        /// </summary>
        private class TempFileInfo
        {
            public long Size;
            public string TempFileName;
            public string ActualFileName;
            public string ContentID = string.Empty;
            public string link = string.Empty;

            public override string ToString()
            {
                // Fields are joined with '|' after each literal pipe in a text field is swapped
                // for the @@PIPE92347@@ token, then the whole string is Base64-encoded. A file
                // named "a|b" is stored with the token and restored to "a|b" by Parse.
                return CommonTextConverter.base64Encode(
                    TempFileName.Replace("|", "@@PIPE92347@@") + "|" +
                    ActualFileName.Replace("|", "@@PIPE92347@@") + "|" +
                    Size.ToString() + "|" +
                    ContentID.Replace("|", "@@PIPE92347@@") + "|" +
                    link.Replace("|", "@@PIPE92347@@"));
            }

            public void Parse(string val)
            {
                // Parse needs at least three fields; content id and link are optional so values
                // carrying only path, name and size still parse, and an unparsable size becomes 0.
                string[] bits = CommonTextConverter.base64Decode(val).Split(new char[] { '|' });
                TempFileName = bits[0].Replace("@@PIPE92347@@", "|");
                ActualFileName = bits[1].Replace("@@PIPE92347@@", "|");
                long.TryParse(bits[2], out Size);

                if (bits.Length > 3)
                {
                    ContentID = bits[3].Replace("@@PIPE92347@@", "|");
                }

                if (bits.Length > 4)
                {
                    link = bits[4].Replace("@@PIPE92347@@", "|");
                }
            }
        }

        /// <summary>
        /// Recursive method to handle checking for parts and attachments to a message
        /// </summary>
        /// <param name="part">The part to checked for attachments</param>
        /// <param name="lst">The List to add attachment information to</param>
        /// <param name="attachmentCount">The number of attachments thus far</param>
        /// <param name="msg">The message being loaded</param>
        private void CheckForAtts(MessagePartData part, Dictionary<string, TempFileInfo> lst, ref int attachmentCount, MessageData msg, string currentFolder)
        {
            // Walks the MIME tree depth-first and treats only leaf parts as candidates; container
            // parts are never copied themselves.
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData part2 in part.MessageParts)
                {
                    this.CheckForAtts(part2, lst, ref attachmentCount, msg, currentFolder);
                }
            }
            else
            {
                // Both attachment and inline leaves are copied, so inline images of a draft come
                // back as attachments. attachmentCount counts every such leaf, named or not, so an
                // unnamed leaf that is the third one found is named with 3 in the localized
                // pattern.
                if (part.disposition.ToLowerInvariant().StartsWith("attachment") || (part.disposition.ToLowerInvariant().StartsWith("inline")))
                {
                    attachmentCount++;
                    string fileName = part.fileName;

                    if (fileName.Trim().Length == 0)
                    {
                        fileName = string.Format(PageString("UnnamedAttachment"), attachmentCount);
                    }

                    // A message/rfc822 part always gets ".eml" appended, even when the name
                    // already ends with it.
                    if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822")
                    {
                        //The file name may have a .eml extension, but what if it doesn't
                        fileName = fileName + ".eml";
                    }

                    TempFileInfo fileInfo = new TempFileInfo();
                    try
                    {
                        fileInfo.TempFileName = Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
                        // Path.GetFileName drops any directory part of the header-supplied name
                        // before it becomes the display name and dictionary key.
                        fileInfo.ActualFileName = Path.GetFileName(fileName);

                        // The part is fetched again by part id from the current user's mailbox to
                        // get its bytes, written to a new Guid-named temp file, and its size read
                        // back from disk.
                        MessagePartData part2 = RemoteWrapper.GetMessagePart(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentFolder, msg.uid, part.partID);
                        byte[] msgPart = part2.GetBytes();
                        FileStream tempRealFile = new FileStream(fileInfo.TempFileName, FileMode.Create);
                        tempRealFile.Write(msgPart, 0, msgPart.Length);
                        tempRealFile.Close();
                        FileInfo realFileInfo = new FileInfo(fileInfo.TempFileName);
                        fileInfo.Size = realFileInfo.Length;

                        // Empty files are not listed, though the zero-byte temp file stays on
                        // disk.
                        if (realFileInfo.Length > 0)
                        {
                            lst[fileInfo.ActualFileName] = fileInfo;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed part is logged, shows the loading error and has its temp file
                        // deleted where possible, then the walk continues with the next part;
                        // errors from that delete are ignored.
                        Utility.LogError(ex, "Failed Attachment");
                        this.ResultFailure = PageString("ErrorLoadingAttachment");
                        if (fileInfo.TempFileName.Length > 0)
                        {
                            try
                            {
                                System.IO.File.Delete(fileInfo.TempFileName);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hidden list box's items; each value is a serialized TempFileInfo and each text the
        /// display file name.
        /// </summary>
        protected ListItemCollection Attachments
        {
            get
            {
                return this.lstRealAttachments.Items;
            }
        }

        /// <summary>
        /// Normalizes both paths and requires the file to sit under the processing directory plus a
        /// trailing separator, compared without case. With base C:\mail\proc the prefix is
        /// C:\mail\proc\, so C:\mail\proc\x.tmp passes while C:\mail\proc2\x.tmp and null or empty
        /// names fail; an empty base stands for the current directory.
        /// </summary>
        private static bool IsInProcessingPath(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return false;
            }
            string basePath = SmarterMailPaths.MailProcessingPath;
            string baseDir = Path.GetFullPath(String.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fileName).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes one fetched part to a new Guid-named temp file and lists it with its display
        /// name, content id and viewer link. If the write throws, the finally block closes and
        /// deletes the partial file and the exception propagates, so no list item is added; Size is
        /// set only on success.
        /// </summary>
        private void AttachFile(MessagePartData part, string friendlyFileName, string contentID, string link)
        {
            TempFileInfo fileInfo = new TempFileInfo();
            fileInfo.link = link;
            fileInfo.TempFileName = System.IO.Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            fileInfo.ContentID = contentID;
            fileInfo.ActualFileName = friendlyFileName;

            byte[] data = part.GetBytes();

            FileStream tempRealFile = null;
            bool fileCreated = false;

            try
            {
                // FileShare.ReadWrite lets other handles open the file for reading or writing
                // while it is being written.
                tempRealFile = new FileStream(fileInfo.TempFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                tempRealFile.Write(data, 0, data.Length);
                fileCreated = true;
            }
            finally
            {
                if (tempRealFile != null)
                {
                    tempRealFile.Close();
                }

                if (!fileCreated)
                {
                    //Premature close of file indicates an error, go ahead and clean it up
                    try
                    {
                        System.IO.File.Delete(fileInfo.TempFileName);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    fileInfo.Size = data.Length;
                }
            }

            Attachments.Add(new ListItem(fileInfo.ActualFileName, fileInfo.ToString()));
        }

        /// <summary>
        /// Gets the uploaded attachments for the message and adds them to the list
        /// </summary>
        /// <param name="msg">the message that has been loaded</param>
        private void LoadAttachments(MessageData msg)
        {
            LoadAttachments(msg.mainPart, msg.uid, 0);
        }

        /// <summary>
        /// Copies every part marked attachment (inline parts are skipped) from the resource owner's
        /// mailbox into temp files and recurses into multipart children. The depth guard stops at
        /// 5: the top call is depth 0, so the main part and four nested multipart levels beneath it
        /// are scanned, and anything deeper is ignored.
        /// </summary>
        private void LoadAttachments(MessagePartData messagePart, uint uid, int depth)
        {
            if (depth >= 5)
            {
                return;
            }

            string currentFolder = Request.QueryString["folder"];

            // unnamedPartCount is per call and counts every attachment at this level, so numbering
            // of unnamed files restarts inside each nested multipart.
            int unnamedPartCount = 0;

            MessagePartData part2;
            string actualFileName;

            string contentId;
            string bodyLink;
            foreach (MessagePartData part in messagePart.MessageParts)
            {
                if (part.disposition.ToLowerInvariant().StartsWith("attachment"))
                {
                    unnamedPartCount++;
                    part2 = RemoteWrapper.GetMessagePart(Global.CurrentUser, QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, currentFolder, uid, part.partID);
                    // The file name header may be encoded; it is decoded before serving as the
                    // display name and in the link.
                    actualFileName = EvbeDex.Common.Text.Encoder.DecodeHeaderString(part.fileName);
                    if (actualFileName.Trim().Length == 0)
                    {
                        actualFileName = string.Format(PageString("UnnamedAttachment"), unnamedPartCount);
                    }

                    contentId = EvbeDex.Common.Text.Encoder.DecodeHeaderString(part.contentId);
                    // The folder and file name are URL-encoded into the link; uid and part id are
                    // inserted as numbers and text.
                    bodyLink = String.Format(attString, HttpUtility.UrlEncode(currentFolder), uid, part.partID, HttpUtility.UrlEncode(actualFileName), actualFileName, QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, QualeLio.HelperClasses.Sharing.WebHelper.Current.IsSharedResource);
                    
                    AttachFile(part2, actualFileName, contentId, bodyLink);
                }

                if (part.type.ToLowerInvariant() == "multipart")
                {
                    LoadAttachments(part, uid, depth + 1);
                }
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Attempts to get the original message, if not able, gets the message from the session variable
        /// </summary>
        /// <returns>The MessageData object representing the original message</returns>
        private MessageData GetMessage()
        {
            MessageData msg;

            try
            {
                msg =
                    RemoteWrapper.GetMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, Request.QueryString["folder"], Convert.ToUInt32(Request.QueryString["uid"]));
            }
            catch
            {
                msg = (MessageData)Session["CurrentMessage"];
            }

            return msg;
        }

        /// <summary>
        /// Gets the From Address 
        /// </summary>
        /// <param name="encoding">The encoding to use based on user choice for formatting encodings</param>
        /// <returns>The From addressed formatted for the From header</returns>
        private string GetFromAddress(int encoding)
        {
            // The display name from the user's contact info is header-encoded in the given charset
            // and quoted before the chosen send address in angle brackets; a blank name yields the
            // bare address. Because SendFromAddress is used, an alias picked in the From list also
            // appears here.
            string friendlyName = this.UserSettings.UserContactInfo.DisplayAs.Trim();

            if (friendlyName.Length > 0)
            {
                EncodedResult fnam = Encoder.EncodeHeaderString(friendlyName, encoding, "");
                return String.Format("\"{0}\" <{1}>", fnam.text, SendFromAddress);
            }
            else
            {
                return SendFromAddress;
            }
        }

        #endregion

        #region Button Handling

        /// <summary>
        /// Picks where the window goes after send or cancel: back to the read view when opened from
        /// it with a uid, to the message list for drafts and by default, or to the contact or
        /// global address list pages when opened with toguid. rowNumber defaults to "0", and folder
        /// and owner come from the session's last message list, defaulting to Inbox and the current
        /// user.
        /// </summary>
        private string GetRedirectUrl()
        {
            string rowNumber = Request.QueryString["rowNumber"] ?? "0";

            string folder = HttpUtility.UrlEncode((string)Session["MessageListFolder"] ?? "Inbox");
            string user = HttpUtility.UrlEncode((string)Session["MessagesListOwnerName"] ?? Global.CurrentUser.userName);

            // mapped is true when the list owner differs from the current user, ignoring case; the
            // comparison uses the URL-encoded owner, so a name that changes under encoding also
            // counts as different.
            bool mapped = string.Compare(user, Global.CurrentUser.userName, true, CultureInfo.InvariantCulture) != 0;

            string messageID = Request.QueryString["uid"];
            string draftMessageID = Request.QueryString["messageid"];

            string popup = "";

            // The popup flag is carried back only when messages open in their own window and this
            // page came from the read view.
            if (this.UserSettings.openMessageInWindow && Request.QueryString["fromReadMessage"] != null && Request.QueryString["popup"] != null)
            {
                popup = "&popup=" + Request.QueryString["popup"];
            }

            string url;
            if (Request.QueryString["fromReadMessage"] != null && messageID != null)
            {
                url = string.Format(
                    "frmReadMessage.aspx?folder={1}&messageid={4}&mapped={2}&user={0}&rowNumber={3}{5}", user, folder, mapped,
                    rowNumber, messageID, popup);
            }
            else if (Request.QueryString["isdraft"] != null && draftMessageID != null)
            {
                url = string.Format("frmMessages.aspx?user={0}&folder={1}&mapped={2}&rowNumber={3}", user, folder,
                    mapped, rowNumber);
            }
            else if (Request.QueryString["toguid"] != null)
            {
                // it's time for contacts!
                if (Request.QueryString["GAL"] != null)
                {
                    // redirect back to GAL
                    url = "frmGAL.aspx";
                }
                else
                {
                    // redirect back to A-Book
                    url = "frmContacts.aspx";
                    // bool.Parse throws unless mapped is "true" or "false" in any case; the value
                    // is written back as True or False.
                    if (Request.QueryString["mapped"] != null)
                    {
                        url += "?mapped=" + bool.Parse(Request.QueryString["mapped"]);
                    }

                    if (Request.QueryString["friendlyName"] != null)
                    {
                        // Each later parameter is joined with ? or & depending on whether the URL
                        // already has a query.
                        if (!url.Contains("?"))
                        {
                            url += "?friendlyName=" + Request.QueryString["friendlyName"];
                        }
                        else
                        {
                            url += "&friendlyName=" + Request.QueryString["friendlyName"];
                        }
                    }

                    if (Request.QueryString["category"] != null)
                    {
                        if (!url.Contains("?"))
                        {
                            url += "?category=" + Request.QueryString["category"];
                        }
                        else
                        {
                            url += "&category=" + Request.QueryString["category"];
                        }
                    }
                }
            }
            else
            {
                url = string.Format("frmMessages.aspx?user={0}&folder={1}&mapped={2}&rowNumber={3}", user, folder,
                    mapped, rowNumber);
            }

            return url;
        }

        /// <summary>
        /// Leaves the compose page after send, save or cancel. From the message list it redirects
        /// straight there, re-encoding the user, folder, mapped and leftnav values it received;
        /// otherwise it computes the return URL, hides the tabs and sets WindowClosing for
        /// OnPreRender.
        /// </summary>
        private void CloseWindow(bool fromSave)
        {
            //Compose from messages list - redirect to messages list instead.
            if (Request.QueryString["fromMessages"] != null)
            {
                string user = (Request.QueryString["user"] != null ? "&user=" + HttpUtility.UrlEncode(Request.QueryString["user"]) : "");
                string folder = (Request.QueryString["folder"] != null ? "&folder=" + HttpUtility.UrlEncode(Request.QueryString["folder"]) : "");
                string mapped = (Request.QueryString["mapped"] != null ? "&mapped=" + HttpUtility.UrlEncode(Request.QueryString["mapped"]) : "");
                string leftnav = (Request.QueryString["leftnav"] != null ? "&leftnav=" + HttpUtility.UrlEncode(Request.QueryString["leftnav"]) : "");
                Response.Redirect(WebPath.VirtualAppPath + "Main/frmMessages.aspx?fromCompose=true" + user + folder + mapped + leftnav);
            }
            else
            {
                string url = GetRedirectUrl();

                MP1.Visible = false;

                WindowClosing = true;

                string fromReadMessage = Request.QueryString["fromReadMessage"];

                // && binds tighter than ||, so the script path runs whenever new messages open in
                // popups, or when the page was not opened from the read view and popup=true was
                // passed; every other case redirects on the server.
                if (fromReadMessage == null && (Request.QueryString["popup"] != null && Request.QueryString["popup"].ToLowerInvariant() == "true") || this.UserSettings.popupNewMessage)
                {
                    // In a window whose name starts with popupCompose, the script asks the opener,
                    // its opener and the opener's parent to refresh where they define Invalidate,
                    // ignores script errors, and closes itself; any other window navigates to the
                    // escaped return URL.
                    string script =
                        "\r\n                    if (window.name.indexOf('popupCompose')==0) \r\n" +
                        "                    { \r\n" +
                        "\t                    try \r\n" +
                        "\t                    { \r\n" +
                        "\t\t                    if (window.opener)\r\n" +
                        "\t\t                    {\r\n" +
                        "\t\t\t                    if (window.opener.Invalidate) window.opener.Invalidate();\r\n" +
                        "\t\t\t                    if (window.opener.opener && window.opener.opener.Invalidate) window.opener.opener.Invalidate();\r\n" +
                        "\t\t\t                    if (window.opener.parent.Invalidate) window.opener.parent.Invalidate(); \r\n" + 
                        "\t\t                    }\r\n" +
                        "\t\t\t\t\t\t\t//location.href = \"javascript:'';\";\r\n" + 
                        "\t                    } catch (err) { }; \r\n" + 
                        "\t\t\t\r\n" + 
                        "\t                    window.close(); \r\n" +
                        "                    } \r\n" +
                        "                    else \r\n" +
                        "                    { \r\n" +
                        "\t                    location.href = '" + TextHelper.EscapeString(url) + "'; }";
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "closeWindow", script, true);
                }
                else
                {
                    Response.Redirect(url);
                }
            }
        }

        private string GetEmails(string toText)
        {
            return GetEmails(toText, string.Empty);
        }

        /// <summary>
        /// Turns angle brackets, commas, semicolons and quotes into spaces, splits on single spaces
        /// and keeps tokens containing '@' that pass address verification; empty tokens from
        /// repeated spaces fail the '@' test. A display-name style address therefore yields just
        /// its bare address, and two addresses yield two entries.
        /// </summary>
        private string[] GetEmailArray(string toText)
        {
            toText = toText.Replace('<', ' ').Replace('>', ' ').Replace(',', ' ').Replace(';', ' ').Replace('"', ' ');
            string[] el = toText.Split(' ');
            ArrayList al = new ArrayList();
            foreach (string em in el)
            {
                if ((em.IndexOf('@') > -1) && Parser.VerifyEmail(em))
                {
                    al.Add(em);
                }
            }
            return (string[])al.ToArray(typeof(string));
        }

        /// <summary>
        /// Parses the text after trimming outer spaces and semicolons, keeps addresses that contain
        /// '@', verify and differ from excludeAddress ignoring case, and joins their bracketed form
        /// with ", ". An address that throws while being read is skipped; an empty input gives an
        /// empty string.
        /// </summary>
        private string GetEmails(string toText, string excludeAddress)
        {
            excludeAddress = excludeAddress.ToLowerInvariant().ToLowerInvariant();
            EmailAddress[] rcptList = EmailParser.GetEmailAddressesFromString(toText.Trim(new char[] { ' ', ';' }));

            StringBuilder toBuilder = new StringBuilder();
            foreach (EmailAddress email in rcptList)
            {
                try
                {
                    string e = email.Address.Trim();
                    if (e.IndexOf('@') > -1 && Parser.VerifyEmail(e) && string.Compare(e, excludeAddress, true, CultureInfo.InvariantCulture) != 0)
                    {
                        toBuilder.Append(email.FormatWithBrackets.Trim() + ", ");
                    }
                }
                catch
                {
                }
            }

            return toBuilder.ToString().Trim(new char[] { ',', ' ' });
        }

        /// <summary>
        /// Breaks the lines of text that do not fit within the length specified by linelenmax.
        /// Attempts to break on characters specified by the breakafterchars array.  If no specified
        /// characters can be found within the maximum length, breaks at the maximum length.
        /// </summary>
        /// <param name="text">The text to break.</param>
        /// <param name="linelenmax">The maximum length the line can be.</param>
        /// <param name="breakafterchars">An array of characters by which to break.</param>
        /// <returns></returns>
        private string BreakLine(string text, int linelenmax, char[] breakafterchars)
        {
            StringBuilder result = new StringBuilder();
            int pos = 0;

            while (pos < text.Length)
            {
                int curlen = text.Length - pos;

                if (curlen > linelenmax)
                {
                    curlen = linelenmax;
                    string currline = text.Substring(pos, curlen);
                    int breaklen = currline.LastIndexOfAny(breakafterchars, curlen - 1, curlen);

                    if (breaklen == -1)
                    {
                        breaklen = curlen - 1;
                    }

                    result.Append(currline.Substring(0, breaklen + 1));
                    result.Append("\r\n");
                    pos = pos + breaklen + 1;
                }
                else
                {
                    result.Append(text.Substring(pos, curlen));
                    result.Append("\r\n");
                    pos = text.Length;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Breaks the line of text (parameter "text") into lines shorter than the length specified by parameter "linelenmax".  It will pay attempt to 
        /// wrap line after characters specified in the array parameter "breakafterchars," but if the char widths exceed the max line width "linelenmax" it will
        /// wrap regardless.  
        /// </summary>
        /// <param name="text">
        /// String to line-break.
        /// </param>
        /// <param name="linelenmax">
        /// Maximum width of the line to break.
        /// </param>
        /// <param name="breakafterchars">
        /// Array of characters to break lines on.
        /// </param>
        /// <returns>
        /// A string with no line width greater than linelenmax and with line breaks inserted after the appropriate characters.
        /// </returns>
        private string BreakString(string text, int linelenmax, char[] breakafterchars)
        {
            StringBuilder result = new StringBuilder(text.Length + 2048);
            StringReader reader = new StringReader(text);
            string line = "";

            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length < linelenmax)
                {
                    result.Append(line);
                    result.Append("\r\n");
                }
                else
                {
                    result.Append(BreakLine(line, linelenmax, breakafterchars));
                }
            }

            reader.Close();

            return result.ToString();
        }

        #endregion

        /// <summary>
        /// Gets the individual email addresses without the plain text name, HTML, double quotes, or angular brackets
        /// </summary>
        /// <param name="emails">The address string containing email addresses</param>
        /// <returns>An array of stripped email addresses</returns>
        private string[] ParseAddresses(string emails)
        {
            // Unlike GetEmails, entries here are not checked with Parser.VerifyEmail, so the
            // recipient count used for the limit includes every address the parser returns.
            EmailAddress[] rcptList = EmailParser.GetEmailAddressesFromString(emails.Trim(new char[] { ' ', ';' }));

            List<string> addressList = new List<string>();
            foreach (EmailAddress email in rcptList)
            {
                addressList.Add(email.Address);
            }
            return addressList.ToArray();
        }

        /// <summary>
        /// Static, so it serializes the check-and-set of the send flag across every request in the
        /// application, keeping two near-simultaneous posts of the same window from both passing
        /// the check.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Sends the composed message. Order matters: the send flag is claimed, the original is
        /// flagged replied or forwarded, input is verified, recipients are collected and limited,
        /// the MIME message is built from the visible editor and both attachment sources, and it
        /// goes to the mail service before old drafts are deleted and the window closes. Every
        /// failure path clears the send flag so the user can try again.
        /// </summary>
        private void SendImagebutton_Click(object sender, EventArgs e)
        {
            List<AttachmentItem> listNewAttachments = null;
            string listOldAttachments;
            // Session attachments stored by SessionizeAttachments under this window's Guid are
            // decoded before the flag check.
            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                listOldAttachments = (string)Session["Attachment" + HiddenGuid.Value];
                listNewAttachments = QualeLio.UserControls.PanelBarTemplates.Attachments.DecodeAttachmentString(listOldAttachments, false);
            }

            lock (lockObj)
            {
                // A second click while a send from this window is running or done finds the flag
                // and just closes the window, so the message is not sent twice.
                if (Session["sendmail" + HiddenGuid.Value] != null)
                {
                    this.CloseWindow(true);
                    return;
                }

                Session["sendmail" + HiddenGuid.Value] = true;
            }

            string action = Request.QueryString["action"];
            // Flag updates apply to the original in the resource owner's mailbox; any error,
            // including a missing uid, is ignored so it never blocks sending.
            if (action != null)
            {
                try
                {
                    string folder = Request.QueryString["folder"];
                    string uid = Request.QueryString["uid"];
                    MessageFlagsUpdateData data = new MessageFlagsUpdateData();
                    if (action == "forward")
                    {
                        data.IsForwarded = MessageFlagUpdateType.True;
                    }
                    else if ((action == "reply") || (action == "replytoall"))
                    {
                        data.IsReplied = MessageFlagUpdateType.True;
                    }
                    RemoteWrapper.StoreMessageFlags(Global.CurrentUser, QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, folder, uint.Parse(uid), data);
                }
                catch
                {
                    // ignored
                }
            }

            // A rejected form clears the send flag so a corrected form can be sent.
            if (!this.VerifyInput())
            {
                Session["sendmail" + HiddenGuid.Value] = null;
                return;
            }

            // Reply-To is the user's configured address or the send address, and it must parse to
            // exactly one address; zero or several fall back to the send address.
            string replyTo = UserSettings.replyToAddress.Trim();
            if (replyTo.Length == 0)
            {
                replyTo = SendFromAddress;
            }
            string[] replyTos = GetEmailArray(replyTo);
            if (replyTos.Length != 1)
            {
                replyTos = new string[] { SendFromAddress };
            }

            // Envelope recipients include BCC; only To and CC become headers.
            string[] recipients = ParseAddresses(txtTo.Text + "; " + txtCC.Text + "; " + txtBCC.Text);

            int maxRcpts = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).maxRecipients;
            // A domain limit of 0 or less means unlimited; with a limit of 50, 51 recipients stop
            // the send with the too-many message.
            if (recipients.Length > maxRcpts && maxRcpts > 0)
            {
                Session["sendmail" + HiddenGuid.Value] = null;
                this.ResultFailure = this.PageString("TooManyRcpts");
                return;
            }

            // An empty recipient list also stops the send and clears the flag.
            if (recipients.Length == 0)
            {
                Session["sendmail" + HiddenGuid.Value] = null;
                this.ResultFailure = this.PageString("ErrorNoRecipients");
                return;
            }

            try
            {
                string bodyText = "";
                string plainText = "";

                bool isHTML;

                if (PlainTextBox1.Visible)
                {
                    // Line breaks are normalized in two steps, CRLF to LF and then every LF to
                    // CRLF, so "a\nb\r\nc" becomes "a\r\nb\r\nc" without doubling existing pairs.
                    bodyText = PlainTextBox1.Text.Replace("\r\n", "\n").Replace("\n", "\r\n"); //Normalize line breaks
                    plainText = PlainTextBox1.Text.Replace("\r\n", "\n").Replace("\n", "\r\n"); //Normalize line breaks
                    isHTML = false;
                }
                else
                {
                    bodyText = RadText.Html.Trim();

                    // The marker is the same Tahoma rule markup GetEmbeddedMessageContent emits,
                    // but with quoted and reordered attributes. When found, a closing font tag is
                    // inserted just before it so the tag comes ahead of the quoted original;
                    // otherwise it is appended at the end.
                    int embedIndex = bodyText.IndexOf("<font face=\"Tahoma, Arial, Sans-Serif\" size=\"2\"><hr align=\"center\" size=\"2\" width=\"100%\">");
                    if (embedIndex != -1)
                    {
                        bodyText = EditorStyleSheetHandler.GetDivBlock() + bodyText.Insert(embedIndex, "</font>");
                    }
                    else
                    {
                        bodyText = EditorStyleSheetHandler.GetDivBlock() + RadText.Html.Trim() + "</font>";
                    }
                    // The plain-text alternative is derived from the final HTML, div block
                    // included.
                    plainText = HtmlConverter.HtmlToPlainText(bodyText);
                    isHTML = true;
                }

                // Reverses PrefillItems: every attachment link in the body, raw or with & written
                // as &amp;, becomes its cid reference so receivers resolve images to the attached
                // parts.
                foreach (ListItem item in Attachments)
                {
                    TempFileInfo temp = new TempFileInfo();
                    temp.Parse(item.Value);
                    string contentID = "cid:" + temp.ContentID.Trim(new char[] { '<', '>' });

                    if (!String.IsNullOrEmpty(temp.link) && !String.IsNullOrEmpty(contentID))
                    {
                        bodyText = bodyText.Replace(temp.link, contentID);

                        //Some browsers encode the & in the links encode the url and replace &amp; with & before sending it over the wire
                        bodyText = bodyText.Replace(temp.link.Replace("&", "&amp;"), contentID);
                    }
                }

                if (listNewAttachments != null)
                {
                    foreach (AttachmentItem ai in listNewAttachments)
                    {
                        string contentID = "cid:" + ai.contentID.Trim(new char[] { '<', '>' });

                        if (!String.IsNullOrEmpty(ai.link) && !String.IsNullOrEmpty(contentID))
                        {
                            bodyText = bodyText.Replace(ai.link, contentID);

                            //Some browsers encode the & in the links encode the url and replace &amp; with & before sending it over the wire
                            bodyText = bodyText.Replace(ai.link.Replace("&", "&amp;"), contentID);
                        }
                    }
                }

                string tdate = Utility.GetRFC822Date();
                GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                SpamSettingsData spamSettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

                // The Received line names the host; only when the spam setting is enabled does it
                // also carry the browser's address in brackets.
                string tHeader = String.Format("Received: by {1} via HTTP;\r\n\t{2}",
                    Request.UserHostAddress,
                    gms.hostName,
                    tdate);

                if (spamSettings.spamCheckDecludeEnabled)
                {
                    tHeader = String.Format("Received: from [{0}] by {1} via HTTP;\r\n\t{2}",
                        Request.UserHostAddress,
                        gms.hostName,
                        tdate);
                }

                // The plain part picks its transfer encoding from the text itself and is reused
                // inside the alternative structure when HTML is sent.
                MimePart plainTextPart = new MimePart("text", "plain", UserSettings.textEncoding, MimeEncoder.GetBestEncoding(plainText));
                plainTextPart.Data = plainText;

                MimeMessageCreator msg;
                // Structure: HTML with attachments is multipart/mixed holding a nested part with
                // the plain and HTML versions; HTML alone is multipart/alternative; plain with
                // attachments is multipart/mixed with the text part; plain alone is a single
                // text/plain body. Attachments are counted from both the list box and the session
                // list.
                if (isHTML)
                {
                    MimePart htmlVersion = new MimePart("text", "html", UserSettings.textEncoding, MIMETransferEncoding.None);
                    htmlVersion.Data = bodyText;

                    if (Attachments.Count > 0 || (listNewAttachments != null && listNewAttachments.Count > 0))
                    {
                        msg = new MimeMessageCreator("multipart", "mixed");

                        MimePart altPart = new MimePart();
                        altPart.Parts.Add(plainTextPart);
                        altPart.Parts.Add(htmlVersion);

                        msg.Parts.Add(altPart);
                    }
                    else
                    {
                        msg = new MimeMessageCreator("multipart", "alternative");
                        msg.Parts.Add(plainTextPart);
                        msg.Parts.Add(htmlVersion);
                    }
                }
                else if (Attachments.Count > 0 || (listNewAttachments != null && listNewAttachments.Count > 0))
                {
                    msg = new MimeMessageCreator("multipart", "mixed");
                    msg.Parts.Add(plainTextPart);
                }
                else
                {
                    msg = new MimeMessageCreator("text", "plain", UserSettings.textEncoding, MimeEncoder.GetBestEncoding(plainText));
                    msg.Data = plainText;
                }

                // Subject, To and CC are header-encoded in the user's charset; an empty To or CC
                // list leaves that header unset.
                msg.Subject = Encoder.EncodeHeaderString(txtSubject.Text, UserSettings.textEncoding, "Subject: ").text;
                msg.From = GetFromAddress(UserSettings.textEncoding);

                if (replyTos.Length == 1)
                {
                    msg.SetHeader("Reply-To", replyTos[0]);
                }

                string toString = GetEmails(txtTo.Text);
                if (!String.IsNullOrEmpty(toString))
                {
                    msg.To = Encoder.EncodeHeaderString(toString, UserSettings.textEncoding, "To: ").text;
                }

                toString = GetEmails(txtCC.Text);
                if (!String.IsNullOrEmpty(toString))
                {
                    msg.CC = Encoder.EncodeHeaderString(toString, UserSettings.textEncoding, "Cc: ").text;
                }

                toString = GetEmails(txtBCC.Text);
                //don't put BCC line in the envelope, it breaks some readers.

                msg.Date = Abderaware.Net.Mime.Rfc822DateTime.ToString(System.DateTime.Now);

                // X-Originating-IP is added unless the global setting disables it.
                if (!gms.disableOriginatingIP)
                {
                    msg.SetHeader("X-Originating-IP", "[" + Request.UserHostAddress + "]");
                }

                // Normal priority ("") adds no headers; low or high puts the numeric weight, such
                // as "5 (Lowest)", in all three priority headers.
                if (drpMessagePriority.SelectedValue != "")
                {
                    msg.SetHeader("X-Priority", DeterminePriorityWeight());
                    msg.SetHeader("X-MSMail-Priority", DeterminePriorityWeight());
                    msg.SetHeader("Importance", DeterminePriorityWeight());
                }
                if (chkReadReceipt.Checked)
                {
                    msg.SetHeader("Disposition-Notification-To", DetermineReceiptHeader());
                }

                // List-box files outside the processing path are skipped; file names are
                // header-encoded before becoming part names, and content ids let cid references in
                // the HTML point at these parts.
                foreach (ListItem item in Attachments)
                {
                    TempFileInfo fInfo = new TempFileInfo();
                    fInfo.Parse(item.Value);
                    if (!IsInProcessingPath(fInfo.TempFileName))
                    {
                        continue;
                    }
                    EncodedResult fileName = Encoder.EncodeHeaderString(Path.GetFileName(item.Text), UserSettings.textEncoding, "Attachment:");
                    MimePart attachment = new MimePart(fInfo.TempFileName, fileName.text, fInfo.ContentID);
                    msg.Parts.Add(attachment);
                }

                if (listNewAttachments != null)
                {
                    foreach (AttachmentItem ai in listNewAttachments)
                    {
                        EncodedResult fileName = Encoder.EncodeHeaderString(Path.GetFileName(ai.fileName), UserSettings.textEncoding, "Attachment:");
                        MimePart attachment = new MimePart(ai.filePath, fileName.text, ai.contentID);
                        msg.Parts.Add(attachment);
                    }
                }

                // The Received line is prepended to the generated MIME text to form the final
                // message.
                string message = tHeader + "\r\n" + msg.ToString();

                RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, recipients, message);

                // After a successful send, the draft saved by this window and any draft it was
                // opened from are removed, even when the user saved them with the Save button.
                DeleteOldDraft(false);

                CloseWindow(true);
            }
            catch (Exception ex)
            {
                // Clearing the flag lets the user press Send again after a failure.
                Session["sendmail" + HiddenGuid.Value] = null;

                Utility.LogError(ex, "Failed to send message");
                this.ResultFailure = this.PageString("ErrorSendingMessage");
            }
        }

        /// <summary>
        /// Receipts go to the same formatted From address, display name included.
        /// </summary>
        private string DetermineReceiptHeader()
        {
            if (chkReadReceipt.Checked)
            {
                return GetFromAddress(UserSettings.textEncoding);
            }

            return "";
        }

        private string DeterminePriorityWeight()
        {
            switch (drpMessagePriority.SelectedValue)
            {
                case "low":
                    return "5 (Lowest)";
                case "high":
                    return "1 (Highest)";
            }

            return "";
        }

        /// <summary>
        /// Word form used by SaveDraft for X-MSMail-Priority and Importance; SendImagebutton_Click
        /// puts the weight form in all three priority headers.
        /// </summary>
        private string DeterminePriorityText()
        {
            switch (drpMessagePriority.SelectedValue)
            {
                case "low":
                    return "Low";
                case "high":
                    return "High";
            }

            return "";
        }

        /// <summary>
        /// Manual save: on success, the DoNotDeleteDraft session flag for the new draft id keeps
        /// Cancel from removing it, while a later send or save still replaces it.
        /// </summary>
        private void SaveImagebutton_Click(object sender, EventArgs e)
        {
            this.SaveDraft();

            if (failedToSaveDraft)
            {
                this.ResultFailure = GlobalString("@FailedToSaveDraft");
                return;
            }

            Session["DoNotDeleteDraft" + this.CurrentMessageID] = true;

            this.ResultSuccess = PageString("DraftSaved");
        }

        /// <summary>
        /// Per-request flag set by SaveDraft on rejected input, a failure id from the service or
        /// any exception; the Save handler reads it, the auto-save tick does not.
        /// </summary>
        bool failedToSaveDraft;
        /// <summary>
        /// Builds a draft with the MIME library's Message type and stores it in the drafts folder,
        /// then deletes the draft this window saved before and records the new id. Unlike send,
        /// line breaks are kept as typed, the session's stylesheet definition is prefixed to HTML,
        /// and BCC is kept both as a field and in a custom header for LoadDraftIfRequested.
        /// </summary>
        private void SaveDraft()
        {
            if (!this.VerifyInput())
            {
                failedToSaveDraft = true;
                return;
            }

            List<AttachmentItem> listNewAttachments = null;
            string listOldAttachments;

            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                listOldAttachments = (string)Session["Attachment" + HiddenGuid.Value];
                listNewAttachments = QualeLio.UserControls.PanelBarTemplates.Attachments.DecodeAttachmentString(listOldAttachments, false);
            }

            string replyTo = this.UserSettings.replyToAddress.Trim();
            if (replyTo.Length == 0)
            {
                replyTo = SendFromAddress;
            }

            string[] replyTos = GetEmailArray(replyTo);
            if (replyTos.Length != 1)
            {
                replyTos = new string[] { SendFromAddress };
            }

            try
            {
                bool isHTML;
                string bodyText = "";
                string plainText = "";
                if (this.PlainTextBox1.Visible)
                {
                    bodyText = this.PlainTextBox1.Text;
                    plainText = this.PlainTextBox1.Text;
                    isHTML = false;
                }
                else
                {
                    bodyText = RadText.Html;
                    // Only a non-empty stylesheet definition in the session is prepended.
                    if ((Session["CurrentStyleSheetDef"] != null) && (Session["CurrentStyleSheetDef"].ToString() != ""))
                    {
                        bodyText = Session["CurrentStyleSheetDef"] + bodyText;
                    }
                    plainText = HtmlConverter.HtmlToPlainText(bodyText);
                    isHTML = true;
                }

                foreach (ListItem item in Attachments)
                {
                    TempFileInfo temp = new TempFileInfo();
                    temp.Parse(item.Value);
                    string contentId = "cid:" + temp.ContentID.Trim(new char[] { '<', '>' });
                    
                    if (!String.IsNullOrEmpty(temp.link) && !String.IsNullOrEmpty(contentId))
                    {
                        // Replace the original img src attribute with a CID (content ID) attribute referencing the new attachment for the outgoing message
                        bodyText = bodyText.Replace(temp.link, contentId);

                        //Some browsers encode the & in the links encode the url and replace &amp; with & before sending it over the wire
                        bodyText = bodyText.Replace(temp.link.Replace("&", "&amp;"), contentId);
                    }
                }
                
                if (listNewAttachments != null)
                {
                    foreach (AttachmentItem ai in listNewAttachments)
                    {
                        string contentId = "cid:" + ai.contentID.Trim(new char[] { '<', '>' });
                        if (!String.IsNullOrEmpty(ai.link) && !String.IsNullOrEmpty(contentId))
                        {
                            // Replace the original img src attribute with a CID (content ID) attribute referencing the new attachment for the outgoing message
                            bodyText = bodyText.Replace(ai.link, contentId);

                            //Some browsers encode the & in the links encode the url and replace &amp; with & before sending it over the wire
                            bodyText = bodyText.Replace(ai.link.Replace("&", "&amp;"), contentId);
                        }
                    }
                }

                // EncodeBodyString returns text, charset and transfer encoding; each part's
                // charset parameter is replaced with that charset and its transfer encoding set to
                // quoted-printable or 7bit to match.
                EncodedResult bodyResult = Encoder.EncodeBodyString(plainText, UserSettings.textEncoding);
                plainText = bodyResult.text;

                Abderaware.Net.Mime.Message message;
                if (isHTML)
                {
                    EncodedResult bodyHTMLResult = Encoder.EncodeBodyString(bodyText, UserSettings.textEncoding);
                    bodyText = bodyHTMLResult.text;

                    // An HTML draft is always multipart/alternative, even with attachments, which
                    // are added to it later by AttachFile.
                    message = new Abderaware.Net.Mime.Message("multipart", "alternative");

                    Abderaware.Net.Mime.Part plainTextPart = new Abderaware.Net.Mime.Part("text", "plain");
                    plainTextPart.Body = plainText;
                    plainTextPart.ContentSubtypeParameters.Remove("charset");
                    plainTextPart.ContentSubtypeParameters.Add("charset", bodyResult.encoding.HeaderName);
                    plainTextPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header(
                        "Content-Transfer-Encoding", bodyResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");

                    message.Parts.Add(plainTextPart);

                    Abderaware.Net.Mime.Part newPart = new Abderaware.Net.Mime.Part("text", "html");
                    newPart.Body = bodyText;
                    newPart.ContentSubtypeParameters.Remove("charset");
                    newPart.ContentSubtypeParameters.Add("charset", bodyHTMLResult.encoding.HeaderName);
                    newPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header(
                        "Content-Transfer-Encoding", bodyHTMLResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");

                    message.Parts.Add(newPart);
                }
                else if (Attachments.Count > 0 || (listNewAttachments != null && listNewAttachments.Count > 0))
                {
                    message = new Abderaware.Net.Mime.Message("multipart", "mixed");

                    Abderaware.Net.Mime.Part newPart = new Abderaware.Net.Mime.Part("text", "plain");
                    newPart.Body = plainText + "\r\n";
                    newPart.ContentSubtypeParameters.Remove("charset");
                    newPart.ContentSubtypeParameters.Add("charset", bodyResult.encoding.HeaderName);
                    newPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header(
                        "Content-Transfer-Encoding", bodyResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");

                    message.Parts.Add(newPart);
                }
                else
                {
                    message = new Abderaware.Net.Mime.Message("text", "plain");

                    message.Body = plainText;
                    message.ContentSubtypeParameters.Remove("charset");
                    message.ContentSubtypeParameters.Add("charset", bodyResult.encoding.HeaderName);
                    message.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header(
                        "Content-Transfer-Encoding", bodyResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
                }

                EncodedResult headerResult = Encoder.EncodeHeaderString(txtSubject.Text, UserSettings.textEncoding, "Subject: ");
                message.Subject = headerResult.text;

                message.From = GetFromAddress(UserSettings.textEncoding);

                if (replyTos.Length == 1)
                {
                    message.ReplyTo = replyTos[0];
                }

                // Addresses are re-read through GetEmails so the stored draft holds only verified,
                // bracketed addresses.
                message.To = GetEmails(txtTo.Text);
                message.CC = GetEmails(txtCC.Text);
                message.BCC = GetEmails(txtBCC.Text);

                message.Headers.Add(
                    new Abderaware.Net.Mime.Header
                    {
                        Name = "Message-ID",
                        Value = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Global.CurrentUser.domain)
                    });

                // BCC is copied into a custom header because LoadDraftIfRequested restores the BCC
                // box only from that header through GetBccInHeader.
                if (message.BCC.Length > 0)
                {
                    message.Headers.Add(
                        new Abderaware.Net.Mime.Header
                        {
                            Name = "X-SmarterMail-BCC",
                            Value = message.BCC
                        });
                }

                if (drpMessagePriority.SelectedValue != "")
                {
                    message.Headers.Add(
                        new Abderaware.Net.Mime.Header
                        {
                            Name = "X-Priority",
                            Value = DeterminePriorityWeight()
                        });
                    message.Headers.Add(
                        new Abderaware.Net.Mime.Header
                        {
                            Name = "X-MSMail-Priority",
                            Value = DeterminePriorityText()
                        });
                    message.Headers.Add(
                        new Abderaware.Net.Mime.Header
                        {
                            Name = "Importance",
                            Value = DeterminePriorityText()
                        });
                }

                if (chkReadReceipt.Checked)
                {
                    message.Headers.Add(
                        new Abderaware.Net.Mime.Header
                        {
                            Name = "Disposition-Notification-To",
                            Value = DetermineReceiptHeader()
                        });
                }

                foreach (ListItem item in Attachments)
                {
                    TempFileInfo fInfo = new TempFileInfo();
                    fInfo.Parse(item.Value);
                    if (!IsInProcessingPath(fInfo.TempFileName))
                    {
                        continue;
                    }
                    message.AttachFile(fInfo.TempFileName, item.Text, fInfo.ContentID);
                }

                if (listNewAttachments != null)
                {
                    foreach (AttachmentItem ai in listNewAttachments)
                    {
                        message.AttachFile(ai.filePath, ai.fileName, ai.contentID);
                    }
                }

                message.MessageID = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Global.SystemDnsName);

                string toReturn = message.GetMimeText();

                string[] recipients = ParseAddresses(txtTo.Text + ", " + txtCC.Text + ", " + txtBCC.Text);
                uint msgId = RemoteWrapper.SaveDraftMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, toReturn);
                // uint.MaxValue from the service means the draft was not stored; the old draft and
                // the recorded id are then left untouched.
                if (msgId == uint.MaxValue)
                {
                    failedToSaveDraft = true;
                }
                if (msgId != uint.MaxValue)
                {
                    // The previous saved copy is removed only after the new draft is stored, so
                    // each compose session keeps at most one saved draft.
                    this.DeleteOldDraft(false);
                    CurrentMessageID = msgId.ToString();
                }

                message.Dispose();
                message = null;
            }
            catch (Exception ex)
            {
                failedToSaveDraft = true;
                Utility.LogError(ex, "Failed to save message");
                this.ResultFailure = this.PageString("ErrorSavingMessage");
            }
        }

        /// <summary>
        /// With OnlyDeleteAutoSaved true (Cancel) it removes this window's saved draft unless the
        /// Save button marked it; with false (send or a new save) it removes that draft
        /// unconditionally and also the draft the window was opened from. Deletes target the drafts
        /// folder, and any failure, such as a bad id, is swallowed.
        /// </summary>
        private void DeleteOldDraft(bool OnlyDeleteAutoSaved)
        {
            string isDraft = Request.QueryString["isdraft"];
            string messageId = Request.QueryString["messageid"];

            try
            {
                // Saved drafts are deleted only when the session still
                // maps this compose Guid to the saved message id. When the session entry was never
                // set, the ToString call throws, and the catch below swallows it.
                if (this.CurrentMessageID != "" && Session["ComposeMessage" + HiddenGuid.Value].ToString() == this.CurrentMessageID)
                {
                    // The flag is stored as a boxed bool; a missing entry reads as false.
                    bool DoNotDelete = (bool?)Session["DoNotDeleteDraft" + this.CurrentMessageID] ?? false;
                    if (!OnlyDeleteAutoSaved || !DoNotDelete)
                    {
                        RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", uint.Parse(this.CurrentMessageID), true);
                    }
                }

                if (!OnlyDeleteAutoSaved && !String.IsNullOrEmpty(isDraft) && !String.IsNullOrEmpty(messageId))
                {
                    RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", uint.Parse(messageId), true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uid of the latest draft saved from this window, kept as text in the session under
        /// ComposeMessage plus the Guid; an empty string means none. Reading it stores an empty
        /// string when the entry is missing, so after any read the session entry holds a string.
        /// </summary>
        private string CurrentMessageID
        {
            get
            {
                if (Session["ComposeMessage" + HiddenGuid.Value] == null)
                {
                    Session["ComposeMessage" + HiddenGuid.Value] = "";
                }
                return Session["ComposeMessage" + HiddenGuid.Value].ToString();
            }
            set { Session["ComposeMessage" + HiddenGuid.Value] = value; }
        }

        /// <summary>
        /// Gathers the user's own contacts, the global address list (only with enterprise licensing
        /// and the domain setting, skipping users hidden from LDAP), and contacts of every address
        /// book shared with the user when shared contacts are enabled. The list mixes ContactData
        /// and GALUser objects, the two types txtTo_ItemsRequested expects.
        /// </summary>
        private void CacheContacts()
        {
            List<Object> sContacts = new List<object>();
            DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            bool shareabook = domainSettings.sharedContacts;
            bool shareGal = Licensing.HasEnterpriseFunctionality && domainSettings.sharedGlobalAddressList;

            foreach (ContactData contact in Global.GetUserAddressBook().GetContacts())
            {
                sContacts.Add(contact);
            }

            if (shareGal)
            {
                GALCache gal = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
                foreach (GALUser gUser in gal.RawUserList)
                {
                    if (!gUser.HideFromLdap)
                    {
                        sContacts.Add(gUser);
                    }
                }
            }

            if (shareabook)
            {
                ShareConnectorData[] otherSharedUsers = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
                foreach (ShareConnectorData us in otherSharedUsers)
                {
                    if (us.ShareType != SharingItem.AddressBook)
                        continue;

                    // Shared books are loaded by owner user name at the current user's domain.
                    string sharedUser = us.OwnerUsername + "@" + Global.CurrentUser.domain;
                    AddressBook ab = AddressBook.LoadUserAB(sharedUser);
                    foreach (ContactData c in ab.GetContacts())
                        sContacts.Add(c);
                }
            }

            //Cache for 5 minutes.  Provide ability for new Contacts to show in Autocomplete
            UserCache.CacheItem(Global.CurrentUser.EmailAddress + "~ContactsCache", sContacts, TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Compares the visible editor's text with the value stored on the previous tick, then
        /// stores the current text as the new baseline. The first tick only records a baseline;
        /// later ticks save when the body changed or any address or subject field is filled. For
        /// example a tick storing "" followed by a tick seeing "Hi" saves a draft.
        /// </summary>
        protected void tmrAutoSave_Tick(object sender, EventArgs e)
        {
            bool changed = false;

            string htmlDraft = Session["InitialComposeTextHTML" + HiddenGuid.Value] as string;
            string textDraft = Session["InitialComposeText" + HiddenGuid.Value] as string;

            if (RadText.Visible)
            {
                Session["InitialComposeTextHTML" + HiddenGuid.Value] = RadText.Html;
                if (htmlDraft != null && RadText.Html != htmlDraft)
                {
                    changed = true;
                }
            }
            if (PlainTextBox1.Visible)
            {
                Session["InitialComposeText" + HiddenGuid.Value] = PlainTextBox1.Text;
                if (textDraft != null && PlainTextBox1.Text != textDraft)
                {
                    changed = true;
                }
            }
            
            if (htmlDraft != null || textDraft != null)
            {
                if (changed || txtTo.Text != "" || txtSubject.Text != "" || txtCC.Text != "" || txtBCC.Text != "")
                {
                    SaveDraft();
                }
            }
        }

        /// <summary>
        /// Only return a receipt name if the checkbox is unchecked.
        /// </summary>
        /// <param name="message">Message object that was opened in compose window</param>
        /// <returns></returns>
        public string GetReceiptNameValue(MessageData message)
        {
            // Looks for the receipt header only when the message is not already marked as
            // receipt-checked. Returns the text between the first and last double quotes of the
            // value, or the whole trimmed value when fewer than two quotes exist; a value of
            // "Desk" <addr> gives Desk.
            int i = message.header.ToLowerInvariant().IndexOf("disposition-notification-to:");
            if (i != -1 && message.isReceiptChecked == false)
            {
                string s = message.header.Substring(i);
                s = s.Split(new char[] { '\n' })[0].Trim();
                string[] b = s.Split(new char[] { ':' }, 2);
                if (b.Length == 2)
                {
                    if (b[1].LastIndexOf("\"") <= b[1].IndexOf("\""))
                    {
                        return b[1].Trim();
                    }
                    return b[1].Substring(b[1].IndexOf("\"") + 1, ((b[1].LastIndexOf("\"") - b[1].IndexOf("\"")) - 1));
                }
            }
            return "";
        }

        /// <summary>
        /// Determine the Importance setting from the Header
        /// </summary>
        /// <param name="message">Message object that was opened in compose window</param>
        /// <returns></returns>
        public string GetImportanceHeaderValue(MessageData message)
        {
            // Reads Importance first; only its low and high values map to the localized Low or
            // High text, and any other Importance value returns empty without looking at
            // X-Priority. Without Importance, X-Priority digits decide: a value containing 1 or 2
            // is High, 3 is normal, 4 or 5 is Low, so "5 (Lowest)" gives Low.
            int i = message.header.ToLowerInvariant().IndexOf("importance:");
            if (i != -1)
            {
                string s = message.header.Substring(i);
                s = s.Split(new char[] { '\n' })[0].Trim();
                string[] b = s.Split(new char[] { ':' }, 2);
                if (b.Length == 2)
                {
                    switch (b[1].Trim().ToLowerInvariant())
                    {
                        case "low":
                            // The localized key is built from the header value as written, so its
                            // letter case follows the header.
                            return GlobalString("@" + b[1].Trim());
                        case "high":
                            return GlobalString("@" + b[1].Trim());
                    }
                }
            }
            else
            {
                int x = message.header.ToLowerInvariant().IndexOf("x-priority:");
                if (x != -1)
                {
                    string s = message.header.Substring(x);
                    s = s.Split(new char[] { '\n' })[0].Trim();
                    string[] b = s.Split(new char[] { ':' }, 2);
                    if (b.Length == 2)
                    {
                        if (b[1].Trim().Contains("1") || b[1].Trim().Contains("2"))
                        {
                            return GlobalString("@High");
                        }
                        else if (b[1].Trim().ToLowerInvariant().Contains("3"))
                        {
                            return "";
                        }
                        else if (b[1].Trim().Contains("4") || b[1].Trim().Contains("5"))
                        {
                            return GlobalString("@Low");
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Owner of the resource in use, whether shared or the user's own, always placed in the
        /// current user's domain.
        /// </summary>
        private string ResourceOwnerEmail
        {
            get
            {
                return QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain;
            }
        }

        /// <summary>
        /// Returns Courier New when reading the settings throws; otherwise the stored compose font
        /// is passed through as it is.
        /// </summary>
        private string GetFontFace()
        {
            string currentFont = "Courier New";
            try
            {
                currentFont = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).composeFont;
            }
            catch { }
            return currentFont;
        }

        private string GetFontSize()
        {
            string currentFontSize = "10pt";
            try
            {
                currentFontSize = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).composeFontSize;
            }
            catch { }
            return currentFontSize;
        }

        public class ComposeInfo
        {
            public string to;
            public string cc;
            public string bcc;


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="to">to field</param>
            /// <param name="cc">cc field</param>
            /// <param name="bcc">bcc field</param>
            public ComposeInfo(string to, string cc, string bcc)
            {
                this.to = to;
                this.cc = cc;
                this.bcc = bcc;
            }
        }

        public enum TransferEncodings
        {
            None,
            QuotedPrintable,
            Base64
        }
    }
}
