/*
 * Edits one event alert hook: a named rule that links an event type to a set of conditions and a
 * list of actions, at user, domain or system level as chosen by the query string. Page_Load reads
 * the level, the edit guid and the list filters, fills the group and category lists on first load,
 * and either prepares a new hook or loads the stored one. Picking a category or event type
 * rebuilds the condition rows in code, and their posted values are read back from Request.Form
 * under the naming prefix taken from txtHookName. Save builds a new hook from the form, removes
 * any stored hook with the same guid and adds the new one; the save, add-action and delete buttons
 * then redirect with the same level, group and category query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Events;
using Telerik.WebControls;

namespace QualeLio.Main.Alerts
{
    public class frmAlert : CustomPage
    {
        #region "Declarations"

        /// <summary>
        /// Guid of the hook being edited, from the "edit" query value; Save replaces it with the
        /// stored hook's guid, so a new hook's freshly generated guid is available to the redirect
        /// that follows.
        /// </summary>
        private string editGuid = "";

        /// <summary>
        /// Query string carried to every redirect and link, built in SetFlagsFromQuery, e.g.
        /// "?level=domain&amp;bygroup=G&amp;bycat=C"; later parts are appended with "&amp;" because
        /// it always starts with "?level=".
        /// </summary>
        private string queryStringText = "";

        /// <summary>
        /// Client-side id prefix of txtHookName's naming container, used to build element ids for
        /// the CheckCondition script calls.
        /// </summary>
        private string prefixClient = "";

        /// <summary>
        /// Server-side UniqueID prefix of txtHookName's naming container; dynamic condition
        /// controls are looked up in Request.Form as this prefix plus their own ID.
        /// </summary>
        private string prefix = "";

        /// <summary>
        /// True only when the query asks for domain level and the current user is a domain admin.
        /// </summary>
        private bool domainLevel;

        /// <summary>
        /// True only when the query asks for system level and an admin is signed in.
        /// </summary>
        private bool systemLevel;

        /// <summary>
        /// True when an "edit" guid was given; it decides whether the stored hook is loaded,
        /// whether actions are shown and whether the old hook is removed on save.
        /// </summary>
        private bool editMode;

        /// <summary>
        /// When true, condition builders ignore posted values and use prefill values for the newly
        /// chosen event; it is set on first load and by both list-change handlers.
        /// </summary>
        private bool eventTypeChanged;

        private EventHook editHook;

        private Event editEvent;

        /// <summary>
        /// JavaScript lines collected while condition dropdowns are built and registered once as a
        /// startup script in OnPreRender.
        /// </summary>
        private string scriptsToRun = "";

        protected ButtonBarIcon btnSave;
        protected HtmlGenericControl GridButtons;
        protected ButtonBarIcon btnAdd;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected ButtonBarIcon btnCancel;
        protected RadTabStrip TabStrip;
        protected Tab Tab1;
        protected Tab Tab2;
        protected RadMultiPage MP1;
        protected PageView OptionsTab;
        protected HtmlTable Table1;
        protected GlobalizedLabel GlobalizedLabel1;
        protected TextBox txtHookName;
        protected GlobalizedLabel GlobalizedLabel2;
        protected DropDownList ddEventGroup;
        protected HtmlTableRow trCategory;
        protected GlobalizedLabel GlobalizedLabel3;
        protected DropDownList ddEventCategory;
        protected HtmlTableRow trType;
        protected GlobalizedLabel GlobalizedLabel4;
        protected UpdatePanel EventTypeUpdate;
        protected DropDownList ddEventType;
        protected HtmlTableRow trEventTypeLabel;
        protected GlobalizedLabel GlobalizedLabel5;
        protected Label lblEventType;
        protected UpdatePanel UpdatePanel1;
        protected Table OptionsTable;
        protected Table ConditionsTable;
        protected GlobalizedCheckbox enabled_timeofday;
        protected DropDownList conditiontype_timeofday;
        protected RadTimePicker condition_timeofday;
        protected GlobalizedLabel GlobalizedLabel7;
        protected RadTimePicker condition2_timeofday;
        protected PageView ActionsTab;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel2;
        protected HyperGrid HyperGrid1;
        #endregion

        #region Event Handlers
        protected override void OnInit(EventArgs e)
        {
            this.ddEventCategory.SelectedIndexChanged += new EventHandler(this.ddEventCategory_SelectedIndexChanged);
            this.ddEventType.SelectedIndexChanged += new EventHandler(this.ddEventType_SelectedIndexChanged);
            // Category changes post back at once so the type list and condition rows can be
            // rebuilt in the change handler.
            this.ddEventCategory.AutoPostBack = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // The prefix is the part of UniqueID before the control's own ID, e.g.
            // "ctl00$Main$txtHookName" gives "ctl00$Main$"; it is computed again in
            // SetFlagsFromQuery.
            this.prefix = this.txtHookName.UniqueID.Substring(0, this.txtHookName.UniqueID.IndexOf(this.txtHookName.ID));
            this.prefixClient = this.txtHookName.ClientID.Substring(0, this.txtHookName.ClientID.IndexOf(this.txtHookName.ID));
            base.OnInit(e);
        }

        /// <summary>
        /// Registers the collected condition scripts and picks which tab is shown.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after the change handlers and Save have built the condition rows, so every
            // CheckCondition call added during those builds is included.
            if (!string.IsNullOrEmpty(this.scriptsToRun))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "conditionScripts", this.scriptsToRun, true);
            }

            // When coming back from an action, show the actions tab
            if (!this.IsPostBack && !string.IsNullOrEmpty(this.Request.QueryString["fromAction"]))
            {
                this.TabStrip.SelectedIndex = 1;
                this.MP1.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// On every request the level and edit state come from the query string; the lists and
        /// condition rows are filled only on first load, while on postbacks the change handlers and
        /// Save rebuild what they need.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Events");
            // Ties the grid's context menu to the edit and delete buttons.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            // Must run before the setup calls below, which depend on the level flags, editHook and
            // editEvent it sets.
            SetFlagsFromQuery();
            RadHelper.Setup(this.TabStrip, this.MP1, this.Page);
            if (!IsPostBack)
            {
                // Cancel returns to the list page with the same level and filters.
                btnCancel.NavigateURL = "frmAlerts.aspx" + this.queryStringText;
                this.SetupCommon();
                if (this.editMode == false)
                {
                    this.SetupNewAlert();
                }
                else
                {
                    // An existing hook keeps its event type, so the category and type pickers are
                    // hidden and the event name is shown as a label.
                    this.trType.Visible = false;
                    this.trCategory.Visible = false;
                    this.trEventTypeLabel.Visible = true;
                    this.lblEventType.Text = GlobalString(this.editEvent.NameResourceId);
                    this.SetupEdit();
                }
            }
        }
        
        /// <summary>
        /// Deletes the actions whose guids are checked in the grid, saves the hook, then reloads
        /// this page in edit mode with fromAction so the actions tab stays open.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Two separate clones are taken: one is scanned for matches while removals are made on
            // the other.
            List<EventAction> actions = this.editHook.GetActionsClone();

            foreach (EventAction action in this.editHook.GetActionsClone())
            {
                foreach (string guid in this.HyperGrid1.CheckedRows)
                {
                    if (action.Guid == guid)
                    {
                        actions.Remove(action);
                        break;
                    }
                }
            }

            // The changed list is set on editHook, which Save copies from in edit mode before
            // storing the hook again.
            this.editHook.SetActions(actions);
            this.Save();

            // The redirect happens whatever Save returns.
            Response.Redirect("frmAlert.aspx" + this.queryStringText + "&edit=" + this.editGuid + "&fromAction=true");
        }

        /// <summary>
        /// Save the event and go to a new action
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Save sets editGuid to the stored hook's guid, so a new hook is saved first and its
            // guid then passed as eventGuid to the action page.
            if (this.Save())
            {
                Response.Redirect("frmAlertAction.aspx" + this.queryStringText + "&eventGuid=" + this.editGuid);
            }
        }

        /// <summary>
        /// Save the event and go back to the main list page
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (this.Save())
            {
                // Returns to the list with the same level, group and category filters.
                Response.Redirect("frmAlerts.aspx" + this.queryStringText);
            }
        }
        #endregion

        /// <summary>
        /// Builds a new hook from the form and stores it; returns false and sets ResultFailure when
        /// the name is empty or the event cannot be found, in which case nothing is stored.
        /// </summary>
        private bool Save()
        {
            // Rebuilds the condition rows for the selected type before anything is read.
            this.SetupEvent();

            if (string.IsNullOrEmpty(this.txtHookName.Text))
            {
                this.ResultFailure = this.PageString("ErrorNoName");
                return false;
            }

            // In edit mode the type list is hidden, so the event guid comes from the stored event
            // rather than the dropdown.
            string guid;
            if (this.editMode)
            {
                guid = this.editEvent.Guid;
            }
            else
            {
                guid = ddEventType.SelectedValue;
            }

            Event evt = this.GetEventByGuid(guid);

            if (evt == null)
            {
                this.ResultFailure = this.PageString("ErrorSaving");
                return false;
            }

            // A new hook starts with no actions; an edited hook keeps a copy of its stored
            // actions.
            List<EventAction> actions = new List<EventAction>();
            if (this.editMode)
            {
                actions = this.editHook.GetActionsClone();
            }

            List<EventCondition> conditions = new List<EventCondition>();

            // The time-of-day condition uses fixed controls from the markup, not dynamic rows, and
            // is saved under the key "eventoccured" with the two times as tick counts.
            if (this.enabled_timeofday.Checked)
            {
                // An empty picker falls back to the user's current local time.
                DateTime fromTime = (this.condition_timeofday.SelectedDate != null)
                                        ? this.condition_timeofday.SelectedDate.Value
                                        : UserInformation.GetUsersLocalTime();
                DateTime toTime = (this.condition2_timeofday.SelectedDate != null)
                                      ? this.condition2_timeofday.SelectedDate.Value
                                      : UserInformation.GetUsersLocalTime();

                // A start later than the end is kept in its order: the window runs overnight, so
                // 22:00 to 06:00 is saved as such (the condition reads it as passing midnight).

                // we need to convert the local times back to utc.
                DateTime fromDateTime = fromTime.Subtract(UserInformation.GetUserTimeZoneBias(fromTime));
                DateTime toDateTime = toTime.Subtract(UserInformation.GetUserTimeZoneBias(toTime));

                // Only the time of day is kept; the date part is dropped.
                TimeSpan fromTimeSpan = fromDateTime.TimeOfDay;
                TimeSpan toTimeSpan = toDateTime.TimeOfDay;

                // Example: with a UTC+2 bias, 09:00 local becomes 07:00 UTC, saved as 252000000000
                // ticks (7 hours at 36,000,000,000 ticks per hour); SetConditions adds the bias
                // back to show 09:00.
                conditions.Add(
                    EventCondition.ConditionFactory(
                        "evbedex.events.eventconditiontime",
                        "@EventCondition_TimeOfDay",
                        "eventoccured",
                        fromTimeSpan.Ticks.ToString(),
                        toTimeSpan.Ticks.ToString(),
                        this.conditiontype_timeofday.SelectedValue));
            }

            // Conditions come from the event definition, not from the form, so only keys defined
            // for the event are saved.
            foreach (EventCondition c in evt.Conditions)
            {
                EventCondition cond = null;
                
                // Hidden conditions and ones the user's level doesn't meet have no editable row;
                // they are always saved with their prefill value, an empty second value and the
                // "Equals" type.
                if (c.Hidden || this.HasRequirements(c.Requirements) == false)
                {
                    string val = EventHelper.GetPrefillValue(c.PrefillKey, evt, this.domainLevel, this.systemLevel) as string;
                    cond = EventCondition.ConditionFactory(c.GetType().ToString(), c.DescriptionResourceId, c.Key, val ?? "", "", "Equals");
                    cond.AffectsReset = c.AffectsReset;
                    conditions.Add(cond);
                }
                else if (this.Request.Form[this.prefix + "enabled_" + c.Key] == "on")
                {
                    // Enabled visible conditions take both values and the condition type straight
                    // from the posted form, keyed by prefix plus the control IDs used in
                    // BuildConditionControls; a checked box posts "on".
                    string val1 = Request.Form[this.prefix + "condition_" + c.Key];
                    string val2 = Request.Form[this.prefix + "condition2_" + c.Key];
                    string cond2 = Request.Form[this.prefix + "conditiontype_" + c.Key];
                    cond = EventCondition.ConditionFactory(c.GetType().ToString(), c.DescriptionResourceId, c.Key, val1, val2, cond2);
                    cond.AffectsReset = c.AffectsReset;
                    conditions.Add(cond);
                }
            }

            // The stored hook is removed and a new one added under the same guid, so an edit
            // replaces the whole hook.
            if (this.editMode)
            {
                RemoteWrapper.RemoveEventHook(Global.CurrentUser, this.editGuid);
            }

            EventHook hook = new EventHook();
            hook.SetActions(actions);
            hook.SetConditions(conditions);
            hook.EventGuid = evt.EventId;
            hook.EventGroup = ddEventGroup.SelectedValue;
            // New hooks get a 32-digit hex guid with no dashes (format "n").
            hook.Guid = (this.editMode) ? this.editGuid : Guid.NewGuid().ToString("n");
            this.editGuid = hook.Guid;
            hook.Name = this.txtHookName.Text;
            
            // Scope of the hook: system level stores empty group and owner, domain level uses the
            // domain for both, and user level uses the domain as group and the user's email as
            // owner.
            if (this.systemLevel == true)
            {
                hook.GroupID = "";
                hook.Owner = "";
            }
            else if (this.domainLevel == true)
            {
                hook.GroupID = Global.CurrentUser.domain;
                hook.Owner = Global.CurrentUser.domain;
            }
            else
            {
                hook.GroupID = Global.CurrentUser.domain;
                hook.Owner = Global.CurrentUser.EmailAddress;
            }

            hook.RepeatFrequency = hook.RepeatFrequency;
            hook.Repeating = false;
            
            RemoteWrapper.AddEventHook(Global.CurrentUser, hook);
            return true;
        }

        /// <summary>
        /// Switching event type makes the condition builders use prefill values for the new event
        /// instead of posted ones.
        /// </summary>
        private void ddEventType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.eventTypeChanged = true;
            this.SetupEvent();
        }

        /// <summary>
        /// A new category refills the type list; SetupEvent then builds conditions for whichever
        /// type is selected first in it.
        /// </summary>
        private void ddEventCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.eventTypeChanged = true;
            this.PopulateEventsFromCategory();
            this.SetupEvent();
        }

        #region "Helper methods"
        /// <summary>
        /// Reads level, edit target and list filters from the query string and derives the fields
        /// used by the rest of the page.
        /// </summary>
        private void SetFlagsFromQuery()
        {
            this.prefix = this.txtHookName.UniqueID.Substring(0, this.txtHookName.UniqueID.IndexOf(this.txtHookName.ID));
            this.prefixClient = this.txtHookName.ClientID.Substring(0, this.txtHookName.ClientID.IndexOf(this.txtHookName.ID));

            // On first load no posted values exist, so the builders are told to use prefill
            // values.
            if (this.IsPostBack == false)
            {
                this.eventTypeChanged = true;
            }

            // Asking for domain or system level without the matching rights leaves both flags
            // false, and the page works at user level.
            this.domainLevel = this.Request.QueryString["level"] == "domain"
                               && Global.CurrentUser.securityFlags.IsDomainAdmin;

            this.systemLevel = this.Request.QueryString["level"] == "system"
                               && Global.CurrentAdmin != null;

            // An absent or empty "edit" value means a new hook.
            this.editGuid = this.Request.QueryString["edit"];
            this.editMode = !string.IsNullOrEmpty(this.editGuid);

            if (this.editMode)
            {
                // The hook's EventGuid is used as an index into the full event list to find its
                // event definition.
                this.editHook = this.GetEventHookByGuid(this.editGuid);
                this.editEvent = this.GetEventByEventNum(this.editHook.EventGuid);
            }

            string byCat = this.Request.QueryString["bycat"];
            string byGroup = this.Request.QueryString["bygroup"];

            if (this.systemLevel)
            {
                this.queryStringText = "?level=system";
            }
            else if (this.domainLevel)
            {
                this.queryStringText = "?level=domain";
            }
            else
            {
                this.queryStringText = "?level=user";
            }

            // Group and category filters are carried only when given, group first.
            if (!string.IsNullOrEmpty(byGroup))
            {
                this.queryStringText = this.queryStringText + "&bygroup=" + byGroup;
            }

            if (!string.IsNullOrEmpty(byCat))
            {
                this.queryStringText = this.queryStringText + "&bycat=" + byCat;
            }
        }

        /// <summary>
        /// Fills the type list with the selected category's events, keeping only those the current
        /// level may use, sorted by localized name with the event guid as value.
        /// </summary>
        private void PopulateEventsFromCategory()
        {
            string cat = this.ddEventCategory.SelectedValue;

            List<Event> alertsList = this.GetEventsByCategory(cat);
            this.ddEventType.Items.Clear();

            // Events whose localized names are the same share one key, so only the last of them is
            // listed.
            SortedList<string, Event> sorter = new SortedList<string, Event>();

            foreach (Event evt in alertsList)
            {
                if (this.HasRequirements(evt.Requirements))
                {
                    sorter[this.GlobalString(evt.NameResourceId)] = evt;
                }
            }

            foreach (string name in sorter.Keys)
            {
                this.ddEventType.Items.Add(new ListItem(name, sorter[name].Guid));
            }
        }

        /// <summary>
        /// Loads the stored hook into the form: group, category, event type, condition rows, action
        /// grid and name.
        /// </summary>
        private void SetupEdit()
        {
            // Setting SelectedValue to a value missing from the list throws; such a failure is
            // ignored and the list keeps its default selection.
            try
            {
                this.ddEventGroup.SelectedValue = this.editHook.EventGroup;
            }
            catch
            {
            }

            try
            {
                this.ddEventCategory.SelectedValue = this.editEvent.CategoryResourceId;
            }
            catch
            {
            }

            // The type list must be filled from the stored category before the stored event can be
            // selected in it.
            this.PopulateEventsFromCategory();
            this.ddEventType.SelectedValue = this.editEvent.Guid;

            this.SetupEvent();
            this.txtHookName.Text = this.editHook.Name;
        }

        /// <summary>
        /// Builds the condition rows and the action grid for the event picked in the type list; it
        /// does nothing when no type is selected or the event is not found.
        /// </summary>
        private void SetupEvent()
        {
            string guid = this.ddEventType.SelectedValue;

            if (string.IsNullOrEmpty(guid))
            {
                return;
            }

            Event evt = this.GetEventByGuid(guid);

            if (evt == null)
            {
                return;
            }

            SetConditions(evt);
            SetActions(evt);
        }

        /// <summary>
        /// Prepares a blank hook, preselecting the group from the "bygroup" query value when that
        /// group is in the list.
        /// </summary>
        private void SetupNewAlert()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.Request.QueryString["bygroup"]))
                {
                    this.ddEventGroup.SelectedValue = (this.Request.QueryString["bygroup"]);
                }
            }
            catch
            {
            }
            // With no category chosen, the list's first category is used to fill the type list.
            this.PopulateEventsFromCategory();
            this.SetupEvent();
        }

        /// <summary>
        /// Fills the group and category lists for the current level.
        /// </summary>
        private void SetupCommon()
        {
            List<string> groups = this.GetEventGroups();
            List<string> categories = this.GetEventCategories();

            this.ddEventGroup.Items.Clear();
            this.ddEventCategory.Items.Clear();

            foreach (string groupid in groups)
            {
                string groupname = groupid;

                // Group ids starting with "@" are resource keys and shown localized; others are
                // shown as they are.
                if (groupname.StartsWith("@"))
                {
                    groupname = this.GlobalString(groupname);
                }

                this.ddEventGroup.Items.Add(new ListItem(groupname, groupid));
            }

            // An empty group list gets one default group so a hook always has a group to save.
            if (this.ddEventGroup.Items.Count == 0)
            {
                this.ddEventGroup.Items.Add(new ListItem(this.GlobalString("@DefaultEventGroup"), "@DefaultEventGroup"));
            }

            foreach (string cat in categories)
            {
                this.ddEventCategory.Items.Add(new ListItem(this.GlobalString(cat), cat));
            }
        }

        /// <summary>
        /// Rebuilds the actions grid from editHook, one row per action with its localized type and
        /// a short summary of its visible inputs.
        /// </summary>
        private void SetActions(Event e)
        {
            // A new hook has no stored actions; actions are added only after the first save.
            if (!this.editMode)
            {
                return;
            }

            DataTable dt = new DataTable();
            dt.Columns.Add("Guid");
            dt.Columns.Add("Type");
            dt.Columns.Add("Text");

            // Columns are cleared and added again each time so repeated calls don't duplicate
            // them.
            this.HyperGrid1.Columns.Clear();
            this.HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("Guid"));
            this.HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Type", GlobalString("@Type")));
            this.HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("Text", GlobalString("@Inputs"))).DashOnEmpty = true;
            // Double-clicking a row opens that action in the action page; {0} in the URL takes the
            // row's Guid.
            this.HyperGrid1.DoubleClickUrlColumn = (EvbeDex.HyperControls.HGUrlColumn)this.HyperGrid1.AddColumn(
                new EvbeDex.HyperControls.HGUrlColumn(
                    "Guid",
                    "frmAlertAction.aspx" + this.queryStringText + "&eventGuid=" + this.editGuid + "&actionGuid={0}"));
            // Pressing Delete in the grid runs the same command as the delete button.
            this.HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            
            foreach (EventAction a in this.editHook.GetActionsClone())
            {
                DataRow r = dt.NewRow();
                r["Guid"] = a.Guid;
                r["Type"] = this.GlobalString(a.NameResourceId);

                StringBuilder properties = new StringBuilder();
                bool first = true;
                foreach (ActionInput i in a.Inputs)
                {
                    if (!i.Hidden)
                    {
                        string val = i.Value;
                        // The alert profile input stores a guid, so the profile text from
                        // EventHelper is shown in its place.
                        if (i.Key == "alertprofileguid")
                        {
                            val = EventHelper.GetAlertProfile(i.Value, this.domainLevel, this.systemLevel);
                        }

                        // Each value is cut to 15 characters plus "...", e.g. a 19-character value
                        // "abcdefghijklmnopqrs" shows as "abcdefghijklmno...".
                        if (val.Length > 15)
                        {
                            val = val.Substring(0, 15) + "...";
                        }
                        
                        properties.Append((first ? "" : ", ") + GlobalString(i.DescriptionResourceId) + "=" + val);
                        first = false;
                    }
                }

                // The joined summary is cut to 80 characters plus "..." when longer.
                r["Text"] = (properties.Length > 80 ? properties.ToString(0, 80) + "..." : properties.ToString());
                dt.Rows.Add(r);
            }

            this.HyperGrid1.DataSource = dt;
            this.HyperGrid1.DataBind();
        }

        /// <summary>
        /// A posted checkbox value decides first; with no posted value the box is checked only when
        /// the stored hook already has that condition key.
        /// </summary>
        private bool IsConditionChecked(EventCondition c, EventHook hook)
        {
            if (this.Request.Form[this.prefix + "enabled_" + c.Key] != null)
            {
                return this.Request.Form[this.prefix + "enabled_" + c.Key] == "on";
            }

            // An unchecked box posts nothing, so on a postback it also lands here and takes the
            // stored hook's state.
            return (hook != null && hook.ConditionsByKey.ContainsKey(c.Key));
        }

        private EventHook GetEventHookByGuid(string guid)
        {
            return RemoteWrapper.GetEventHookByGuid(Global.CurrentUser, guid);
        }

        /// <summary>
        /// num is used as a position in the full event list, not as a lookup key.
        /// </summary>
        private Event GetEventByEventNum(int num)
        {
            return RemoteWrapper.GetEventList(Global.CurrentUser)[num];
        }

        /// <summary>
        /// Groups come from the system, the domain or the user's own list, depending on level.
        /// </summary>
        private List<string> GetEventGroups()
        {
            if (this.systemLevel)
            {
                return RemoteWrapper.GetSystemEventGroups(Global.CurrentUser);
            }

            if (this.domainLevel)
            {
                return RemoteWrapper.GetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.domain);
            }

            return RemoteWrapper.GetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        /// <summary>
        /// The last flag is true only at user level, so exactly one of the three level flags is
        /// set.
        /// </summary>
        private List<string> GetEventCategories()
        {
            return RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.domain, this.systemLevel, this.domainLevel, !this.systemLevel && !this.domainLevel);
        }

        /// <summary>
        /// Checks an event's or condition's requirement flags against the current level:
        /// DomainAdmin needs domain or system level, NotSystemAdmin fails at system level,
        /// SystemAdmin needs system level, and Enterprise needs enterprise features; any failing
        /// flag returns false.
        /// </summary>
        private bool HasRequirements(EventRequirements reqs)
        {
            if ((reqs & EventRequirements.DomainAdmin) > 0 && !this.domainLevel && !this.systemLevel)
            {
                return false;
            }

            if ((reqs & EventRequirements.NotSystemAdmin) > 0 && this.systemLevel)
            {
                return false;
            }

            if ((reqs & EventRequirements.SystemAdmin) > 0 && !this.systemLevel)
            {
                return false;
            }

            if ((reqs & EventRequirements.Enterprise) > 0 && !CustomMailPage.HasEnterpriseFunctionality)
            {
                return false;
            }

            return true;
        }

        private List<Event> GetEventsByCategory(string cat)
        {
            return RemoteWrapper.GetEventsByCategory(Global.CurrentUser, Global.CurrentUser.domain, cat);
        }

        private Event GetEventByGuid(string guid)
        {
            return RemoteWrapper.GetEventByGuid(Global.CurrentUser, guid);
        }
        #endregion

        #region "Build Controls"
        /// <summary>
        /// Builds a two-cell settings row of label and value text.
        /// </summary>
        private TableRow CreateTextRow(string labelText, string valueText)
        {
            TableRow r = new TableRow();

            TableCell label = new TableCell();
            label.CssClass = "SettingsLabel";
            label.Text = labelText;
            r.Cells.Add(label);

            TableCell value = new TableCell();
            value.CssClass = "SettingsSetting";
            value.Text = valueText;
            r.Cells.Add(value);
            return r;
        }

        private CheckBox BuildCheckBox(string ID, string Text, bool chked)
        {
            CheckBox chkBox = new CheckBox();
            chkBox.Text = Text;
            chkBox.Checked = chked;
            chkBox.ID = ID;
            return chkBox;
        }

        /// <summary>
        /// Builds the condition-type dropdown, options localized from "~EventCondition_" plus each
        /// name, with the selection taken from the post first and the stored hook second.
        /// </summary>
        private DropDownList BuildConditionsDropDown(EventCondition c)
        {
            DropDownList ddlConditions = new DropDownList();
            foreach (string condition in c.GetConditions())
            {
                ddlConditions.Items.Add(new ListItem(GlobalString("~EventCondition_" + condition), condition));
            }

            // A posted type wins, so the choice survives postbacks that rebuild the row.
            if (Request.Form[this.prefix + "conditiontype_" + c.Key] != null)
            {
                ddlConditions.SelectedValue = Request.Form[this.prefix + "conditiontype_" + c.Key];
            }
            else if (this.editHook != null && this.editHook.ConditionsByKey.ContainsKey(c.Key))
            {
                ddlConditions.SelectedValue = this.editHook.ConditionsByKey[c.Key].GetCondition();
            }

            ddlConditions.ID = "conditiontype_" + c.Key;
            // The second-value span has a raw HTML id without the prefix, while the dropdown is
            // named by its client id; the same call runs on change and once at page start from
            // scriptsToRun.
            ddlConditions.Attributes["onchange"] = "CheckCondition('" + this.prefixClient + "conditiontype_" + c.Key + "', 'condition2Parent_" + c.Key + "');";
            this.scriptsToRun = this.scriptsToRun + "CheckCondition('" + this.prefixClient + "conditiontype_" + c.Key + "', 'condition2Parent_" + c.Key + "');\r\n";
            return ddlConditions;
        }

        /// <summary>
        /// Builds a condition value textbox; its text is chosen in order: posted value, stored
        /// value on first load, prefill value after a type change, then empty.
        /// </summary>
        private TextBox BuildTextBox(string ID, string prefillkey, string existing, ConditionInputType type, Event e)
        {
            TextBox txt = new TextBox();
            txt.ID = ID;
            string val = Request.Form[this.prefix + ID];

            // After a type change a value posted for the previous event is ignored.
            if (!this.eventTypeChanged && !string.IsNullOrEmpty(val))
            {
                txt.Text = val;
            }
            else if (!this.IsPostBack && !string.IsNullOrEmpty(existing))
            {
                txt.Text = existing;
            }
            else if (this.eventTypeChanged && !string.IsNullOrEmpty(prefillkey))
            {
                txt.Text = EventHelper.GetPrefillValue(prefillkey, e, this.domainLevel, this.systemLevel) as string;
            }
            else
            {
                txt.Text = "";
            }

            // Plain text inputs are widened to 80 columns; text areas get 80 columns and 4 rows;
            // other input types keep the defaults.
            if (type == ConditionInputType.INPUTTYPE_TEXT)
            {
                txt.Columns = 80;
            }

            if (type == ConditionInputType.INPUTTYPE_TEXTAREA)
            {
                txt.TextMode = TextBoxMode.MultiLine;
                txt.Columns = 80;
                txt.Rows = 4;
            }

            return txt;
        }

        /// <summary>
        /// Builds a condition value dropdown, picking the posted value first, then the stored value
        /// on first load.
        /// </summary>
        private DropDownList BuildDropDownList(string ID, string prefillKey, string existing, Event e)
        {
            DropDownList ddl = new DropDownList();

            // Items are filled only when the event type has just changed and a prefill key exists;
            // the prefill dictionary's keys are the shown text and its values the item values.
            if (this.eventTypeChanged && !string.IsNullOrEmpty(prefillKey))
            {
                Dictionary<string, string> vals =
                    EventHelper.GetPrefillValue(prefillKey, e, this.domainLevel, this.systemLevel) as Dictionary<string, string>;

                foreach (string val in vals.Keys)
                {
                    ddl.Items.Add(new ListItem(val, vals[val]));
                }
            }

            if (!this.eventTypeChanged && !string.IsNullOrEmpty(Request.Form[this.prefix + ID]))
            {
                ddl.SelectedValue = Request.Form[this.prefix + ID];
            }
            else if (!this.IsPostBack && !string.IsNullOrEmpty(existing))
            {
                ddl.SelectedValue = existing;
            }

            ddl.ID = ID;

            return ddl;
        }

        /// <summary>
        /// Returns the stored first value of a condition as text, or "" when there is no hook, the
        /// key is absent, or reading it throws.
        /// </summary>
        private string GetExistingTextValue(EventHook hook, string key)
        {
            try
            {
                if (hook != null && hook.ConditionsByKey.ContainsKey(key))
                {
                    return hook.ConditionsByKey[key].GetValue1().ToString();
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Same as GetExistingTextValue but for the condition's second value.
        /// </summary>
        private string GetExistingTextValue2(EventHook hook, string key)
        {
            try
            {
                if (hook != null && hook.ConditionsByKey.ContainsKey(key))
                {
                    return hook.ConditionsByKey[key].GetValue2().ToString();
                }
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Adds the first value control, then a hidden span holding the localized "and" and the
        /// second value control; the client script decides when the span is shown.
        /// </summary>
        private void BuildConditionControls(Control parent, EventCondition c, Event e)
        {
            string existing = this.GetExistingTextValue(this.editHook, c.Key);
            string existing2 = this.GetExistingTextValue2(this.editHook, c.Key);
            switch (c.InputType)
            {
                // List inputs use dropdowns; every other input type uses textboxes.
                case ConditionInputType.INPUTTYPE_LIST:
                    parent.Controls.Add(
                        BuildDropDownList("condition_" + c.Key, c.PrefillKey, existing, e));
                    parent.Controls.Add(
                        new LiteralControl(" <span style=\"display: none;\" id=\"condition2Parent_" + c.Key + "\"> " +
                                           GlobalString("@and") + " "));
                    parent.Controls.Add(
                        BuildDropDownList("condition2_" + c.Key, c.PrefillKey, existing2, e));
                    parent.Controls.Add(new LiteralControl("</span>"));
                    break;
                default:
                    parent.Controls.Add(
                        BuildTextBox("condition_" + c.Key, c.PrefillKey, existing, c.InputType, e));
                    parent.Controls.Add(
                        new LiteralControl("<span style=\"display: none;\" id=\"condition2Parent_" + c.Key + "\"> " +
                                           GlobalString("@and") + " "));
                    parent.Controls.Add(
                        BuildTextBox("condition2_" + c.Key, c.PrefillKey, existing2, c.InputType, e));
                    parent.Controls.Add(new LiteralControl("</span>"));
                    break;
            }
        }
        #endregion

        #region Build Rows
        /// <summary>
        /// Builds one editable condition row: a checkbox with the localized description, then the
        /// condition-type dropdown and the value controls; the IDs used here are the ones Save
        /// reads from the form.
        /// </summary>
        private TableRow CreateConditionRow(EventCondition c, Event e)
        {
            bool chked = this.IsConditionChecked(c, this.editHook);

            CheckBox chkBox = this.BuildCheckBox("enabled_" + c.Key, GlobalString(c.DescriptionResourceId), chked);

            TableRow r = new TableRow();

            TableCell label = new TableCell();
            label.CssClass = "SettingsLabel";
            label.Controls.Add(chkBox);
            r.Cells.Add(label);

            TableCell value = new TableCell();
            value.CssClass = "SettingsSetting";
            value.Controls.Add(this.BuildConditionsDropDown(c));
            value.Controls.Add(new LiteralControl("&nbsp;"));

            this.BuildConditionControls(value, c, e);
            r.Cells.Add(value);

            return r;
        }
        #endregion

        #region "Setup the conditions"
        /// <summary>
        /// Sets up the time-of-day controls on first load, then adds read-only rows for conditions
        /// the level doesn't meet and editable rows for visible ones it does.
        /// </summary>
        private void SetConditions(Event e)
        {
            // The time-of-day controls are in the markup and keep their state across postbacks, so
            // they are filled only once.
            if (!this.IsPostBack)
            {
                this.conditiontype_timeofday.Items.Clear();
                this.conditiontype_timeofday.Items.Add(new ListItem(GlobalString("~EventCondition_Between"), "Between"));
                this.conditiontype_timeofday.Items.Add(new ListItem(GlobalString("~EventCondition_Outside"), "Outside"));
                RadHelperMail.Setup(this.condition_timeofday, this);
                RadHelperMail.Setup(this.condition2_timeofday, this);
                
                if (this.editHook != null && this.editHook.ConditionsByKey.ContainsKey("eventoccured"))
                {
                    EventCondition condition = this.editHook.ConditionsByKey["eventoccured"];
                    this.enabled_timeofday.Checked = true;
                    // The stored values are UTC tick counts as Save writes them, e.g. 252000000000
                    // ticks is 07:00.
                    TimeSpan fromTimeOfDay = TimeSpan.FromTicks((long)condition.GetValue1());
                    TimeSpan toTimeOfDay = TimeSpan.FromTicks((long)condition.GetValue2());

                    // Today's UTC date is used only to carry the time of day into the pickers; the
                    // date part is not saved.
                    DateTime fromTime = new DateTime(
                        DateTime.UtcNow.Year,
                        DateTime.UtcNow.Month,
                        DateTime.UtcNow.Day,
                        fromTimeOfDay.Hours,
                        fromTimeOfDay.Minutes,
                        fromTimeOfDay.Seconds);

                    DateTime toTime = new DateTime(
                        DateTime.UtcNow.Year,
                        DateTime.UtcNow.Month,
                        DateTime.UtcNow.Day,
                        toTimeOfDay.Hours,
                        toTimeOfDay.Minutes,
                        toTimeOfDay.Seconds);
                    // Adds the user's bias to show local time, undoing the subtraction done in
                    // Save.
                    this.condition_timeofday.SelectedDate = fromTime.Add(UserInformation.GetUserTimeZoneBias(fromTime));
                    this.condition2_timeofday.SelectedDate = toTime.Add(UserInformation.GetUserTimeZoneBias(toTime));
                }
                else
                {
                    // Default to 9am-5pm in the users local timezone.
                    DateTime defaultTime = UserInformation.GetUsersLocalTime();
                    // Subtracting TimeOfDay gives midnight of the local day, so adding 9 and 17
                    // hours gives 09:00 and 17:00.
                    this.condition_timeofday.SelectedDate = defaultTime.Subtract(defaultTime.TimeOfDay).AddHours(9);
                    this.condition2_timeofday.SelectedDate = defaultTime.Subtract(defaultTime.TimeOfDay).AddHours(17);
                }
            }

            // Conditions the level doesn't meet are shown as text with their prefill value, hidden
            // ones included; Save stores them with that value.
            foreach (EventCondition c in e.Conditions)
            {
                if (!this.HasRequirements(c.Requirements))
                {
                    this.OptionsTable.Rows.Add(
                        this.CreateTextRow(this.GlobalString(c.DescriptionResourceId), (EventHelper.GetPrefillValue(c.PrefillKey, e, this.domainLevel, this.systemLevel) as string)));
                }
            }

            // Hidden conditions get no row here; Save still stores them with their prefill values.
            foreach (EventCondition c in e.Conditions)
            {
                if (!c.Hidden && this.HasRequirements(c.Requirements))
                {
                    this.ConditionsTable.Rows.Add(this.CreateConditionRow(c, e));
                }
            }
        }
        #endregion
    }
}
