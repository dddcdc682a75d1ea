/*
 * Manages the custom header rules held in the global spam settings: page load handles a `delete`
 * query value or pre-fills the form for an `edit` value, and the save button updates or adds a
 * rule. Both the delete and save paths write the whole settings object back through the remote
 * wrapper and redirect to the spam lists page. The settings are fetched at most once per request
 * and cached in a field, so every change applies to that one fetched instance.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;

namespace QualeLio.SystemAdmin
{
	public class frmCustomHeader : QualeLio.HelperClasses.CustomPage
	{
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.frmCustomHeader_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// Sent as the `edit` value on every redirect back to the spam lists page.
		/// </summary>
		private const string CustomGuid = "f04bac30e3e5ffacb3405bcaa14ca440";

		private EvbeDex.ZallaLio.Remoting.SpamSettingsData globalSpamSettings;
		/// <summary>
		/// Lazily fetches the settings, so later reads in the same request return and change the
		/// same object.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.SpamSettingsData GlobalSpamSettings
		{
			get
			{
				if (globalSpamSettings == null)
				{
					globalSpamSettings = QualeLio.HelperClasses.RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
				}
				return globalSpamSettings;
			}
		}

		private void frmCustomHeader_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@CustomHeaders");
			// Fields are filled only on the first request, so a save postback reads the user's
			// edits rather than the stored values.
			if (!IsPostBack)
			{
				if (Request.QueryString["delete"] != null && Request.QueryString["delete"] != "")
				{
					string guid = Request.QueryString["delete"];
					foreach (CustomHeaderRule ca in GlobalSpamSettings.customHeadersRules)
					{
						if (ca.Guid == guid)
						{
							SpamSettingsData sd = GlobalSpamSettings;
							// Returning right after the removal stops the loop from enumerating
							// the changed collection.
							sd.customHeadersRules.Remove(ca);
							QualeLio.HelperClasses.RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, sd);
							Response.Redirect("frmSpamLists.aspx?edit=" + CustomGuid);
							return;
						}
					}
				}
				if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
				{
					string guid = Request.QueryString["edit"];
					foreach (CustomHeaderRule ca in GlobalSpamSettings.customHeadersRules)
					{
						if (ca.Guid == guid)
						{
							txtHeader.Text = ca.Header;
							txtValue.Text = ca.Value;
							txtWeight.Text = ca.Weight.ToString();
							return;
						}
					}
				}
			}
		}

		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtHeader;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtValue;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtWeight;

		/// <summary>
		/// Without an `edit` value a new rule is added; with one, every rule whose Guid matches is
		/// updated and no break is taken. If none match, nothing changes but the settings are still
		/// saved.
		/// </summary>
		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{

			SpamSettingsData sd = GlobalSpamSettings;
			if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
			{
				string guid = Request.QueryString["edit"];
				foreach (CustomHeaderRule ca in sd.customHeadersRules)
				{
					if (ca.Guid == guid)
					{
						ca.Header = txtHeader.Text;
						ca.Value = txtValue.Text;
						try
						{
							ca.Weight = int.Parse(txtWeight.Text);
						}
						catch
						{
							// Any unparsable weight becomes 0: "abc" or an empty box gives 0.
							ca.Weight = 0;
						}
					}
				}
			}
			else
			{
				CustomHeaderRule ca = new CustomHeaderRule();
				ca.Header = txtHeader.Text;
				ca.Value = txtValue.Text;
				try
				{
					ca.Weight = int.Parse(txtWeight.Text);
				}
				catch
				{
					ca.Weight = 0;
				}
				// The `n` format gives 32 hex digits with no hyphens, in the same form as the
				// `edit` values.
				ca.Guid = Guid.NewGuid().ToString("n");
				sd.customHeadersRules.Add(ca);
			}
			QualeLio.HelperClasses.RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, sd);
			Response.Redirect("frmSpamLists.aspx?edit=" + CustomGuid);
		}
	}
}
