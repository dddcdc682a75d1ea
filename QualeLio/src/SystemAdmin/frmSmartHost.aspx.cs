/*
 * Manages the current user's smarthost server list, where each entry is a single IP or a
 * "start-stop" IP range, read and written as a whole string array through RemoteWrapper. On the
 * first request the page shows the grid and, if the "add" query string is non-empty, switches to
 * the add form instead. Saving the form or deleting checked rows changes the remote list, and
 * LoadList then rebuilds the grid from a fresh fetch. ShowForm and HideForm switch the page
 * between the add table and the grid view.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;

using Telerik.WebControls;

using EvbeDex.HyperControls;
using EvbeDex.Web;

namespace QualeLio.SystemAdmin
{
    public class frmSmartHost : QualeLio.HelperClasses.CustomPage
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl divView;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd2;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;

        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPAddress;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStart;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStop;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;

        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.Label lblTotalCount;

        protected override void OnInit(EventArgs e)
        {

            this.Load += new EventHandler(frmSmartHost_Load);
            this.btnDelete.Click += new EventHandler(btnDelete_Click);

            base.OnInit(e);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {

            // CheckedRows holds the "guid" column values, which LoadList sets to the raw stored
            // entry, so each one can go straight to RemoveRule; each removal is its own fetch and
            // save.
            foreach (string item in HyperGrid1.CheckedRows)
            {
                RemoveRule(item);
            }

            // Rebuilds the grid so it shows the list as saved after the removals.
            LoadList();

        }

        private void frmSmartHost_Load(object sender, EventArgs e)
        {
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnDelete);

            // The title changes only when "add" is exactly "true", while AddIfRequested opens the
            // form for any non-empty value.
            if (Request.QueryString["add"] != null && Request.QueryString["add"] == "true")
            {
                Page.Title = PageString("AddTITLE");
            }

            // On postbacks these steps are skipped, and only the button handlers rebuild the grid.
            if (!IsPostBack)
            {
                HideForm();
                AddIfRequested();
                LoadList();
            }
        }

        /// <summary>
        /// Fetches the whole list, drops the first exact, case-sensitive match and saves the full
        /// array back; a missing rule saves the list unchanged. The fetch runs outside the try, so
        /// its exceptions propagate, while any exception from the removal or the save is discarded.
        /// </summary>
        public void RemoveRule(string rule)
        {
            ArrayList arr = new ArrayList(QualeLio.HelperClasses.RemoteWrapper.GetSmarterhostServers(QualeLio.Global.CurrentUser));
            try
            {
                arr.Remove(rule);
                QualeLio.HelperClasses.RemoteWrapper.SetSmarthostServers(QualeLio.Global.CurrentUser, (string[])arr.ToArray(typeof(string)));
            }
            catch { }
        }

        /// <summary>
        /// Adds only when no exact, case-sensitive match exists, so it saves nothing for a
        /// duplicate; exceptions from the save are discarded, as in RemoveRule.
        /// </summary>
        public void AddRule(string rule)
        {
            ArrayList arr = new ArrayList(QualeLio.HelperClasses.RemoteWrapper.GetSmarterhostServers(QualeLio.Global.CurrentUser));
            try
            {
                if (arr.IndexOf(rule) == -1)
                {
                    arr.Add(rule);
                    QualeLio.HelperClasses.RemoteWrapper.SetSmarthostServers(QualeLio.Global.CurrentUser, (string[])arr.ToArray(typeof(string)));
                }
            }
            catch { }
        }

        /// <summary>
        /// A missing or empty "add" value leaves the grid view from HideForm in place.
        /// </summary>
        public void AddIfRequested()
        {
            string str = Request.QueryString["add"];

            if (str == null || str == "")
            {
                return;
            }
            ShowForm();
        }

        private void LoadList()
        {
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnDelete);            

            // Columns are cleared and re-added on every call, so repeated loads do not stack
            // columns.
            HyperGrid1.Columns.Clear();
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("guid"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Item", GlobalString("@IPs")));
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            try
            {
                String[] arr = QualeLio.HelperClasses.RemoteWrapper.GetSmarterhostServers(QualeLio.Global.CurrentUser);                
                DataTable dt = new DataTable();
                dt.Columns.Add("img");
                dt.Columns.Add("Item");
                dt.Columns.Add("guid");
                dt.Columns.Add("deletelink");
                Array.Sort(arr);
                foreach (String str in arr)
                {
                    DataRow dr = dt.NewRow();
                    // A hyphen is what marks a range entry, matching how SaveTextImageButton_Click
                    // joins range bounds.
                    if (str.IndexOf("-") != -1)
                    {
                        dr["img"] = SkinImages + "Misc/IPRange.gif";
                    }
                    else
                    {
                        dr["img"] = SkinImages + "Misc/IP.gif";
                    }
                    dr["guid"] = str;
                    dr["Item"] = str.Replace("-", " - ");
                    dr["deletelink"] = String.Format("<a href='frmSmarthost.aspx?del={0}'>{1}</a>", HttpUtility.UrlEncode(str), GlobalString("@Delete"));
                    dt.Rows.Add(dr);
                }

                lblTotalCount.Text = String.Format(PageString("NumServers"), dt.Rows.Count);
                HyperGrid1.DataSource = dt;
                HyperGrid1.DataBind();
            }
            catch
            {
                // Any failure, including the remote fetch, shows this message. The columns were
                // already reset, but the grid is not rebound.
                ResultFailure = PageString("ErrorFailedToLoad");
            }
        }


        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // All three boxes are validated up front so the checks below can require exactly one
            // input kind.
            bool isIPAddr = AddIPAddress.Validate();
            bool isRangeStart = AddIPRangeStart.Validate();
            bool isRangeStop = AddIPRangeStop.Validate();

            // With no valid single IP, both range bounds must be valid: a valid start with an
            // invalid stop is rejected.
            if (!isIPAddr)
            {
                if (!isRangeStart || !isRangeStop)
                {
                    ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                    return;
                }            
            }
            if (isIPAddr)
            {
                // A valid single IP together with any valid range bound is rejected as ambiguous.
                if (isRangeStart || isRangeStop)
                {
                    ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                    return;
                }
            }

            string str = ""; 
            if(isIPAddr)
            {
                str = AddIPAddress.Text.Trim();			
            }
            else
            {
                str = AddIPRangeStart.Text.Trim() + "-" + AddIPRangeStop.Text.Trim();
            }
            AddRule(str);            
            HideForm();
            LoadList();
        }

        private void ShowForm()
        {
            // The grid footer is hidden along with the grid while the add form is shown.
            ShowGridFooter = false;

            tblAdd.Visible = true;
            HyperGrid1.Visible = false;
            divAdd.Visible = true;
            divAdd2.Visible = true;
            divView.Visible = false;
        }

        private void HideForm()
        {
            ShowGridFooter = true;

            tblAdd.Visible = false;
            HyperGrid1.Visible = true;
            divAdd.Visible = false;
            divAdd2.Visible = false;
            divView.Visible = true;
        }
    }
}
