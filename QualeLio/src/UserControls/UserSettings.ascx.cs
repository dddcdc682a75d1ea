using System;
using System.Reflection;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using Telerik.WebControls;

namespace QualeLio.UserControls
{
	/// <summary>
	/// The settings form of one user (name, password, forwarding, mail options), also used for the
	/// domain's defaults for new users and for the system's defaults
	/// </summary>
	public class UserSettings : System.Web.UI.UserControl
	{
		protected TextBox txtUserName, txtFullName, txtPassword, txtConfirmPassword, txtCurrentPassword, txtMaxMailboxSize, txtForwardList;
		protected Label lblDomain, lblPassword;
		protected CheckBox chkDeleteOnForward, chkLdapOptOut;
		protected System.Web.UI.HtmlControls.HtmlTableRow trUserRows, trLdapOptOut, trCurrentPassword;
		// the mail options: each control's ID is the name of the settings field it shows
		protected CheckBox requestReceipts, blockImages, plusAddressingEnabled, disableGreylisting, saveCopyAsSent, enablePopRetrieval;
		protected TextBox replyToAddress, signature, messagesPerPage, timeZoneIndex;

		public RadTabStrip TabStrip;

		private WebControl[] Options
		{
			get { return new WebControl[] { requestReceipts, blockImages, plusAddressingEnabled, disableGreylisting, saveCopyAsSent, enablePopRetrieval, replyToAddress, signature, messagesPerPage, timeZoneIndex }; }
		}

		public bool ShowLdapOptOutCheckbox { set { trLdapOptOut.Visible = value; } }
		public bool ShowDomainString { set { lblDomain.Visible = value; } }
		public bool ShowCurrentPasswordRow { set { trCurrentPassword.Visible = value; } }

		/// <summary>Shows the user's current password in clear</summary>
		public void ShowPassword()
		{
			UserData user = ViewState["user"] as UserData;
			if (user != null)
				lblPassword.Text = Server.HtmlEncode(user.password);
		}

		public void SetFormForExistingUserByUser(UserData user, UserMailSettingsData settings, MailboxForwardList forwards)
		{
			SetFormForExistingUserByAdministrator(user, settings, forwards, false);
			txtMaxMailboxSize.Enabled = false;
		}

		public void SetFormForExistingUserByAdministrator(UserData user, UserMailSettingsData settings, MailboxForwardList forwards, bool byAdministrator)
		{
			ViewState["user"] = user;
			ViewState["settings"] = settings;
			if (IsPostBack) return;	// a post back keeps what the form holds (the pages set the form on every load)
			txtUserName.Text = user.userName;
			txtUserName.Enabled = false;
			lblDomain.Text = "@" + user.domain;
			txtFullName.Text = user.fullName;
			txtMaxMailboxSize.Text = user.maxMailboxSize.ToString();
			txtForwardList.Text = forwards == null ? "" : string.Join("\r\n", forwards.ForwardList);
			chkDeleteOnForward.Checked = forwards != null && forwards.DeleteOnForward;
			if (settings.UserContactInfo != null)
				chkLdapOptOut.Checked = settings.UserContactInfo.HideFromLdap;
			Show(settings);
		}

		public void SetFormForNewUser(EvbeDex.ZallaLio.Remoting.UserSettings defaults)
		{
			ViewState["defaults"] = defaults;
			if (!IsPostBack)
			{
				chkLdapOptOut.Checked = defaults.HideFromLdap;
				txtMaxMailboxSize.Text = defaults.MailboxSize.ToString();
			}
			Show(defaults);
		}

		public void SetFormForSettingNewUserDefaults(EvbeDex.ZallaLio.Remoting.UserSettings defaults)
		{
			ViewState["defaults"] = defaults;
			trUserRows.Visible = false;
			if (!IsPostBack) chkLdapOptOut.Checked = defaults.HideFromLdap;
			Show(defaults);
		}

		public void SetFormForSystemDefaultSettings(GlobalMailSettingsData settings)
		{
			ViewState["global"] = settings;
			trUserRows.Visible = false;
			Show(settings);
		}

