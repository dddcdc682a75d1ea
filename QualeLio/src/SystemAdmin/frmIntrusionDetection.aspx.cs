/*
 * Lets an administrator list, add, edit and delete temporary IP blocking rules kept by the remote
 * service, each rule identified by a guid. The page switches between a grid view and an edit form.
 * A first request with no id query string loads the grid, and one with ?id=guid (the grid's edit
 * URL) looks the rule up and fills the form. Saving builds a TemporaryIPBlockingData from the
 * form, replaces the stored rule with the same guid or appends it, writes the whole array back and
 * reloads the grid. The form's visible fields depend on the rule type, set both on the server and
 * by generated client script.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;

using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
namespace QualeLio.SystemAdmin
{
    public class frmIntrusionDetection : CustomPage
    {
        #region Controls
        protected HtmlGenericControl divView;
        protected ButtonBarIcon btnAddAbuseDetectionItem;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected HtmlGenericControl divAdd;
        protected ButtonBarIcon btnSave;
        protected ButtonBarIcon btnCancel;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected GlobalizedLabel GLOBALIZEDLABEL36;
        protected DropDownList ddAbuseDetectionTypes;
        protected HtmlTableRow trServiceType;
        protected GlobalizedLabel GLOBALIZEDLABEL2;
        protected DropDownList ddServiceType;
        protected GlobalizedLabel Globalizedlabel1;
        protected TextBox txtTimeFrame;
        protected GlobalizedLabel Globalizedlabel25;
        /// <summary>
        /// Three alternative captions for the count field. For each of the three named rule types
        /// exactly one of them is shown, and lblIdenticalMessages is added only for internal spam.
        /// </summary>
        protected Label lblConnDos;
        protected Label lblConnInt;
        protected Label lblConnHarv;
        protected TextBox txtTriggerItemCount;
        protected Label lblIdenticalMessages;
        protected HtmlTableRow trBlockTime;
        protected GlobalizedLabel Globalizedlabel32;
        protected TextBox txtBlockTime;
        protected GlobalizedLabel Globalizedlabel33;
        protected HtmlTableRow trNotifyEmail;
        protected GlobalizedLabel Globalizedlabel37;
        protected TextBox txtNotifyEmail;
        protected GlobalizedLabel Globalizedlabel3;
        protected TextBox txtDescription;
        /// <summary>
        /// Carries the guid of the rule being edited between the form and btnSave_Click. Empty text
        /// means a new rule.
        /// </summary>
        protected Label lblHiddenID;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.Label lblTotalCount;
        #endregion
        #region Object events
        override protected void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.frmIntrusionDetection_Load);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }
        /// <summary>
        /// Deletes each checked grid row by guid. For every id the list is fetched again, the first
        /// rule whose guid matches ignoring case is removed, and the array is written back. So each
        /// id costs one read and one write, and an id with no match writes the list back unchanged.
        /// The grid is rebuilt at the end.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            foreach (string id in HyperGrid1.CheckedRows)
            {
                ArrayList items = new ArrayList(RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser));

                // The break right after Remove matters, because continuing to enumerate an
                // ArrayList after changing it throws.
                foreach (TemporaryIPBlockingData item in items)
                {
                    if (item.guid.ToLowerInvariant() == id.ToLowerInvariant())
                    {
                        items.Remove(item);
                        break;
                    }
                }

                // ToArray(typeof(...)) returns a typed array as Array, and the as cast turns it
                // back into TemporaryIPBlockingData[] for the remote call.
                RemoteWrapper.SetTemporaryIPBlockingList(Global.CurrentUser, items.ToArray(typeof(TemporaryIPBlockingData)) as TemporaryIPBlockingData[]);
            }
            LoadAbuseDetectionList();
        }

        /// <summary>
        /// The context menu is attached to the grid on every request, postbacks included. Choosing
        /// between grid and form happens only on the first request.
        /// </summary>
        private void frmIntrusionDetection_Load(object sender, System.EventArgs e)
        {
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            if (!IsPostBack)
            {
                string id = Request.QueryString["id"];
                if (id == null)
                {
                    LoadAbuseDetectionList();
                    ShowGridHideForm();
                }
                else
                {
                    // An id that matches no stored rule shows the grid view instead of the form.
                    TemporaryIPBlockingData item = EditItem(id);
                    if (item == null)
                    {
                        ShowGridHideForm();
                    }
                    else
                    {
                        // The stored values seed the form, and item.guid goes into lblHiddenID so
                        // a later save replaces this rule rather than adding one.
                        FillAbuseDetectionItemForm(item.type, item.service, item.tempBlockWatchPeriod, item.tempBlockConnectionThreshold, item.tempBlockPeriod, item.notifyEmail, item.description, item.guid);
                        ShowFormHideGrid();
                    }
                }
            }
        }
        #endregion Object Events

        #region Methods
        /// <summary>
        /// Returns the first stored rule whose guid equals id ignoring case, or null for a null id
        /// or no match. It fetches the full list on each call.
        /// </summary>
        private TemporaryIPBlockingData EditItem(string id)
        {
            if (id == null)
            {
                return null;
            }

            ArrayList items = new ArrayList(RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser));

            foreach (TemporaryIPBlockingData item in items)
            {
                if (item.guid.ToLowerInvariant() == id.ToLowerInvariant())
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a service to its localized name, and any other service yields an empty string. The
        /// grid shows this only for denial-of-service rules.
        /// </summary>
        private string GetServiceFriendlyName(ServerType serviceType)
        {
            switch (serviceType)
            {
                case ServerType.IMAP:
                    return GlobalString("@IMAP");
                case ServerType.LDAP:
                    return GlobalString("@LDAP");
                case ServerType.Pop:
                    return GlobalString("@POP");
                case ServerType.Smtp:
                    return GlobalString("@SMTP");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps a detection type to its page string. The empty string returned for any other value
        /// is also the test FillAbuseDetectionItemForm uses to keep that type out of the dropdown.
        /// </summary>
        private string GetDetectionTypeName(IntrusionDetectionType detectionType)
        {
            switch (detectionType)
            {
                case IntrusionDetectionType.DenialOfService:
                    return PageString("DenialOfService");
                case IntrusionDetectionType.EmailHarvesting:
                    return PageString("EmailHarvesting");
                case IntrusionDetectionType.InternalSpammer:
                    return PageString("InternalSpammer");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Rebuilds the grid: the column set is recreated, one DataTable row is built per stored
        /// rule, and the table is bound. NotifyEmail, InternalType and InternalService are filled
        /// in the table but get no grid column. A row double-click follows the edit URL, and the
        /// Delete key runs the delete button's script.
        /// </summary>
        void LoadAbuseDetectionList()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EditUrl");
            dt.Columns.Add("Type");
            dt.Columns.Add("Service");
            dt.Columns.Add("TimeFrame");
            dt.Columns.Add("ConnectionCount");
            dt.Columns.Add("BlockTime");
            dt.Columns.Add("NotifyEmail");
            dt.Columns.Add("ID");
            dt.Columns.Add("InternalType");
            dt.Columns.Add("InternalService");
            dt.Columns.Add("Description");

            // Clearing first lets repeated calls, on load and after each save or delete, rebuild
            // the same column set.
            HyperGrid1.Columns.Clear();
            // The checkbox column is bound to ID, the rule guid, which btnDelete_Click matches
            // against CheckedRows.
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("ID"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Type", PageString("AbuseDetectType")));
            EvbeDex.HyperControls.HGDataColumn serviceColumn = new EvbeDex.HyperControls.HGDataColumn("Service", GlobalString("@Service"));
            serviceColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(serviceColumn);
            EvbeDex.HyperControls.HGDataColumn timeFrameColumn = new EvbeDex.HyperControls.HGDataColumn("TimeFrame", PageString("TimeFrame"));
            timeFrameColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(timeFrameColumn);
            EvbeDex.HyperControls.HGDataColumn triggerCountColumn = new EvbeDex.HyperControls.HGDataColumn("ConnectionCount", GlobalString("@Count"));
            triggerCountColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(triggerCountColumn);
            EvbeDex.HyperControls.HGDataColumn blockTimeColumn = new EvbeDex.HyperControls.HGDataColumn("BlockTime", PageString("BlockTime"));
            blockTimeColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(blockTimeColumn);
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Description", GlobalString("@Description")));
            EvbeDex.HyperControls.HGUrlColumn urlColumn = new EvbeDex.HyperControls.HGUrlColumn("EditUrl");
            HyperGrid1.Columns.Add(urlColumn);
            HyperGrid1.DoubleClickUrlColumn = urlColumn;
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

            foreach (TemporaryIPBlockingData items in RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser))
            {
                DataRow ndr = dt.NewRow();
                string serviceName = this.GetServiceFriendlyName(items.service);
                string detectionTypeName = this.GetDetectionTypeName(items.type);
                // The edit link points back to this page, where frmIntrusionDetection_Load reads
                // id and opens the form for that guid.
                ndr["EditUrl"] = "frmIntrusionDetection.aspx?id=" + items.guid;
                ndr["Type"] = detectionTypeName;
                // Only denial-of-service rules show a service, and internal spammer rules show no
                // block time, matching the fields the form offers for each type.
                if (items.type == IntrusionDetectionType.DenialOfService)
                {
                    ndr["Service"] = serviceName;
                }
                else
                {
                    ndr["Service"] = string.Empty;
                }

                ndr["TimeFrame"] = items.tempBlockWatchPeriod;
                ndr["ConnectionCount"] = items.tempBlockConnectionThreshold;
                if (items.type == IntrusionDetectionType.InternalSpammer)
                {
                    ndr["BlockTime"] = string.Empty;
                }
                else
                {
                    ndr["BlockTime"] = items.tempBlockPeriod;
                }
                ndr["NotifyEmail"] = items.notifyEmail;
                ndr["ID"] = items.guid;
                ndr["InternalType"] = (int)items.type;
                ndr["InternalService"] = (int)items.service;
                ndr["Description"] = items.description;
                dt.Rows.Add(ndr);
            }

            // The count shown is the number of rows built, one per stored rule.
            lblTotalCount.Text = String.Format(GlobalString("@NumRules"), dt.Rows.Count);

            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();

        }

        /// <summary>
        /// Opens an empty form for a new rule: denial of service on SMTP, zero numbers and an empty
        /// id, so saving appends.
        /// </summary>
        protected void btnAddAbuseDetectionItem_Click(object sender, System.EventArgs e)
        {
            this.ShowFormHideGrid();
            this.FillAbuseDetectionItemForm(IntrusionDetectionType.DenialOfService, ServerType.Smtp, 0, 0, 0, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Fills every form control from the given values and sets which rows and captions are
        /// visible. Visibility is applied twice: as inline display:none styles for the starting
        /// type, and as an onchange script that recomputes it in the browser. Both halves must hide
        /// the same elements for each type. It is called for a new rule, for an edit, and again
        /// after a failed save to rebuild the dropdowns.
        /// </summary>
        private void FillAbuseDetectionItemForm(IntrusionDetectionType type, ServerType service, int timeFrame,
            int triggerCount, int blockTime, string notifyEmail, string description, string id)
        {
            lblConnDos.Text = PageString("ConnectionsBeforeBlock_DoS");
            lblConnInt.Text = PageString("ConnectionsBeforeBlock_InternalSpam");
            lblConnHarv.Text = PageString("ConnectionsBeforeBlock_EmailHarvesting");
            lblIdenticalMessages.Text = PageString("IdenticalMessages");
            ddAbuseDetectionTypes.Items.Clear();
            // Option values are the enum's integer values. The client script and btnSave_Click
            // both rely on that when they compare or convert the selected value. Only the kinds
            // the page names (and the service keeps) are offered.
            foreach (IntrusionDetectionType values in Enum.GetValues(typeof(IntrusionDetectionType)))
            {
                if (GetDetectionTypeName(values).Length == 0)
                    continue;
                ddAbuseDetectionTypes.Items.Add(new ListItem(PageString(values.ToString()), ((int)values).ToString()));
            }

            ddAbuseDetectionTypes.SelectedValue = ((int)type).ToString();
            // Hides what doesn't apply to the starting type. For example, InternalSpammer hides
            // the service and block-time rows and the DoS and harvesting captions, leaving notify
            // email, the internal spam caption and the identical-messages note. Any other type
            // hides nothing.
            switch (type)
            {
                case IntrusionDetectionType.DenialOfService:
                    this.trNotifyEmail.Attributes.Add("style", "display:none");
                    this.lblConnInt.Attributes.Add("style", "display:none");
                    this.lblConnHarv.Attributes.Add("style", "display:none");
                    this.lblIdenticalMessages.Attributes.Add("style", "display:none");
                    break;
                case IntrusionDetectionType.InternalSpammer:
                    this.trServiceType.Attributes.Add("style", "display:none");
                    this.trBlockTime.Attributes.Add("style", "display:none");
                    this.lblConnDos.Attributes.Add("style", "display:none");
                    this.lblConnHarv.Attributes.Add("style", "display:none");
                    break;
                case IntrusionDetectionType.EmailHarvesting:
                    this.trServiceType.Attributes.Add("style", "display:none");
                    this.trNotifyEmail.Attributes.Add("style", "display:none");
                    this.lblConnDos.Attributes.Add("style", "display:none");
                    this.lblConnInt.Attributes.Add("style", "display:none");
                    this.lblIdenticalMessages.Attributes.Add("style", "display:none");
                    break;
                default:
                    break;
            }

            // The script compares the selected option's value with each type's integer and sets
            // display to '' or 'none' for each element. It uses server ClientIDs so it finds the
            // rendered elements. The braces are doubled because AppendFormat would read single
            // ones as placeholders.
            StringBuilder sb = new StringBuilder();

            sb.Append("javascript:");
            sb.AppendFormat("if(document.getElementById('" + this.ddAbuseDetectionTypes.ClientID + "').options[selectedIndex].value == '{0}') {{", (int)IntrusionDetectionType.DenialOfService);
            sb.Append("document.getElementById('" + this.trServiceType.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.trBlockTime.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.trNotifyEmail.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnDos.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.lblConnInt.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnHarv.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblIdenticalMessages.ClientID + "').style.display = 'none'; }");
            sb.AppendFormat("else if(document.getElementById('" + this.ddAbuseDetectionTypes.ClientID + "').options[selectedIndex].value == '{0}') {{", (int)IntrusionDetectionType.InternalSpammer);
            sb.Append("document.getElementById('" + this.trServiceType.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.trBlockTime.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.trNotifyEmail.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.lblConnDos.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnInt.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.lblConnHarv.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblIdenticalMessages.ClientID + "').style.display = ''; }");

            sb.AppendFormat("else if(document.getElementById('" + this.ddAbuseDetectionTypes.ClientID + "').options[selectedIndex].value == '{0}') {{", (int)IntrusionDetectionType.EmailHarvesting);
            sb.Append("document.getElementById('" + this.trServiceType.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.trBlockTime.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.trNotifyEmail.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnDos.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnInt.ClientID + "').style.display = 'none';");
            sb.Append("document.getElementById('" + this.lblConnHarv.ClientID + "').style.display = '';");
            sb.Append("document.getElementById('" + this.lblIdenticalMessages.ClientID + "').style.display = 'none'; }");

            this.ddAbuseDetectionTypes.Attributes.Add("OnChange", sb.ToString());

            // Service option values 0, 1 and 2 are a local code, not the enum, and btnSave_Click
            // maps them back the same way. LDAP is not offered, so an LDAP service leaves the
            // selection unset here.
            ddServiceType.Items.Clear();
            ddServiceType.Items.Add(new ListItem(GlobalString("@SMTP"), "0"));
            ddServiceType.Items.Add(new ListItem(GlobalString("@IMAP"), "1"));
            ddServiceType.Items.Add(new ListItem(GlobalString("@POP"), "2"));
            switch (service)
            {
                case ServerType.Smtp:
                    ddServiceType.SelectedValue = "0";
                    break;
                case ServerType.IMAP:
                    ddServiceType.SelectedValue = "1";
                    break;
                case ServerType.Pop:
                    ddServiceType.SelectedValue = "2";
                    break;
                default:
                    break;
            }

            txtTimeFrame.Text = timeFrame.ToString();
            txtTriggerItemCount.Text = triggerCount.ToString();
            txtBlockTime.Text = blockTime.ToString();
            txtDescription.Text = description.ToString();
            txtNotifyEmail.Text = notifyEmail;
            // btnSave_Click reads lblHiddenID back to decide between replacing and appending.
            lblHiddenID.Text = id;
        }

        /// <summary>
        /// Builds a rule from the form, checks it, then merges it into the stored list. Text that
        /// can't be converted throws into the catch, which reports InvalidInput without refilling
        /// the form. A converted but out-of-range value sets isError and refills the form from what
        /// was read, so the user keeps the entry. Time frame and count must be positive, internal
        /// spammer needs a non-blank notify email, and other types need a block time above zero.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            TemporaryIPBlockingData newItem = new TemporaryIPBlockingData();
            bool isError = false;
            try
            {
                newItem.type = (IntrusionDetectionType)Convert.ToInt32(this.ddAbuseDetectionTypes.SelectedValue);
                // For example, "0" converts but fails the check below, while "abc" throws
                // FormatException and skips to the catch.
                newItem.tempBlockWatchPeriod = Convert.ToInt32(txtTimeFrame.Text);
                if (newItem.tempBlockWatchPeriod <= 0)
                {
                    isError = true;
                }
                newItem.tempBlockConnectionThreshold = Convert.ToInt32(txtTriggerItemCount.Text);
                if (newItem.tempBlockConnectionThreshold <= 0)
                {
                    isError = true;
                }
                // The service is read only for denial of service. Otherwise it keeps the value a
                // new TemporaryIPBlockingData starts with.
                if (newItem.type == IntrusionDetectionType.DenialOfService)
                {
                    switch (ddServiceType.SelectedValue)
                    {
                        case "0":
                            newItem.service = ServerType.Smtp;
                            break;
                        case "1":
                            newItem.service = ServerType.IMAP;
                            break;
                        case "2":
                            newItem.service = ServerType.Pop;
                            break;
                        default:
                            break;
                    }
                }

                if (newItem.type == IntrusionDetectionType.InternalSpammer)
                {
                    newItem.notifyEmail = txtNotifyEmail.Text;
                    if (newItem.notifyEmail.Trim().Length == 0)
                    {
                        isError = true;
                    }
                }
                else
                {
                    // Convert.ToUInt16 throws on negative text or values above 65535, so those
                    // reach the catch, and only zero reaches the isError check.
                    newItem.tempBlockPeriod = Convert.ToUInt16(txtBlockTime.Text);
                    if (newItem.tempBlockPeriod <= 0)
                    {
                        isError = true;
                    }
                }

                newItem.description = txtDescription.Text.Trim();

                // A non-empty hidden id marks an edit. Otherwise guid keeps the value the new
                // object starts with.
                if (this.lblHiddenID.Text.Length > 0)
                {
                    newItem.guid = this.lblHiddenID.Text;
                }

                if (isError || newItem.tempBlockWatchPeriod <= 0 || newItem.tempBlockConnectionThreshold <= 0)
                {
                    // Refilling from newItem rebuilds the dropdowns, visibility and script for the
                    // chosen type, with the values read so far.
                    ResultFailure = PageString("InvalidInput"); FillAbuseDetectionItemForm(newItem.type, newItem.service, newItem.tempBlockWatchPeriod, newItem.tempBlockConnectionThreshold, newItem.tempBlockPeriod, newItem.notifyEmail, newItem.description, newItem.guid);
                    return;
                }
            }
            catch
            {
                ResultFailure = PageString("InvalidInput");
                return;
            }

            // The list is read again here, so the merge works on the currently stored list.
            TemporaryIPBlockingData[] allItems = RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser);
            TemporaryIPBlockingData[] newList = allItems;
            bool replacedItem = false;
            // This reads newItem.guid.Length, so a new TemporaryIPBlockingData must start with a
            // non-null guid.
            if (newItem.guid.Length > 0)
            {
                // Replaces the first rule with the same guid, ignoring case, inside the array just
                // fetched.
                for (int i = 0; i < allItems.Length; i++)
                {
                    if (allItems[i].guid.ToLowerInvariant() == newItem.guid.ToLowerInvariant())
                    {
                        allItems[i] = newItem;
                        replacedItem = true;
                        break;
                    }
                }

                newList = allItems;
            }

            // No match appends, including a hidden id no longer in the list. For example, 4 stored
            // rules become a 5-element array with the new rule at index 4.
            if (!replacedItem)
            {
                newList = new TemporaryIPBlockingData[allItems.Length + 1];
                Array.Copy(allItems, 0, newList, 0, allItems.Length);
                newList[newList.Length - 1] = newItem;
            }

            // The whole array is written back, then the grid is rebuilt and shown.
            RemoteWrapper.SetTemporaryIPBlockingList(Global.CurrentUser, newList);
            LoadAbuseDetectionList();
            ShowGridHideForm();
        }

        /// <summary>
        /// Switches to list mode. ShowFormHideGrid sets the same six properties to the opposite
        /// values for edit mode.
        /// </summary>
        private void ShowGridHideForm()
        {
            ShowGridFooter = true;
            divAdd.Visible = false;
            this.btnCancel.Visible = false;
            this.divView.Visible = true;
            HyperGrid1.Visible = true;
            tblAdd.Visible = false;
        }

        private void ShowFormHideGrid()
        {
            ShowGridFooter = false;
            divAdd.Visible = true;
            this.btnCancel.Visible = true;
            this.divView.Visible = false;
            HyperGrid1.Visible = false;
            tblAdd.Visible = true;
        }
        #endregion
    }
}
