using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using EvbeDex.Events;
using EvbeDex.Web;
using QualeLio.HelperClasses;

namespace QualeLio.Main.Alerts
{
	/// <summary>
	/// Adds an action to the event hook named by "eventGuid", or edits its action named by "actionGuid": the action
	/// (as the service registers it by name) and its inputs. Saving stores the whole hook again, as frmAlert does,
	/// and goes back to frmAlert on the actions tab ("fromAction").
	/// </summary>
	public class frmAlertAction : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
		protected DropDownList ddActionType;
		protected Table InputsTable;

		/// <summary>
		/// The actions the service runs, each with its inputs: key, whether the user fills it in, and whether it
		/// is a text area. Hidden inputs hold the hook's owner.
		/// </summary>
		private static readonly string[][] Actions = new string[][]
		{
			new string[] { "email", "emailfrom", "emailto", "emailsubject", "emailbody*" },
			new string[] { "alert", "alertprofileguid", "alertowner-", "alertfrom", "alertsubject", "alertbody*", "alertshortbody" },
			new string[] { "alertuser", "alertfrom", "alertsubject", "alertbody*", "alertshortbody" },
			new string[] { "trustedsender", "owner-", "addaddress" },
			new string[] { "commandline", "process", "arguments" },
		};

		private EventHook hook;
		private string queryStringText = "";
		private string prefix = "";

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.ddActionType.AutoPostBack = true;
			base.OnInit(e);
		}

		private bool SystemOwner
		{
			get { return hook.Owner == ""; }
		}

		private bool DomainOwner
		{
			get { return hook.Owner != "" && !hook.Owner.Contains("@"); }
		}

		/// <summary>
		/// Whether the hook's owner may use the action: a command line only for the system, trusted senders only
		/// for a user, alerting the event's user only above user level.
		/// </summary>
		private bool Offered(string name)
		{
			if (name == "commandline")
				return SystemOwner;
			if (name == "trustedsender")
				return !SystemOwner && !DomainOwner;
			if (name == "alertuser")
				return SystemOwner || DomainOwner;
			return true;
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@Events");
			string level = Request.QueryString["level"] ?? "user";
			queryStringText = "?level=" + level;
			if (!string.IsNullOrEmpty(Request.QueryString["bygroup"]))
				queryStringText += "&bygroup=" + Request.QueryString["bygroup"];
			if (!string.IsNullOrEmpty(Request.QueryString["bycat"]))
				queryStringText += "&bycat=" + Request.QueryString["bycat"];
			btnCancel.NavigateURL = "frmAlert.aspx" + queryStringText + "&edit=" + Request.QueryString["eventGuid"] + "&fromAction=true";
			prefix = ddActionType.UniqueID.Substring(0, ddActionType.UniqueID.IndexOf(ddActionType.ID));

			hook = RemoteWrapper.GetEventHookByGuid(Global.CurrentUser, Request.QueryString["eventGuid"]);
			if (hook == null)
			{
				ResultFailure = PageString("ErrorSaving");
				btnSave.Visible = false;
				return;
			}

			EventAction existing = FindAction(hook.GetActionsClone());
			if (!IsPostBack)
			{
				foreach (string[] action in Actions)
				{
					if (Offered(action[0]))
						ddActionType.Items.Add(new ListItem(GlobalString("@EventAction_" + action[0]), action[0]));
				}
				if (existing != null && ddActionType.Items.FindByValue(existing.ActionName) != null)
					ddActionType.SelectedValue = existing.ActionName;
			}
			BuildInputs(existing);
		}

		private EventAction FindAction(List<EventAction> actions)
		{
			foreach (EventAction a in actions)
			{
				if (a.Guid == Request.QueryString["actionGuid"])
					return a;
			}
			return null;
		}

		private string[] SelectedAction
		{
			get
			{
				foreach (string[] action in Actions)
				{
					if (action[0] == ddActionType.SelectedValue)
						return action;
				}
				return Actions[0];
			}
		}

		/// <summary>
		/// A row a visible input of the chosen action: the posted value, else the saved one.
		/// </summary>
		private void BuildInputs(EventAction existing)
		{
			string[] action = SelectedAction;
			for (int i = 1; i < action.Length; i++)
			{
				string key = action[i].TrimEnd('*', '-');
				if (action[i].EndsWith("-"))
					continue;
				string value = Request.Form[prefix + "input_" + key];
				if (value == null && existing != null && existing.ActionName == action[0])
					value = ActionInput.GetValue(existing.Inputs, key);

				WebControl input;
				if (key == "alertprofileguid")
				{
					DropDownList profiles = new DropDownList();
					foreach (AlertProfile p in GetProfiles())
						profiles.Items.Add(new ListItem(p.Name, p.Uid));
					if (!string.IsNullOrEmpty(value) && profiles.Items.FindByValue(value) != null)
						profiles.SelectedValue = value;
					input = profiles;
				}
				else
				{
					TextBox box = new TextBox();
					box.Text = value ?? "";
					box.Columns = 80;
					if (action[i].EndsWith("*"))
					{
						box.TextMode = TextBoxMode.MultiLine;
						box.Rows = 4;
					}
					input = box;
				}
				input.ID = "input_" + key;

				TableRow row = new TableRow();
				TableCell label = new TableCell();
				label.CssClass = "SettingsLabel";
				label.Text = GlobalString("@EventAction_" + key);
				row.Cells.Add(label);
				TableCell cell = new TableCell();
				cell.CssClass = "SettingsSetting";
				cell.Controls.Add(input);
				row.Cells.Add(cell);
				InputsTable.Rows.Add(row);
			}
		}

		private List<AlertProfile> GetProfiles()
		{
			if (SystemOwner)
				return RemoteWrapper.GetSystemAlertProfiles(Global.CurrentUser);
			if (DomainOwner)
				return RemoteWrapper.GetDomainAlertProfiles(Global.CurrentUser, hook.Owner);
			return RemoteWrapper.GetUserAlertProfiles(Global.CurrentUser, hook.Owner);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (hook == null)
				return;
			List<EventAction> actions = hook.GetActionsClone();
			EventAction action = FindAction(actions);
			if (action == null)
			{
				action = new EventAction();
				actions.Add(action);
			}

			string[] chosen = SelectedAction;
			action.ActionName = chosen[0];
			action.NameResourceId = "@EventAction_" + chosen[0];
			action.Inputs = new List<ActionInput>();
			for (int i = 1; i < chosen.Length; i++)
			{
				string key = chosen[i].TrimEnd('*', '-');
				bool hidden = chosen[i].EndsWith("-");
				ActionInput input = new ActionInput(key, hidden ? hook.Owner : (Request.Form[prefix + "input_" + key] ?? ""));
				input.DescriptionResourceId = "@EventAction_" + key;
				input.Hidden = hidden;
				action.Inputs.Add(input);
			}

			// Saved the way frmAlert saves a hook: removed, then added again under the same guid
			hook.SetActions(actions);
			RemoteWrapper.RemoveEventHook(Global.CurrentUser, hook.Guid);
			RemoteWrapper.AddEventHook(Global.CurrentUser, hook);
			Response.Redirect("frmAlert.aspx" + queryStringText + "&edit=" + hook.Guid + "&fromAction=true");
		}
	}
}
