/*
 * Lets the signed-in user view and edit their own contact details. On the first request, the
 * contact control is filled from the user's remote mail settings. On save, the edited data is
 * checked and written back into those settings. The user's entry in the domain address list cache
 * is then updated or added, so both stores carry the same name, display name, hidden flag and
 * guid.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;

namespace QualeLio.Main
{
	public class frmMyInfo : CustomPage
	{
		#region Protected Variables
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected QualeLio.UserControls.ContactInfo wucContactInfo;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab5;
		protected Telerik.WebControls.Tab Tab4;
		#endregion
		#region Private Variables
		#endregion
		#region Private Properties
		#endregion
		#region Private Functions

		/// <summary>
		/// The handlers are attached before base.OnInit runs, and the tab strip is handed to the
		/// contact control after it.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			btnSave.Click += new EventHandler(btnSave_Click);
			Load += new EventHandler(frmMyInfo_Load);

			base.OnInit (e);
			wucContactInfo.TabStrip = TabStrip;
		}

		private void frmMyInfo_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@AccountProfile");

			// Only the first request loads stored data, so on a postback the control keeps the
			// values the user typed.
			if (!IsPostBack)
			{
				wucContactInfo.ValidateEmailAddress = false;
				wucContactInfo.ShowEmailAddressAsSecondary = true;
				wucContactInfo.PrimaryEmailAddress = Global.CurrentUser.EmailAddress;

				wucContactInfo.ContactData = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).UserContactInfo;
				wucContactInfo.HideCategories();
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			ContactData data;
			// Reading ContactData validates the input and throws UserInputException, whose message
			// is shown to the user and stops the save.
			try	{ data = wucContactInfo.ContactData; }
			catch (UserInputException ex)
			{
				ResultFailure = ex.Message;
				return;
			}
	
			// verify date is saveable
			if (data.birthDate.Length >= 1)
			{
				// A non-empty birth date must parse with the invariant culture before anything is
				// saved.
				try	{ DateTime.Parse(data.birthDate, CultureInfo.InvariantCulture); }
				catch
				{
					ResultFailure = PageString("ValidDate");
					return;
				}
			}

			// save the contact
			UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// Settings are fetched again, and HideFromLdap is copied from the stored contact, so
			// the value coming from the control is replaced before saving.
			data.HideFromLdap = settings.UserContactInfo.HideFromLdap;
			settings.UserContactInfo = data; 
			RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, settings);

			// update gal
			GALCache cache = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
			UserData currUser = Global.CurrentUser;

			// userFound stays true only when no entry's email matches the user's address. Every
			// matching entry is updated, and when there is no match a new entry is appended.
			bool userFound = true;
			foreach (GALUser user in cache.RawUserList)
			{
				if (user.email == currUser.EmailAddress)
				{
					user.FullName = data.fullName;
					user.DisplayAs = data.DisplayAs;
					user.HideFromLdap = data.HideFromLdap;
					user.guid = data.guid;
					userFound = false;
				}
			}

			if (userFound)
			{
				GALUser newUser = new GALUser(data.DisplayAs, currUser.EmailAddress);
				newUser.guid = data.guid;
				newUser.FullName = data.fullName;
				newUser.HideFromLdap = data.HideFromLdap;
				cache.RawUserList.Add(newUser);
			}
			// The modified cache is written back as a whole.
			RemoteWrapper.SetGAL(currUser, currUser.domain, cache);

			ResultSuccess = GlobalString("@SettingsSaved");
		}

		#endregion
	}
}
