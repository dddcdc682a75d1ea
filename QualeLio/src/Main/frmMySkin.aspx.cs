/*
 * Lets the current user choose a skin from a domain-default entry or any folder found under the
 * physical skin path. On first load the list is filled and preselected from the user's mail
 * settings. Saving writes the choice back to those settings, keeps it in a cookie for ten days,
 * clears the session theme and redirects to this page so the new skin is used.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.UserControls;
using EvbeDex;

namespace QualeLio.Main
{
	/// <summary>
	/// Summary description for frmMySkin.
	/// </summary>
	public class frmMySkin : CustomPage
	{
		#region Page modifications
		protected SkinTextImageButton SaveTextImageButton;
		protected HtmlTable tblSkinning;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected DropDownList lstSkins;
		#endregion
		private EvbeDex.ZallaLio.Remoting.UserMailSettingsData userMailSettings;
		/// <summary>
		/// Fetched through RemoteWrapper on first access and cached in the field, so one request
		/// fetches the settings at most once.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.UserMailSettingsData UserMailSettings
		{
			get
			{
				if(userMailSettings == null)
					userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); 

				return userMailSettings;
			}
		}
		protected override void OnInit(EventArgs e)
		{
			this.Load +=new EventHandler(frmSkins_Load);
			base.OnInit(e);
		}

		private void frmSkins_Load(object sender, EventArgs e) 
		{
			SetLinks();

			if(!IsPostBack)
			{
				LoadSkins();
			}
		}

		#region Load Skins
		private void LoadSkins()
		{
			lstSkins.Items.Add(new ListItem("Use Domain Default", "Use Domain Default"));

			string[] dirs = System.IO.Directory.GetDirectories(EvbeDex.Web.WebPath.PhysicalSkinPath);

			int lastSlash;
			string sdirName;

			foreach(string dirName in dirs)
			{
				// Keeps only the last path segment and accepts either slash, so both C:\skins\Blue
				// and /skins/Blue give Blue.
				lastSlash = dirName.LastIndexOfAny(new char[] { '\\', '/' });
				sdirName = dirName.Substring(lastSlash + 1);

				lstSkins.Items.Add(new ListItem(sdirName, sdirName));
			}

			foreach(ListItem li in lstSkins.Items)
			{
				// If the saved skin matches no entry, nothing is selected here and the list shows
				// its first item, the domain default.
				if(li.Text == UserMailSettings.defaultSkin)
				{
					lstSkins.SelectedValue = li.Text;
					break;
				}
			}
		}
		#endregion

		#region Set Links
		private void SetLinks()
		{
		}
		#endregion

		#region Event Handlers
		protected void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			UserMailSettings.defaultSkin = lstSkins.SelectedItem.Text;
			RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserMailSettings);
			HttpCookie skinCookie = new HttpCookie("SMSkin", lstSkins.SelectedItem.Value);
			skinCookie.Expires = System.DateTime.Now.AddDays(10);
			Response.Cookies.Add(skinCookie);

			// make sure we're definitely using a new skin next time through
			Session["Theme"] = null;

			Response.Redirect("frmMySkin.aspx");
		}
		#endregion
	}
}
