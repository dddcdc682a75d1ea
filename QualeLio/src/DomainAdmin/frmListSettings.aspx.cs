/*
 * Edits the settings of one domain mailing list, or creates a new one, in an ASP.NET web form that
 * makes its storage calls through RemoteWrapper. On the first load, the listname query value
 * decides between edit and add mode. The form then fills its drop-downs and loads the list's main
 * settings and its header, footer, help and subscribe texts into the controls. Edit mode, the bare
 * list name and the file types for the help and subscribe texts are kept in ViewState so that a
 * postback still sees them. Saving validates the input, resolves the moderator, writes the
 * settings (creating the list first when it is new), writes the four texts, reloads the form and
 * returns to the list page if nothing failed.
 */
using System;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using Telerik.WebControls;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.DomainAdmin
{
	/// <summary>
	/// The page uses PageString, GlobalString and ResultFailure without declaring them here, so
	/// they come from CustomPage.
	/// </summary>
	public class frmListSettings : CustomPage
	{
		#region Controls

		// General Controls
		protected ButtonBarIcon SaveTextImageButton;
		/// <summary>
		/// Domains with more users than this get a free-text moderator box instead of the
		/// drop-down. For example, 501 users switch to the text box, while exactly 500 keep the
		/// list.
		/// </summary>
		private readonly int ModeratorDropdownMax = 500;

		// Actions Menu Controls
		protected RadMenu ActionsMenu;
		protected RadMenuItem RadMenuItem1;
		protected RadMenuItem menuSubscribers;
		protected RadMenuItem menuDigestSub;
		protected RadMenuItem menuWhitelisted;
		protected RadMenuItem menuBlacklisted;

		// Display Screen Controls
		protected ButtonBarIcon DigestSettingsIcon;
		protected ButtonBarIcon CancelTextImageButton;
		protected RadTabStrip TabStrip;
		protected Tab Tab1;
		protected Tab Tab4;
		protected Tab Tab2;
		protected Tab Tab3;
		protected Tab Tab6;
		protected Tab Tab5;
		protected RadMultiPage MP1;
		protected PageView PageViewAdmin;
		protected WarningMessage PostingWarningMessage;
		protected GlobalizedLabel Globalizedlabel1;
	    protected ValidatedTextBox txtListName;
		protected GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Label lblListName;
	    protected System.Web.UI.WebControls.DropDownList lstListAdmin;
		protected GlobalizedLabel Globalizedlabel5;
	    protected System.Web.UI.WebControls.TextBox txtModeratorUsername;
	    protected ValidatedTextBox txtPassword;
	    protected System.Web.UI.WebControls.CheckBox chkEnablePassword;
		protected GlobalizedLabel Globalizedlabel6;
	    protected System.Web.UI.WebControls.DropDownList lstPostOption;
		protected GlobalizedLabel Globalizedlabel7;
	    protected ValidatedTextBox txtSubjectPrefix;
	    protected System.Web.UI.WebControls.CheckBox chkEnableSubjectPrefix;
		protected GlobalizedLabel Globalizedlabel8;
	    protected ValidatedTextBox txtMaxMessageSize;
		protected GlobalizedLabel Globalizedlabel11;
		protected GlobalizedLabel Globalizedlabel2;
		protected GlobalizedLabel Globalizedlabel9;
	    protected ValidatedTextBox txtMaxRecipientsPerMessage;
	    protected System.Web.UI.WebControls.CheckBox chkDisableList;
		protected GlobalizedLabel Globalizedlabel3;
	    protected ValidatedTextBox txtDescription;
		protected PageView PageViewOptions;
		protected System.Web.UI.WebControls.CheckBox chkEnableDigestMode;
		protected System.Web.UI.WebControls.CheckBox chkReplyToList;
		protected System.Web.UI.WebControls.CheckBox chkEnableHeader;
		protected System.Web.UI.WebControls.CheckBox chkEnableFooter;
		protected System.Web.UI.WebControls.CheckBox chkSendSubscribe;
		protected System.Web.UI.WebControls.CheckBox chkSendUnsubscribe;
		protected System.Web.UI.WebControls.CheckBox chkEnablePostersList;
		protected System.Web.UI.WebControls.CheckBox chkEnableSubscriptions;
		protected System.Web.UI.WebControls.CheckBox chkEnableListCommand;
		protected System.Web.UI.WebControls.CheckBox chkAllowUnsubscribeFromSubject;
		protected PageView PageViewHeader;
		protected System.Web.UI.WebControls.Label lblInfoHeader;
	    protected ValidatedTextBox txtHeader;
		protected System.Web.UI.WebControls.Label lblInfoFooter;
	    protected ValidatedTextBox txtFooter;
		protected PageView PageViewSubscribeEmail;
		protected System.Web.UI.WebControls.Label lblSubscribeEmail;
	    protected ValidatedTextBox txtSubscribeEmail;
		protected PageView PageViewThrottling;
		protected GlobalizedLabel Globalizedlabel44;
	    protected ValidatedTextBox txtMaxMessagesPerHour;
	    protected GlobalizedCheckbox chkMaxMessagesPerHourEnabled;
		protected GlobalizedLabel Globalizedlabel45;
	    protected ValidatedTextBox txtMaxBandwidthPerHour;
		protected GlobalizedLabel Globalizedlabel46;
	    protected GlobalizedCheckbox chkMaxBandwidthPerHourEnabled;
		protected PageView PageViewHelpFile;
		protected System.Web.UI.WebControls.Label lblHelpFile;
	    protected ValidatedTextBox txtHelpFile;
		#endregion

		#region Page Events
		/// <summary>
		/// Wires the save button, the action menu and the Load handler before base.OnInit runs, so
		/// the handlers are attached for this request's later events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{			
			this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
			this.ActionsMenu.ItemClick += new RadMenuEventHandler(this.ActionsMenu_ItemClick);
			
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// Runs on every request. The title and the SetLinks texts are set each time, but
		/// population and loading happen only on the first GET, and postbacks restore the controls
		/// from their view state.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			RadHelperMail.Setup(ActionsMenu, this);
			
			// While impersonating, the current user's domain is appended in brackets after the
			// localized title.
			if (Global.IsImpersonating)
				Title = GlobalString("@MailingLists") + " [" + Global.CurrentUser.domain + "]";
			else
				Title = GlobalString("@MailingLists");

			this.SetLinks();

			if (!IsPostBack)
			{
				string listName = "";

				// ASP.NET query string lookups ignore case, so both spellings of the key read the
				// same value. An absent key leaves the empty string, which means a new list.
				if (Request.QueryString["listName"] != null)
					listName = Request.QueryString["listname"];

				// A name of only whitespace also counts as a new list. The result sits in
				// ViewState, so the save handler sees the same mode on postback.
				EditMode = (listName != null && listName.Trim().Length > 0);

				SetupTabstripControl();
				PopulateUsers();
				// The post options must exist before LoadList runs, because LoadSettings selects
				// one of them by value.
				PopulatePostOptions();
				// These helpers run in both modes. With an empty name they only set the "New Mail
				// List" label and fetch nothing.
				PopulateSubscriber(listName);
				PopulateHelpFile(listName);


				if (EditMode) //Load account from data source
				{
					try
					{
						LoadList(listName + "@" + Global.CurrentUser.domain);
						LoadFiles(listName + "@" + Global.CurrentUser.domain);
					}
					catch (Exception ex)
					{
						// A load failure shows a localized message naming the list and is logged.
						// The form keeps whatever was filled before the failure.
						ResultFailure = string.Format(PageString("FailedToLoad"), listName);
						Utility.LogError(ex, ResultFailure);
					}
				}
				else
				{
					txtListName.Visible = true;
                    // With no settings to apply, this only picks which moderator control is shown.
                    SetModeratorInputControls(null);
				}
                // Spaces are rejected in a new list name.
                txtListName.InvalidChars = new[] { ' ' };
			}
		}

		
		/// <summary>
		/// Records the help-response file type in ViewState and loads that file's text. "news" is
		/// shown as "news" and fetched as "news@" plus the current domain; "news@other" is shown as
		/// "news" and fetched unchanged; an empty name shows "New Mail List" and fetches nothing.
		/// </summary>
		private void PopulateHelpFile(string listName)
		{
			// No need to pass filetype= anymore
			string fileType = "helpresponse";

			HelpFileType = Utility.ParseMailListFileType(fileType);

			string lblListName = listName;
			if (listName.Contains("@"))
				lblListName = listName.Substring(0, listName.IndexOf("@"));
			else if (listName != "")
				listName += "@" + Global.CurrentUser.domain;

			if (listName == "")
				lblListName = "New Mail List";

			lblHelpFile.Text = string.Format(PageString("HelpFileFor"), System.Web.HttpUtility.HtmlEncode(lblListName));
			if (listName != "")
				txtHelpFile.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, listName, this.HelpFileType);
		}

		/// <summary>
		/// Follows the same steps as PopulateHelpFile, but for the subscribe-response file and its
		/// label.
		/// </summary>
		private void PopulateSubscriber(string listName)
		{
			// No need to pass filetype= anymore
			string fileType = "subscriberesponse";

			SubscriberFileType = Utility.ParseMailListFileType(fileType);

			string lblListName = listName;
			if (listName.Contains("@"))
				lblListName = listName.Substring(0, listName.IndexOf("@"));
			else if (listName != "")
				listName += "@" + Global.CurrentUser.domain;

			if (listName == "")
				lblListName = "New Mail List";

			lblSubscribeEmail.Text = string.Format(PageString("SubscribeFileFor"), System.Web.HttpUtility.HtmlEncode(lblListName));
			if (listName != "")
				txtSubscribeEmail.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, listName, this.SubscriberFileType);
		}

		/// <summary>
		/// The file type under which the subscribe text is stored. It is set on the first load so
		/// the save handler writes to the same type on postback; until then it reads as Header.
		/// </summary>
		protected MailListFileType SubscriberFileType
		{
			get
			{
				if (ViewState["__SubcriberFileType"] != null)
					return (MailListFileType)ViewState["__SubcriberFileType"];
				return MailListFileType.Header;
			}
			set
			{
				ViewState["__SubcriberFileType"] = value;
			}
		}


		/// <summary>
		/// The file type under which the help text is stored. It is set on the first load for use
		/// by the save handler; until then it reads as Header.
		/// </summary>
		protected MailListFileType HelpFileType
		{
			get
			{
				if (ViewState["__HelpFileType"] != null)
					return (MailListFileType)ViewState["__HelpFileType"];
				return MailListFileType.Header;
			}
			set
			{
				ViewState["__HelpFileType"] = value;
			}
		}
		
		/// <summary>
		/// Joins the bare list name from ViewState with the current domain, or gives the empty
		/// string when none is stored. It shares its ViewState key with ListName.
		/// </summary>
		protected string FullListName
		{
			get
			{
				if (ViewState["__FullListName"] != null)
						return (string)ViewState["__FullListName"] + "@" + Global.CurrentUser.domain;
				return string.Empty;
			}
		}

		protected string ListName
		{
			get
			{
				if (ViewState["__FullListName"] != null)
				   return (string) ViewState["__FullListName"];
				return string.Empty;
			}
			set
			{
                ViewState["__FullListName"] = value.Split('@')[0];
			}
		}

		private void SetupTabstripControl()
		{
			// The sixth tab is shown only when enterprise functionality is present.
			Tab6.Visible = CustomMailPage.HasEnterpriseFunctionality;
			EvbeDex.Web.RadHelper.Setup(TabStrip, MP1, this);
			
		}

		/// <summary>
		/// Expects the full name with its domain. The stored header and footer texts replace
		/// whatever the boxes held.
		/// </summary>
		private void LoadFiles(string listName)
		{
			txtHeader.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, listName, MailListFileType.Header);
			txtFooter.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, listName, MailListFileType.Footer);
		}

		public string PosterWarning
		{
			get { return PageString("AnyonePostWarning"); }
		}

		/// <summary>
		/// Called on every load. When the query has no list name the page is creating a list, so
		/// the digest icon and actions menu, which lead to pages for an existing list, are hidden.
		/// </summary>
		public void SetLinks()
		{
			CancelTextImageButton.NavigateURL = QualeLio.HelperClasses.SmarterMailPaths.MailListPageName;
			chkDisableList.Text = PageString("DisableMailingList");
			chkEnablePassword.Text = GlobalString("@Enabled");
			chkEnableSubjectPrefix.Text = GlobalString("@Enabled");
			chkReplyToList.Text = PageString("ReplyToList");
			chkEnableHeader.Text = PageString("EnableHeader");
			chkEnableListCommand.Text = PageString("EnableLIST");
			chkEnableFooter.Text = PageString("EnableFooter");
			chkEnableSubscriptions.Text = PageString("EnableSubscriptions");
			chkEnablePostersList.Text = PageString("EnablePostersList");
			chkEnableDigestMode.Text = PageString("EnableDigest");
			chkAllowUnsubscribeFromSubject.Text = PageString("AllowSubjectUnsub");
			chkSendSubscribe.Text = PageString("SendSubscribeEmail");
			chkSendUnsubscribe.Text = PageString("SendUnsubscribeEmail");
			lblInfoHeader.Text = GlobalString("@Header");
			lblInfoFooter.Text = GlobalString("@Footer");

			if (Request.QueryString["listname"] == null || Request.QueryString["listname"] == "")
			{
				DigestSettingsIcon.Visible = false;
				ActionsMenu.Visible = false;
			}
		}

	    private MailListBaseSettings GetMailListSettings(string listName)
		{
            listName = listName.Split('@')[0];
            string fullListName = listName + "@" + Global.CurrentUser.domain;
            MailListBaseSettings settings = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, fullListName);
			return settings;
		}

		/// <summary>
		/// Fetches the main settings and copies them into the form; callers pass the name with its
		/// domain.
		/// </summary>
		private void LoadList(string listName)
		{
			var emailAccount = GetMailListSettings(listName);
			LoadSettings(emailAccount, listName);
		}

	    /// <summary>
	    /// Compares the domain's user count with ModeratorDropdownMax to choose between the
	    /// drop-down and the free-text box, and fills the chosen control from the settings when
	    /// they are given. Any exception, e.g. from listing users or from a moderator value that is
	    /// not in the drop-down, is caught and leaves the controls as they are at that point.
	    /// </summary>
	    private void SetModeratorInputControls(MailListBaseSettings settings)
	    {
	        try
	        {
	            if (RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain).Length > ModeratorDropdownMax)
	            {
	                txtModeratorUsername.Visible = true;
	                lstListAdmin.Visible = false;
                    if (settings != null)
                        txtModeratorUsername.Text = settings.moderator;
	            }
	            else
	            {
	                txtModeratorUsername.Visible = false;
	                lstListAdmin.Visible = true;
                    if (settings != null)
                        lstListAdmin.SelectedValue = settings.moderator;
	            }
	        }
	        catch { }
	    }

	    private void LoadSettings(MailListBaseSettings settings, string listName)
		{
            txtListName.Text = listName;
			if (EditMode) //Load account from data source
			{
				// Write out the account name back in read only mode
				lblListName.Text = System.Web.HttpUtility.HtmlEncode(EvbeDex.Common.Parser.StripUserName(listName));
				txtListName.Visible = false;
			}
			else //ADDING ACCOUNT
			{
				txtListName.Visible = true;
			}
            
            txtDescription.Text = settings.description;

            SetModeratorInputControls(settings);

			chkAllowUnsubscribeFromSubject.Checked = settings.allowUnsubscribeViaSubject;
			// The form uses positive "enable" boxes while the settings store "disable" flags, so
			// these two values are inverted here and again on save.
			chkEnableListCommand.Checked = !settings.disableListCommand;
			chkEnableSubscriptions.Checked = !settings.disableSubscriptions;
			chkEnableDigestMode.Checked = settings.enableDigest;
			chkEnablePostersList.Checked = settings.enablePosterList;
			txtMaxMessageSize.Text = settings.maxMessageSize.ToString();
			txtPassword.Text = settings.password;
			// Selects by the enum's integer value, matching the item values set in
			// PopulatePostOptions.
			lstPostOption.SelectedValue = ((int)settings.postingPermissions).ToString();
			chkEnableSubjectPrefix.Checked = settings.prependSubject;
			txtMaxRecipientsPerMessage.Text = settings.recipientsPerMessage.ToString();
			chkMaxMessagesPerHourEnabled.Checked = settings.maxMessagesSentPerHourEnabled;
            txtMaxMessagesPerHour.Text = settings.maxMessagesSentPerHour.ToString();
			chkMaxBandwidthPerHourEnabled.Checked = settings.maxSmtpOutBandwidthPerHourEnabled;
            txtMaxBandwidthPerHour.Text = settings.maxSmtpOutBandwidthPerHour.ToString();
			chkReplyToList.Checked = settings.replyToList;
			chkEnablePassword.Checked = settings.requirePassword;
			txtSubjectPrefix.Text = settings.subject;
			chkEnableHeader.Checked = settings.useHeader;
			chkEnableFooter.Checked = settings.useTrailer;
			chkDisableList.Checked = settings.disabled;
			chkSendSubscribe.Checked = settings.sendSubscribeEmail;
			chkSendUnsubscribe.Checked = settings.sendUnsubscribeEmail;
		}

		/// <summary>
		/// Fills the moderator drop-down with a placeholder at index 0 (empty value), then the
		/// domain's users in the order Array.Sort gives UserData. Each user is shown by user name
		/// and carries the email address as its value. The save handler treats index 0 as "no
		/// moderator chosen".
		/// </summary>
		private void PopulateUsers()
		{
            UserData[] UsersList = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
			
			lstListAdmin.Items.Clear();
			lstListAdmin.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("ChooseModerator"), ""));

            System.Array.Sort(UsersList);
            foreach (UserData AUser in UsersList)
                lstListAdmin.Items.Add(new System.Web.UI.WebControls.ListItem(AUser.userName, AUser.EmailAddress));

			lstListAdmin.SelectedIndex = 0;
		}

		/// <summary>
		/// Item values are the integer values of MailListPostOptions, so they round-trip through
		/// SelectedValue and int.Parse on save. Index 2, moderator with approval, is the default
		/// for a new list.
		/// </summary>
		private void PopulatePostOptions()
		{
			lstPostOption.Items.Clear();
			lstPostOption.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@Anyone"), ((int)MailListPostOptions.Anyone).ToString()));
			lstPostOption.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("PostOption_Subscribers"), ((int)MailListPostOptions.SubscribersOnly).ToString()));
			lstPostOption.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("PostOption_Moderator"), ((int)MailListPostOptions.ModeratorWithApproval).ToString()));
			lstPostOption.SelectedIndex = 2;
		}

		protected bool EditMode
		{
			// An absent entry reads as false, which is add mode.
			get { return ViewState["__EditMode"] != null && (bool) ViewState["__EditMode"]; }
			set { ViewState["__EditMode"] = value; }
		}

		#endregion

		#region Button Click

		/// <summary>
		/// Early returns leave ResultFailure set and the page shown. Failures after the settings
		/// are stored only set ResultFailure, so the remaining steps still run and only the final
		/// redirect is skipped.
		/// </summary>
		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			// A password that is required cannot be empty.
			if (chkEnablePassword.Checked && txtPassword.Text.Length < 1)
			{
				ResultFailure = PageString("PleaseEnterPassword");
				return;
			}

		    if (!EditMode)
		    {
		        txtListName.CheckIsEmail = true;

                txtListName.Text = txtListName.Text.Split('@')[0] + "@" + Global.CurrentUser.domain;
            }

		    if (!VerifyInput())
		    {
                // The bare name is restored on both paths, so the box shows only the name.
                txtListName.Text = txtListName.Text.Split('@')[0];
				return;
			}
		    
            txtListName.Text = txtListName.Text.Split('@')[0];
            var moderatorEmail = "";
		    if (txtModeratorUsername.Visible)
		    {
                moderatorEmail = txtModeratorUsername.Text.Trim().ToLowerInvariant();
                var amp = moderatorEmail.IndexOf("@");
                if (amp > 0)
                    moderatorEmail = moderatorEmail.Substring(0, amp);
                try
		        {
                    moderatorEmail = RemoteWrapper.GetUser(Global.CurrentUser, moderatorEmail + "@" + Global.CurrentUser.domain).EmailAddress;
		        }
		        catch
		        {
		            ResultFailure = PageString("InvalidModerator");
		            return;
		        }
		    }
		    else
		    {
		        // Index 0 is the placeholder added by PopulateUsers.
		        if (lstListAdmin.SelectedIndex == 0)
		        {
		            ResultFailure = PageString("ErrorNoModerator");
		            return;
		        }
		        moderatorEmail = lstListAdmin.SelectedValue;
		    }

            string ItemName = string.Format("{0}@{1}", txtListName.Text, Global.CurrentUser.domain);
		    MailListBaseSettings setting;
            // Editing starts from the stored settings, so fields this form does not show keep
            // their values; a new list starts from a fresh object.
            if (EditMode)
            {
                setting = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, ItemName);
            }
		    else
		    {
		        setting = new MailListBaseSettings();
		    }

		    setting.description = txtDescription.Text;
		    setting.moderator = moderatorEmail;
		    setting.allowUnsubscribeViaSubject = chkAllowUnsubscribeFromSubject.Checked;
		    setting.disableListCommand = !chkEnableListCommand.Checked;
		    setting.disableSubscriptions = !chkEnableSubscriptions.Checked;
		    setting.enableDigest = chkEnableDigestMode.Checked;
		    setting.enablePosterList = chkEnablePostersList.Checked;
		    setting.maxMessageSize = int.Parse(txtMaxMessageSize.Text);
		    setting.password = txtPassword.Text;
		    setting.postingPermissions = (MailListPostOptions) int.Parse(lstPostOption.SelectedValue);
		    setting.prependSubject = chkEnableSubjectPrefix.Checked;
		    setting.recipientsPerMessage = int.Parse(txtMaxRecipientsPerMessage.Text);
		    setting.maxMessagesSentPerHourEnabled = chkMaxMessagesPerHourEnabled.Checked;
		    // TryParse writes 0 into the field when the text is not a number, so "" or "abc" saves
		    // 0. The int.Parse calls above throw instead.
		    int.TryParse(txtMaxMessagesPerHour.Text.Trim(), out setting.maxMessagesSentPerHour);
		    setting.maxSmtpOutBandwidthPerHourEnabled = chkMaxBandwidthPerHourEnabled.Checked;
		    int.TryParse(txtMaxBandwidthPerHour.Text.Trim(), out setting.maxSmtpOutBandwidthPerHour);
		    setting.replyToList = chkReplyToList.Checked;
		    setting.requirePassword = chkEnablePassword.Checked;
		    setting.subject = txtSubjectPrefix.Text;
		    setting.useHeader = chkEnableHeader.Checked;
		    setting.useTrailer = chkEnableFooter.Checked;
		    setting.disabled = chkDisableList.Checked;    
            setting.sendSubscribeEmail = chkSendSubscribe.Checked;
		    setting.sendUnsubscribeEmail = chkSendUnsubscribe.Checked;

            // In edit mode a save failure is reported and logged, but the file saves below still
            // run.
            if (EditMode)
            {
                try
                {
                    RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, ItemName, setting);
                }
                catch (Exception ex)
                {
                    ResultFailure = GlobalString("@FailedToSaveSettings");
                    Utility.LogError(ex, "Failed to apply settings for mail list: " + ItemName);
                }
				
            }
			else
            {
                // Add new list
                try
                {
                    // The list is created first and its full settings are applied second; if the
                    // second step fails, the list already exists and the method returns with an
                    // error. The catches below only see exceptions from AddMailList, because the
                    // inner catch handles the settings call.
                    RemoteWrapper.AddMailList(Global.CurrentUser, Global.CurrentUser.domain, txtListName.Text.Split('@')[0], lstListAdmin.SelectedValue, txtDescription.Text);


                    try
                    {
                        RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, ItemName, setting);
                    }
                    catch (Exception ex)
                    {
                        ResultFailure = PageString("ErrorFailedToApplySetting");
                        Utility.LogError(ex, "Failed to apply settings for a new mail list: " + ItemName);
                        return;
                    }
                }
                catch (NameInUseException)
                {
                    ResultFailure = PageString("ErrorAlreadyTaken");
                    return;
                }
                catch (NameReservedException)
                {
                    ResultFailure = GlobalString("@UsernameReserved");
                    return;
                }
                catch (DomainLimitExceededException)
                {
                    ResultFailure = PageString("ErrorListLimitReached");
                    return;
                }
                catch (Exception ex)
                {
                    ResultFailure = PageString("ErrorFailedToCreate");
                    Utility.LogError(ex, "Failed to create mail list: " + ItemName);
                    return;
                }
            }
                
		    #region [Save off files]

		    // Header and footer are written together; a failure on either sets the generic error
		    // and moves on.
		    try
		    {
		        RemoteWrapper.SetMailListFile(Global.CurrentUser, ItemName, MailListFileType.Header, txtHeader.Text);
                RemoteWrapper.SetMailListFile(Global.CurrentUser, ItemName, MailListFileType.Footer, txtFooter.Text);
		    }
		    catch
		    {
                ResultFailure = GlobalString("@FailedToSaveSettings");
		    }

		    try
		    {
		        // Reloads the header and footer from storage so the boxes show what was saved; a
		        // failure here is ignored.
		        LoadFiles(ItemName);
		    }
		    catch
		    {

		    }
		    try
		    {
                // The help and subscribe texts are written under the file types kept in ViewState
                // since the first load.
                RemoteWrapper.SetMailListFile(Global.CurrentUser, ItemName, this.HelpFileType, txtHelpFile.Text);
                RemoteWrapper.SetMailListFile(Global.CurrentUser, ItemName, this.SubscriberFileType, txtSubscribeEmail.Text);
		    }
		    catch
		    {
                ResultFailure = GlobalString("FailedToSaveSettings");
		    }

		    #endregion

		    // The form is refilled from storage before the redirect decision, so on failure the
		    // page shows the stored state.
		    LoadList(ItemName);
			
			// Redirects to the list page only when no step above set a failure message.
			if (ResultFailure == string.Empty)
			{
				Response.Redirect(QualeLio.HelperClasses.SmarterMailPaths.MailListPageName);
			}
		}

		/// <summary>
		/// The action menu and the digest icon build their links from this. After LoadSettings the
		/// box holds the full address, so the split is needed.
		/// </summary>
		protected string ItemName
		{
            // The part before any "@" is returned, or the whole text when there is none. For
            // example, "news@domain" gives "news".
            get { return txtListName.Text.Split('@')[0]; }
		}

		/// <summary>
		/// Redirects only when the name box has text. Each item value maps to a filetype query
		/// value for the subscribers page, e.g. WhitelistedPosters gives filetype=posterlist; any
		/// other value does nothing.
		/// </summary>
		private void ActionsMenu_ItemClick(object sender, RadMenuEventArgs e)
		{
            if (txtListName.Text != "")
            {
                if (e.Item.Value == "Subscribers")
					Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?filetype=listsubscribers&listname=" + ItemName);
				else if (e.Item.Value == "DigestSubscribers")
					Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?filetype=digestlistsubscribers&listname=" + ItemName);
				else if (e.Item.Value == "WhitelistedPosters")
					Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?filetype=posterlist&listname=" + ItemName);
				else if (e.Item.Value == "BlacklistedPosters")
					Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListSubscribers.aspx?filetype=killlist&listname=" + ItemName);
			}
		}

		/// <summary>
		/// Opens the digest settings page for the bare list name, only when the name box has text.
		/// </summary>
		protected void DigestSettingsIcon_Click(object sender, EventArgs e)
		{
            if (txtListName.Text != "")
				Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListDigestSettings.aspx?listname=" + ItemName);
		}
		#endregion
	}
}