		/// <summary>
		/// The user, mail settings and forwards in the form: the edited user's, or a new one built from the
		/// defaults. Throws a UserInputException on bad input.
		/// </summary>
		public void GetSettings(out UserData user, out UserMailSettingsData settings, out MailboxForwardList forwards)
		{
			user = ViewState["user"] as UserData;
			settings = ViewState["settings"] as UserMailSettingsData;
			if (user == null)
			{
				if (txtUserName.Text.Trim().Length == 0)
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@UsernameRequired"));
				user = new UserData(new SecurityFlagsData(), "", txtUserName.Text.Trim(), Global.CurrentUser.domain, "");
				settings = new UserMailSettingsData();
				settings.UserContactInfo = new ContactData();
				EvbeDex.ZallaLio.Remoting.UserSettings defaults = ViewState["defaults"] as EvbeDex.ZallaLio.Remoting.UserSettings;
				if (defaults != null)
					Copy(defaults, settings);
			}
			user.fullName = txtFullName.Text.Trim();
			if (txtPassword.Text.Length > 0 || ViewState["user"] == null)
			{
				if (txtPassword.Text != txtConfirmPassword.Text || txtPassword.Text.Length == 0)
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@PasswordsDoNotMatch"));
				user.password = txtPassword.Text;
			}
			if (txtMaxMailboxSize.Enabled)
			{
				int size;
				if (!int.TryParse(txtMaxMailboxSize.Text, out size) || size < 0)
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@InvalidMailboxSize"));
				user.maxMailboxSize = size;
			}
			Read(settings);
			// the mail settings, saved after the user, carry the name and mailbox size too (as UpdateUser reads them)
			settings.maxSize = user.maxMailboxSize;
			if (settings.UserContactInfo != null)
			{
				settings.UserContactInfo.DisplayAs = user.fullName;
				settings.UserContactInfo.HideFromLdap = chkLdapOptOut.Checked;
			}
			string[] addresses = txtForwardList.Text.Split(new char[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < addresses.Length; i++)
			{
				addresses[i] = addresses[i].Trim();
				if (!Parser.VerifyEmail(addresses[i]))
					throw new UserInputException(ResourceManager.GetGlobalResourceString("@InvalidEmailAddress") + " " + addresses[i]);
			}
			forwards = new MailboxForwardList(addresses, chkDeleteOnForward.Checked, "medium");
		}

		/// <summary>The domain's defaults for new users</summary>
		public void GetSettings(out EvbeDex.ZallaLio.Remoting.UserSettings settings)
		{
			settings = (ViewState["defaults"] as EvbeDex.ZallaLio.Remoting.UserSettings) ?? new EvbeDex.ZallaLio.Remoting.UserSettings();
			settings.HideFromLdap = chkLdapOptOut.Checked;
			Read(settings);
		}

		/// <summary>The system's defaults</summary>
		public void GetSystemSettings(out GlobalMailSettingsData settings)
		{
			settings = (ViewState["global"] as GlobalMailSettingsData) ?? new GlobalMailSettingsData();
			Read(settings);
		}

		/// <summary>Shows the options the object has (by field name); hides the others with their rows</summary>
		private void Show(object source)
		{
			foreach (WebControl c in Options)
			{
				FieldInfo f = Field(source, c.ID);
				c.Parent.Parent.Visible = f != null;
				if (f == null || IsPostBack)
					continue;
				if (c is CheckBox)
					((CheckBox)c).Checked = (bool)f.GetValue(source);
				else
					((TextBox)c).Text = Convert.ToString(f.GetValue(source));
			}
		}

		/// <summary>Sets the fields of the object from the options shown; throws an InvalidInputException on a bad number</summary>
		private void Read(object target)
		{
			foreach (WebControl c in Options)
			{
				FieldInfo f = Field(target, c.ID);
				if (f == null || !c.Visible)
					continue;
				try
				{
					f.SetValue(target, c is CheckBox ? (object)((CheckBox)c).Checked : Convert.ChangeType(((TextBox)c).Text.Trim(), f.FieldType));
				}
				catch (FormatException)
				{
					throw new InvalidInputException(ResourceManager.GetGlobalResourceString("@InvalidNumber") + " " + c.ID);
				}
			}
		}

		/// <summary>The field an option stands for; the system's defaults name theirs "default..." (as UserSettingsHelper reads them)</summary>
		private static FieldInfo Field(object o, string id)
		{
			if (!(o is GlobalMailSettingsData))
				return o.GetType().GetField(id);
			if (id == "plusAddressingEnabled")
				id = "plusAddressingEnable";
			else if (id == "enablePopRetrieval")
				id = "userEnablePopRetrieval";
			return o.GetType().GetField("default" + char.ToUpperInvariant(id[0]) + id.Substring(1));
		}

		/// <summary>Copies the fields two objects share, by name and type</summary>
		private static void Copy(object from, object to)
		{
			foreach (FieldInfo f in from.GetType().GetFields())
			{
				FieldInfo t = to.GetType().GetField(f.Name);
				if (t != null && t.FieldType == f.FieldType && !t.IsInitOnly && !t.IsStatic)
					t.SetValue(to, f.GetValue(from));
			}
		}
	}
}
