using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
	/// <summary>
	/// One spam check of the global spam settings, opened from frmSpamAdministration's rows ("edit" is the fixed
	/// guid of a built-in check or the name of a lookup list; "add=true" adds a list) and from frmCustomHeader:
	/// its enabled states (filtering, SMTP blocking, outgoing blocking) and the weights it adds. Saving goes back
	/// to frmSpamAdministration when "ret=spamadmin".
	/// </summary>
	public class frmSpamLists : CustomPage
	{
		private const string CustomGuid = "f04bac30e3e5ffacb3405bcaa14ca440";
		private const string DecludeGuid = "aba7efea049046c7a11edf3ab67ca017";
		private const string SpamAssassinGuid = "ba9883267d0bcdfaa087f008a020398a";
		private const string BayesianGuid = "7f7911be7c7b4d5eb6ff3fcd72f138d2";
		private const string ReverseDNSGuid = "d4e28c6ac6e44bdd9b95362f7a206eaf";
		private const string SpfGuid = "a2caa1ea4fca4f318445f76ea6ab9a73";
		private const string DKGuid = "e5971a4af4f64a4cab5fb7f342c9291a";

		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected Label lblCheck;
		protected TextBox txtName;
		protected TextBox txtLookup;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkFiltering;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkBlocking;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkOutgoing;
		protected Table tblWeights;
		protected HyperLink lnkAddHeader;
		protected Table tblHeaders;

		private SpamSettingsData settings;
		/// <summary>The object holding the check's fields: the settings, their SPF or DomainKeys part, or a list.</summary>
		private object target;
		/// <summary>The check's enabled fields (filtering, SMTP blocking, outgoing blocking; null where it has none).</summary>
		private string[] flags;
		private string[] weights;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@SpamFiltering");
			CancelTextImageButton.NavigateURL = "frmSpamAdministration.aspx";
			settings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			string edit = Request.QueryString["edit"] ?? "";
			target = settings;
			weights = new string[0];
			switch (edit)
			{
				case DecludeGuid:
					lblCheck.Text = GlobalString("@Declude");
					flags = new string[] { "spamCheckDecludeEnabled", null, "spamCheckDecludeEnabledOut" };
					weights = new string[] { "spamCheckDecludeRecommendedWeight_Low", "spamCheckDecludeRecommendedWeight_Medium", "spamCheckDecludeRecommendedWeight_High" };
					break;
				case SpamAssassinGuid:
					lblCheck.Text = GlobalString("@SpamAssassin");
					flags = new string[] { "spamCheckSpamAssassinEnabled", null, "spamCheckSpamAssassinEnabledOut" };
					weights = new string[] { "spamCheckSpamAssassinRecommendedWeight_Low", "spamCheckSpamAssassinRecommendedWeight_Medium", "spamCheckSpamAssassinRecommendedWeight_High" };
					break;
				case BayesianGuid:
					lblCheck.Text = GlobalString("@BayesianFiltering");
					flags = new string[] { "spamCheckBayesianFilteringEnabled", null, "spamCheckOutBayesianFilteringEnabled" };
					weights = new string[] { "spamCheckBayesianFilteringWeight" };
					break;
				case ReverseDNSGuid:
					lblCheck.Text = GlobalString("@ReverseDNS");
					flags = new string[] { "spamCheckReverseDnsEnabled", "spamCheckReverseDnsSmtpEnabled", "spamCheckReverseDnsOutgoingSmtpEnabled" };
					weights = new string[] { "spamCheckReverseDnsWeight" };
					break;
				case SpfGuid:
					lblCheck.Text = GlobalString("@SPF");
					target = settings.spfSettings;
					flags = new string[] { "enabled", "smtpEnabled", "smtpOutEnabled" };
					weights = new string[] { "wtPass", "wtFail", "wtSoftFail", "wtNeutral", "wtNone", "wtNoRecord", "wtTempError", "wtPermError" };
					break;
				case DKGuid:
					lblCheck.Text = GlobalString("@DomainKeys");
					target = settings.dkSettings;
					flags = new string[] { "enabled", null, null };
					weights = new string[] { "wtPass", "wtFail", "wtNone" };
					break;
				case CustomGuid:
					lblCheck.Text = GlobalString("@CustomHeaders");
					flags = new string[] { "spamCheckCustomHeaders", null, "spamCheckOutCustomHeaders" };
					foreach (CustomHeaderRule rule in settings.customHeadersRules)
					{
						TableRow row = new TableRow();
						AddCell(row, "<a href=\"frmCustomHeader.aspx?edit=" + rule.Guid + "\">" + HttpUtility.HtmlEncode(rule.Header + ": " + rule.Value) + "</a>");
						AddCell(row, rule.Weight.ToString());
						AddCell(row, "<a href=\"frmCustomHeader.aspx?delete=" + rule.Guid + "\">" + GlobalString("@Delete") + "</a>");
						tblHeaders.Rows.Add(row);
					}
					break;
				default:
					// a lookup list of these settings, by name, or a new one
					target = Request.QueryString["add"] == "true" ? new SpamIp4rLookupData() : null;
					foreach (SpamIp4rLookupData l in settings.ip4rLookups)
						if (string.Compare(l.name, edit, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
							target = l;
					flags = new string[] { "enabled", "smtpEnabled", "smtpEnabledOut" };
					weights = new string[] { "weight" };
					break;
			}
			if (target == null)
				Response.Redirect("frmSpamAdministration.aspx");

			SpamIp4rLookupData list = target as SpamIp4rLookupData;
			txtName.Visible = txtLookup.Visible = list != null;
			lnkAddHeader.Visible = tblHeaders.Visible = edit == CustomGuid;
			CheckBox[] boxes = new CheckBox[] { chkFiltering, chkBlocking, chkOutgoing };
			for (int i = 0; i < boxes.Length; i++)
				boxes[i].Visible = flags[i] != null;
			foreach (string weight in weights)
			{
				TableRow row = new TableRow();
				AddCell(row, HttpUtility.HtmlEncode(PageString(weight)));
				AddCell(row, "<input type=\"text\" name=\"wt_" + weight + "\" value=\"" + Field(weight) + "\" />");
				tblWeights.Rows.Add(row);
			}
			if (!IsPostBack)
			{
				if (list != null)
				{
					txtName.Text = list.name;
					txtLookup.Text = list.domainLookup;
				}
				for (int i = 0; i < boxes.Length; i++)
					if (flags[i] != null)
						boxes[i].Checked = (bool)Field(flags[i]);
			}
		}

		private static void AddCell(TableRow row, string html)
		{
			TableCell cell = new TableCell();
			cell.Text = html;
			row.Cells.Add(cell);
		}

		private object Field(string name)
		{
			return target.GetType().GetField(name).GetValue(target);
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			try
			{
				CheckBox[] boxes = new CheckBox[] { chkFiltering, chkBlocking, chkOutgoing };
				for (int i = 0; i < boxes.Length; i++)
					if (flags[i] != null)
						target.GetType().GetField(flags[i]).SetValue(target, boxes[i].Checked);
				foreach (string weight in weights)
					target.GetType().GetField(weight).SetValue(target, int.Parse(Request.Form["wt_" + weight]));
			}
			catch (FormatException)
			{
				ResultFailure = GlobalString("@FailedToSaveSettings");
				return;
			}

			SpamIp4rLookupData list = target as SpamIp4rLookupData;
			if (list != null)
			{
				list.name = txtName.Text.Trim();
				list.domainLookup = txtLookup.Text.Trim();
			}
			if (list != null && Request.QueryString["add"] == "true")
				RemoteWrapper.AddSpamIp4rLookup(Global.CurrentUser, list);
			else
				RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, settings);
			Response.Redirect(Request.QueryString["ret"] == "spamadmin" ? "frmSpamAdministration.aspx" : Request.RawUrl);
		}
	}
}
