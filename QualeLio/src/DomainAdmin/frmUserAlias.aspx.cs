/*
 * Lets a domain administrator create or edit a mail alias on the current user's domain. An alias
 * is a name, a list of target addresses and an optional greylisting bypass. Page_Load sets up the
 * tabs and the greylist row on every request. On the first request in edit mode, it also fills the
 * form from the alias fetched through RemoteWrapper. SaveTextImageButton_Click builds the full
 * alias address, checks it and every target, then adds, updates or renames the alias remotely; any
 * failure sets ResultFailure and keeps the page open, while success redirects back to the alias
 * list.
 */
namespace QualeLio.DomainAdmin
{
	using System;
	using System.Text;
	using System.Collections.Generic;
		
	using EvbeDex.Common;	
	using EvbeDex.Web.Controls;	

	using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;

	public class frmUserAlias : CustomPage
	{
		/// <summary>
		/// Resource keys passed to PageString to fetch the localized message that is shown through
		/// ResultFailure.
		/// </summary>
		private const string PAGE_ErrorUnknownAlias = "ErrorUnknownAlias";
		private const string PAGE_ErrorInvalidName = "ErrorInvalidName";
		private const string PAGE_ErrorRecursiveAlias = "ErrorRecursiveAlias";
		private const string PAGE_ErrorNoEmails = "ErrorNoEmails";
		private const string PAGE_ErrorInvalidEmails = "ErrorInvalidEmails";
		private const string PAGE_ErrorAlreadyTaken = "ErrorAlreadyTaken";
		private const string PAGE_ErrorFailedToSave = "ErrorFailedToSave";
		private const string PAGE_ErrorDomainLimitReached = "ErrorDomainLimitReached";
		private const string PAGE_ErrorForwardNotAllowed = "ErrorForwardNotAllowed";

		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView OptionsTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtName;
		protected System.Web.UI.WebControls.Label lblDomain;
		protected System.Web.UI.HtmlControls.HtmlTableRow trGreyList;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkBypassGreylist;
		protected Telerik.WebControls.PageView DetailsTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox txtEmails;

		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{			
			EvbeDex.Web.RadHelper.Setup(TabStrip, MP1, this);
			GlobalMailSettingsData gmSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			DomainSettingsData dSettings = HelperClasses.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
			// The bypass checkbox row only matters when greylisting is enabled globally and the
			// domain does not already bypass it for all of its addresses.
			if (gmSettings.greyList_Enabled && !dSettings.bypassGreyListing)
				trGreyList.Visible = true;
			else
				trGreyList.Visible = false;

			if (!IsPostBack)
			{
				btnCancel.NavigateURL = GetReturnPath("frmAliases.aspx");
			}

			if (!IsPostBack && Global.IsImpersonating)
				Title = GlobalString("@Aliases") + " [" + Global.CurrentUser.domain + "]";
			else
				Title = GlobalString("@Aliases");

			// Cleared on every request so that a message from an earlier postback does not stay on
			// screen.
			ResultFailure = "";
			if (!IsPostBack)
			{
				// Spaces are refused in the name typed into the name box.
				txtName.InvalidChars = new char[] {' '};
			
				string mode = "Add";
				if (Request.QueryString["mode"] != null)
					mode = Request.QueryString["mode"];

				lblDomain.Text = "&nbsp;@&nbsp;" + Global.CurrentUser.domain;
				// The prefix "&nbsp;@&nbsp;" is 13 characters, so a label longer than 30 is cut to
				// its first 29 characters plus "...", which leaves 16 characters of the domain
				// visible.
				if (lblDomain.Text.Length > 30)
					lblDomain.Text = lblDomain.Text.Substring(0,29) + "...";
				
				if (mode.ToLowerInvariant() == "edit")
				{
					txtName.Text = Request.QueryString["Alias"];

					StringBuilder sbTmpText = new StringBuilder();

					AliasData aliasD = HelperClasses.RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, Request.QueryString["alias"]);
					// When the alias cannot be found, the name and target boxes are disabled and
					// the save button is hidden, so nothing can be posted for it.
					if (aliasD == AliasData.Empty)
					{
						ResultFailure = string.Format(PageString(PAGE_ErrorUnknownAlias), System.Web.HttpUtility.HtmlEncode(Request.QueryString["alias"]));
						txtName.Text = "";
						txtName.Enabled = false;
						txtEmails.Enabled = false;
						SaveTextImageButton.Visible = false;
						return;
					}

					chkBypassGreylist.Checked = aliasD.bypassGreylist;
					// Targets are written one per line with CRLF, and Trim drops the line break
					// left after the last one.
					foreach (String email in aliasD.aliasTargetList)
						sbTmpText.Append(email + "\r\n");
					
					txtEmails.Text = sbTmpText.ToString().Trim();
				}
			}
		}
		
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			txtName.Text = txtName.Text.Split((char[])"@".ToCharArray())[0];
			string aliasName = txtName.Text + "@" + Global.CurrentUser.domain;
			if (!Parser.VerifyEmail(aliasName))
			{
				ResultFailure = PageString(PAGE_ErrorInvalidName);
				return;
			}
			try
			{
				List<string> confirmList = new List<string>();
				List<string> listInvalid = new List<string>();
				// Splitting on '\n' and trimming each entry also removes the '\r' of CRLF line
				// ends, and blank lines are skipped.
				string[] emailList = txtEmails.Text.Split('\n');
				foreach (string tmpEmail in emailList)
				{
					string email = tmpEmail.Trim();
					if (email.Length > 0)
					{
						// A target equal to the alias itself, compared case-insensitively, would
						// send mail back into the alias, so saving stops at once.
						if (String.Compare(email, aliasName,true,System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							ResultFailure = PageString(PAGE_ErrorRecursiveAlias);
							return;
						}

						if (Parser.VerifyEmail(email))
							confirmList.Add(email);
						else
							listInvalid.Add(email);
					}
				}
				
				// Saving is all or nothing: if any target fails VerifyEmail, nothing is sent and
				// every bad entry is listed, HTML-encoded, one per line.
				if (listInvalid.Count == 0)
				{
					if (confirmList.Count > 0)
					{
						if (Request.QueryString["mode"] != null && Request.QueryString["mode"].ToLowerInvariant() == "edit")
						{
							string oldAliasName = Request.QueryString["alias"].Trim();
							string currentAliasName = txtName.Text.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
							string oldName = oldAliasName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							
							// Both names are compared lowercased, so changing only the case of the
							// name is treated as an update rather than a rename.
							if (currentAliasName == oldName) // name was not changed - just update
								HelperClasses.RemoteWrapper.UpdateAlias(Global.CurrentUser, Global.CurrentUser.domain,new AliasData(txtName.Text, confirmList.ToArray(),chkBypassGreylist.Checked));
							else // if the name was changed, delete the old alias and add a new one
							{
								// The new alias is added before the old one is deleted, so if
								// AddAlias throws (for example NameInUseException), DeleteAlias is
								// never reached and the old alias stays in place.
								HelperClasses.RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.domain,new AliasData(txtName.Text.Trim(), confirmList.ToArray(),chkBypassGreylist.Checked));
								HelperClasses.RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.domain, oldName);
							}
						}
						else
						{
							HelperClasses.RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.domain,new AliasData(txtName.Text, confirmList.ToArray(),chkBypassGreylist.Checked));
						}
					}
					else
					{
						ResultFailure = PageString(PAGE_ErrorNoEmails);
						return;
					}
				}
				else
				{
					StringBuilder list = new StringBuilder();
					list.Append(PageString(PAGE_ErrorInvalidEmails) + "<br>");
					foreach (string tmpEmail in listInvalid)
					{
						list.Append(System.Web.HttpUtility.HtmlEncode(tmpEmail) + "<br>");
					}
					ResultFailure = list.ToString();
					return;
				}
			}
			catch (ForwardNotAllowedException failedAddresses)
			{
				// Known remote failures are mapped to page messages; for a forwarding refusal,
				// each rejected address carried by the exception is appended on its own line.
				ResultFailure = PageString(PAGE_ErrorForwardNotAllowed);
				foreach (string t in failedAddresses.failedAddresses)
				{
					ResultFailure += "<br>" + t;
				}
				return;
			}
			catch (NameInUseException)
			{
				ResultFailure = PageString(PAGE_ErrorAlreadyTaken);
				return;
			}
            catch (NameReservedException)
            {
                ResultFailure = GlobalString("@UsernameReserved");
                return;
            }
			catch (DomainLimitExceededException)
			{
				ResultFailure = PageString(PAGE_ErrorDomainLimitReached);
				return;
			}
			catch (Exception ex)
			{
				// Only exceptions not matched above are logged, and the user sees a generic
				// failure message.
				Utility.LogError(ex, "Failed to save an alias");
				ResultFailure = PageString(PAGE_ErrorFailedToSave);
				return;
			}
			// Reached only after a successful save, since every failure path returns; it sits
			// outside the try so the catch-all does not handle the abort that Redirect raises when
			// ending the response.
			Response.Redirect(GetReturnPath("frmAliases.aspx"), true);
		}
	}
}
