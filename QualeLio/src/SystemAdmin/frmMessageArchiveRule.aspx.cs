/*
 * Edits the message archive path and direction for one mail domain or, when the "domain" query
 * value is "all", for the global settings. With no "domain" query value, the user picks a domain
 * from a dropdown. With a named domain, the name is shown as a label. WorkingDomainName resolves
 * which of these applies. On the first request the page fills the domain and direction lists, then
 * loads values from the global settings or from the matching domain rule. On save the path is
 * checked remotely first. Then the global flags are written, or the domain's rule is updated or
 * appended and the whole rule array is sent back, and the page redirects to
 * frmMessageArchiving.aspx.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using EvbeDex.Licensing;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
	public class frmMessageArchiveRule : HelperClasses.CustomPage
	{
		#region Controls
		protected ButtonBarIcon SaveTextImageButton;
		protected ButtonBarIcon CancelTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel14;
		protected System.Web.UI.WebControls.DropDownList ddDomain;
		protected System.Web.UI.WebControls.Label lblDomain;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox txtArchivePath;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.DropDownList lstDirection;
		#endregion

		#region Private Properties

		private string domainQS = "";
		private bool retrievedDomainQS;
		/// <summary>
		/// Loaded lazily by DomainArchiveRules and kept for the rest of the request.
		/// SaveDomainArchiveSettings changes rule objects inside this array and then sends the
		/// array itself back.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.MessageArchiveRule[] domainArchiveRules;
		#endregion

		#region OnInit
		override protected void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.frmMessageArchiveRule_Load);
			base.OnInit(e);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the domain being worked with (if any)
		/// </summary>
		private string DomainFromQueryString
		{
			get
			{
				if (!retrievedDomainQS)
				{
					// This is null when the "domain" parameter is absent, and that null is what
					// switches the page into dropdown mode.
					domainQS = this.Request.QueryString["domain"];
				}
				return domainQS;
			}
		}

		/// <summary>
		/// Returns the domain found by query string or selected in list
		/// </summary>
		private string WorkingDomainName
		{
			get
			{
				// Both sources are trimmed and lowercased, so " Example.COM " becomes
				// "example.com".
				if (DomainFromQueryString == null)
					return ddDomain.SelectedValue.Trim().ToLowerInvariant();
				else
					return DomainFromQueryString.Trim().ToLowerInvariant();
			}
		}

		/// <summary>
		/// All the archive scenarios
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.MessageArchiveRule[] DomainArchiveRules
		{
			get
			{
				if (domainArchiveRules == null)
					domainArchiveRules = HelperClasses.RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser);
				return domainArchiveRules;
			}
		}
		#endregion

		#region Events and Functions

		private void frmMessageArchiveRule_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@MessageArchiving");

			// Lists and values are filled only on the first request. On postback the posted
			// selections are kept for the save handler.
			if (!this.IsPostBack)
			{
				FillLists();

				SetValues();
			}
		}

		private void FillLists()
		{
			ddDomain.Items.Clear();

			DomainData[] domains = HelperClasses.RemoteWrapper.ListDomains(Global.CurrentUser);

			ArrayList al = new ArrayList(domains);
			// ArrayList.Sort uses DomainData's default comparison to order the dropdown.
			al.Sort();

			foreach (DomainData domain in al)
				ddDomain.Items.Add(domain.name);

			lstDirection.Items.Clear();

			string domainName = WorkingDomainName;

			// The "None" option is offered only in "all" mode, so a single domain's rule can only
			// be set to a direction that archives something.
			if (DomainFromQueryString != null && DomainFromQueryString == "all")
				lstDirection.Items.Add(new ListItem(GlobalString("@None"), "None"));

			lstDirection.Items.Add(new ListItem(this.PageString("IncomingAndOutgoing"), "IncomingAndOutgoing"));
			lstDirection.Items.Add(new ListItem(this.PageString("IncomingMessages"), "Incoming"));
			lstDirection.Items.Add(new ListItem(this.PageString("OutgoingMessages"), "Outgoing"));
		}

		private void SetValues()
		{
			// Exactly one of the dropdown and the label is shown, depending on whether the query
			// named a domain.
			if (DomainFromQueryString == null)
			{
				ddDomain.Visible = true;
				lblDomain.Visible = false;
			}
			else
			{
				ddDomain.Visible = false;
				lblDomain.Visible = true;
			}

			if (lblDomain.Visible == true)
			{
				if (DomainFromQueryString == "all")
					lblDomain.Text = GlobalString("@AllDomains");
				else
					lblDomain.Text = HttpUtility.HtmlEncode(DomainFromQueryString);
			}

			string domainName = WorkingDomainName;

			// An empty name, for example from an empty dropdown, leaves the path and direction at
			// their defaults.
			if (domainName.Length > 0)
			{
				if (domainName == "all")
				{
					GlobalMailSettingsData globalSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

					txtArchivePath.Text = globalSettings.archivePath;

					// The two global flags map to one option. If both are false, "None" is
					// selected, which exists only in this "all" mode.
					if (globalSettings.archiveAllIncomingMessages == true && globalSettings.archiveAllOutgoingMessages == true)
						lstDirection.SelectedValue = "IncomingAndOutgoing";
					else if (globalSettings.archiveAllIncomingMessages == true)
						lstDirection.SelectedValue = "Incoming";
					else if (globalSettings.archiveAllOutgoingMessages == true)
						lstDirection.SelectedValue = "Outgoing";
					else
						lstDirection.SelectedValue = "None";
				}
				else
				{
					// If the domain has no rule yet, the fields keep their defaults, and saving
					// will create a new rule.
					EvbeDex.ZallaLio.Remoting.MessageArchiveRule rule = GetMessageArchiveRule(domainName);

					if (rule != null)
					{
						txtArchivePath.Text = rule.archivePath;

						// A rule with both flags false matches no branch, so the list keeps its
						// first item selected.
						if (rule.incoming == true && rule.outgoing == true)
							lstDirection.SelectedValue = "IncomingAndOutgoing";
						else if (rule.incoming == true)
							lstDirection.SelectedValue = "Incoming";
						else if (rule.outgoing == true)
							lstDirection.SelectedValue = "Outgoing";
					}
				}
			}
		}

		private EvbeDex.ZallaLio.Remoting.MessageArchiveRule GetMessageArchiveRule(string domainName)
		{
			// Rule domains are trimmed and lowercased the same way, so the match ignores case and
			// surrounding spaces.
			domainName = domainName.Trim().ToLowerInvariant();

			foreach (EvbeDex.ZallaLio.Remoting.MessageArchiveRule rule in DomainArchiveRules)
				if (rule.domain.Trim().ToLowerInvariant() == domainName)
					return rule;

			return null;
		}

		public void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			bool isSuccessful = false;

			// The path is checked for both the global and the domain branch. A failed check has
			// already set ResultFailure and skips saving.
			if (VerifyPath() == true)
			{
				string domainName = WorkingDomainName;
				if (domainName == "all")
					isSuccessful = SaveGlobalArchiveSettings();
				else
					isSuccessful = SaveDomainArchiveSettings(domainName);
			}

			// The page redirects only on success, so failures stay on this page with their
			// ResultFailure message.
			if (isSuccessful == true)
				this.Response.Redirect("frmMessageArchiving.aspx");
		}

		private bool VerifyPath()
		{
			string path = txtArchivePath.Text.Trim();

			if (HelperClasses.RemoteWrapper.VerifyPath(Global.CurrentUser, path) == false)
			{
				ResultFailure = PageString("ERROR_InvalidPath");
				return false;
			}

			return true;
		}

		private bool SaveGlobalArchiveSettings()
		{
			EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData globalSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			EvbeDex.ZallaLio.Remoting.MessageArchiveRule rule = new EvbeDex.ZallaLio.Remoting.MessageArchiveRule();
			// This temporary rule only turns the dropdown value into the two flags copied below;
			// it is never saved.
			SetArchiveRuleDirection(rule, lstDirection.SelectedValue);

			globalSettings.archiveAllIncomingMessages = rule.incoming;
			globalSettings.archiveAllOutgoingMessages = rule.outgoing;

			globalSettings.archivePath = txtArchivePath.Text;

			HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalSettings);

			return true;
		}

		private bool SaveDomainArchiveSettings(string domainName)
		{
			if (domainName.Length == 0)
			{
				ResultFailure = PageString("ERROR_DomainDoesNotExist");
				return false;
			}

			try
			{
				// GetDomain is used only as an existence check: any exception is treated as an
				// unknown domain.
				HelperClasses.RemoteWrapper.GetDomain(Global.CurrentUser, domainName);
			}
			catch
			{
				ResultFailure = PageString("ERROR_DomainDoesNotExist");
				return false;
			}
			
			EvbeDex.ZallaLio.Remoting.MessageArchiveRule rule = GetMessageArchiveRule(domainName);

			if (rule != null)
			{
				// The rule is an element of the cached DomainArchiveRules array, so changing it
				// and sending that array back stores the edit.
				SetArchiveRuleDirection(rule, lstDirection.SelectedValue);

				rule.archivePath = txtArchivePath.Text;

				HelperClasses.RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, DomainArchiveRules);
			}
			else
			{
				// A new rule is added to a copy of the array. ToArray with the element type
				// produces the typed array the remote call expects.
				ArrayList ruleList = new ArrayList(DomainArchiveRules);

				rule = new EvbeDex.ZallaLio.Remoting.MessageArchiveRule();
				rule.domain = domainName;
				rule.archivePath = txtArchivePath.Text;
				SetArchiveRuleDirection(rule, lstDirection.SelectedValue);
				ruleList.Add(rule);

				EvbeDex.ZallaLio.Remoting.MessageArchiveRule[] newRuleList = (EvbeDex.ZallaLio.Remoting.MessageArchiveRule[])ruleList.ToArray(typeof(EvbeDex.ZallaLio.Remoting.MessageArchiveRule));

				HelperClasses.RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, newRuleList);
			}

			return true;
		}

		/// <summary>
		/// Sets an archive rule direction from its string value
		/// </summary>
		/// <param name="archiveRule">Rule being processed</param>
		/// <param name="directionStr">String value of the direction</param>
		protected void SetArchiveRuleDirection(EvbeDex.ZallaLio.Remoting.MessageArchiveRule archiveRule, string directionStr)
		{
			// The match ignores case. "none" and any unrecognized value both clear both flags.
			switch (directionStr.ToLowerInvariant())
			{
				case "incomingandoutgoing":
					archiveRule.incoming = true;
					archiveRule.outgoing = true;
					break;
				case "incoming":
					archiveRule.incoming = true;
					archiveRule.outgoing = false;
					break;
				case "outgoing":
					archiveRule.incoming = false;
					archiveRule.outgoing = true;
					break;
				case "none":
					archiveRule.incoming = false;
					archiveRule.outgoing = false;
					break;
				default:
					archiveRule.incoming = false;
					archiveRule.outgoing = false;
					break;
			}
		}

		#endregion
	}
}
