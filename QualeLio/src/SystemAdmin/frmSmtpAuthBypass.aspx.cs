/*
 * Maintains the SMTP authentication bypass list, which holds single addresses and "start-stop"
 * ranges, and shows it in a grid with an add/edit form on the same page. The "edit" and "add"
 * query values switch the page to the form. Each change reads the whole list remotely, changes it
 * in memory and writes the full array back with SetSMTPAuthWhiteList. An entry is known only by
 * its address string, which is also the grid key and the edit query value. Saving removes any
 * entry with the same address and the entry being edited, then adds the new entry and reloads the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
    public partial class frmSmtpAuthBypass : CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            // Only Load and delete are wired here; SaveTextImageButton_Click is protected, which
            // lets the markup bind it.
            this.Load += new System.EventHandler(this.frmSmtpAuthBypass_Load);

            this.btnDelete.Click += new EventHandler(btnDelete_Click);

            base.OnInit(e);
        }

        /// <summary>
        /// CheckedRows yields the "guid" column, which LoadList fills with the address; each
        /// address costs a separate read and write of the whole list.
        /// </summary>
        void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string address in HyperGrid1.CheckedRows)
            {
                RemoveRule(address);
            }
            LoadList();
        }

        #region Page_Load

        void frmSmtpAuthBypass_Load(object sender, EventArgs e)
        {
            // The context menu is built on every request, while the form, any edit or add request
            // and the grid are handled only on the first one.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnDelete);

            if (!this.IsPostBack)
            {
                HideForm();
                EditIfRequested();
                AddIfRequested();
                LoadList();
            }
        }

        #endregion Page_Load

        /// <summary>
        /// Addresses are compared as exact strings; when none matches, selectedBypass keeps its
        /// null address and the unchanged list is written back. Any exception inside the try is
        /// ignored, so callers get no failure message.
        /// </summary>
        public void RemoveRule(string rule)
        {
            List<SMTPAuthBypass> bypassList = new List<SMTPAuthBypass>();
            foreach (SMTPAuthBypass bypass in RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser))
                bypassList.Add(bypass);

            try
            {
                // Find and remove rule
                SMTPAuthBypass selectedBypass = new SMTPAuthBypass();
                foreach (SMTPAuthBypass bypass in bypassList)
                {
                    if (rule == bypass.address)
                    {
                        selectedBypass = bypass;
                        break;
                    }
                }

                // Remove the selected address
                if (selectedBypass.address != null)
                    bypassList.Remove(selectedBypass);

                // Update the access list
                RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, bypassList.ToArray());
            }
            catch { }
        }

        /// <summary>
        /// The list is written only when Contains finds no equal entry; a failure is shown to the
        /// user through ResultFailure.
        /// </summary>
        public void AddRule(SMTPAuthBypass rule)
        {
            List<SMTPAuthBypass> bypassList = new List<SMTPAuthBypass>();
            foreach (SMTPAuthBypass bypass in RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser))
                bypassList.Add(bypass);

            try
            {                
                if (!bypassList.Contains(rule))
                {
                    bypassList.Add(rule);
                    RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, bypassList.ToArray());
                }
            }
            catch (Exception ex)
            {
                this.ResultFailure = ex.Message;
            }
        }

        /// <summary>
        /// A missing or empty "edit" value leaves the page in grid view.
        /// </summary>
        private void EditIfRequested()
        {
            string editAddress = this.Request.QueryString["edit"];
            if (editAddress == null || editAddress == "")
                return;
            ShowEditForm(editAddress);
        }

        /// <summary>
        /// Only whether "add" is present and non-empty matters; its value is not used.
        /// </summary>
        public void AddIfRequested()
        {
            string addAddress = this.Request.QueryString["add"];
            if (addAddress == null || addAddress == "")
                return;
            ShowForm();
        }

        /// <summary>
        /// Columns are cleared first, so repeated calls after delete or save do not stack columns.
        /// </summary>
        void LoadList()
        {
            HyperGrid1.Columns.Clear();
            HGUrlColumn editURL = new HGUrlColumn("editURL");
            HyperGrid1.Columns.Add(editURL);
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("guid"));
            HyperGrid1.Columns.Add(new HGDataColumn("Item", GlobalString("@IPs")));
            HyperGrid1.Columns.Add(new HGDataColumn("Description", GlobalString("@Description")));
            HyperGrid1.Columns.Add(new HGUrlColumn("editURL"));
            HyperGrid1.DoubleClickUrlColumn = editURL;
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            try
            {
                // Any failure while reading or binding is reported as FailedToLoad instead of
                // being thrown.
                SMTPAuthBypass[] bypassList = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser);
                DataTable dt = new DataTable();
                dt.Columns.Add("img");
                dt.Columns.Add("guid");
                dt.Columns.Add("Item");
                dt.Columns.Add("Description");
                dt.Columns.Add("editURL");
                dt.Columns.Add("deletelink");

                List<AuthBypassList> rules = new List<AuthBypassList>();
                for(int i = 0; i < bypassList.Length; i++)
                    rules.Add(new AuthBypassList(bypassList[i].description, bypassList[i].address));
                 
                foreach (AuthBypassList rule in rules)
                {
                    DataRow row = dt.NewRow();
                    // A hyphen marks a range, which gets the range icon and is shown with spaces,
                    // so "a-b" becomes "a - b".
                    if(rule.address.IndexOf("-") != -1)
                        row["img"] = SkinImages + "Misc/IPRange.gif";
                    else
                        row["img"] = SkinImages + "Misc/IP.gif";

                    row["guid"] = rule.address;
                    row["Item"] = rule.address.Replace("-", " - ");
                    row["Description"] = rule.description;
                    row["editURL"] = "frmSmtpAuthBypass.aspx?edit=" + rule.address;
                    row["deletelink"] = string.Format("<a href='frmSmtpAuthBypass.aspx?del={0}'>{1}</a>", HttpUtility.UrlEncode(rule.address), GlobalString("@Delete"));

                    dt.Rows.Add(row);
                }
                // The count comes from the rows built, which is one per stored entry.
                lblTotalCount.Text = string.Format(GlobalString("@NumAddresses"), dt.Rows.Count);
                HyperGrid1.DataSource = dt;
                HyperGrid1.DataBind();
            }
            catch
            {
                this.ResultFailure = PageString("FailedToLoad");
            }
        }

        /// <summary>
        /// Exactly one of two inputs must be valid: the single address, or both ends of the range.
        /// A valid single address together with any valid range field is rejected, and so is an
        /// invalid single address with either range end invalid.
        /// </summary>
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            bool singleAddress = AddIPAddress.Validate();
            bool rangeStart = AddIPRangeStart.Validate();
            bool rangeStop = AddIPRangeStop.Validate();

            if (!singleAddress)
            {
                if (!rangeStart || !rangeStop)
                {
                    this.ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                    return;
                }
            }
            if (singleAddress)
            {
                if (rangeStart || rangeStop)
                {
                    this.ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                    return;
                }
            }

            string rule = "";
            if (singleAddress)
            {
                rule = AddIPAddress.Text.Trim();
            }
            else
            {
                // Joins the two ends with "-", the same separator that ShowEditForm splits on and
                // LoadList uses to pick the range icon.
                rule = AddIPRangeStart.Text.Trim() + "-" + AddIPRangeStop.Text.Trim();
            }
            SMTPAuthBypass r = new SMTPAuthBypass();
            r.address = rule;
            r.description = txtDescription.Text;

            // Removing an entry with the same address first means the new description replaces the
            // old one instead of leaving a duplicate.
            foreach (SMTPAuthBypass b in RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser))
            {
                if (b.address == r.address)
                {
                    RemoveRule(b.address);
                    break;
                }
            }

            // When editing, the original entry is removed as well, so changing the address acts as
            // a rename.
            if (this.Request.QueryString["edit"] != null && this.Request.QueryString["edit"] != "")
            {
                RemoveRule(this.Request.QueryString["edit"].ToString());
            }

            AddRule(r);
            
            HideForm();

            LoadList();
        }

        /// <summary>
        /// HideForm and ShowForm are exact opposites: grid with footer, or add/edit form with its
        /// cancel button.
        /// </summary>
        private void HideForm()
        {
            this.ShowGridFooter = true;
            divAdd.Visible = false;
            CancelTextImageButton.Visible = false;
            divView.Visible = true;
            tblAdd.Visible = false;
            HyperGrid1.Visible = true;
        }
        private void ShowForm()
        {
            this.ShowGridFooter = false;
            divAdd.Visible = true;
            CancelTextImageButton.Visible = true;
            divView.Visible = false;
            tblAdd.Visible = true;
            HyperGrid1.Visible = false;
        }

        /// <summary>
        /// If no entry matches editAddress, the form opens blank.
        /// </summary>
        private void ShowEditForm(string editAddress)
        {
            ShowForm();
            foreach (SMTPAuthBypass b in RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser))
            {
                if (b.address == editAddress)
                {
                    // Split always returns at least one part: two parts fill the range boxes, and
                    // one part, meaning no hyphen, fills the single address box.
                    string[] range = b.address.Split('-');
                    if (range.Length > 1)
                    {
                        AddIPRangeStart.Text = range[0];
                        AddIPRangeStop.Text = range[1];
                    }
                    else if (range.Length > 0)
                    {
                        AddIPAddress.Text = range[0];
                    }

                    txtDescription.Text = b.description;
                    break;
                }
            }
            return;
        }

        /// <summary>
        /// A plain pair of description and address, copied from each entry and used only to build
        /// the grid rows in LoadList.
        /// </summary>
        private class AuthBypassList
        {
            public string description = "";
            public string address = "";

            public AuthBypassList(string description, string address)
            {
                this.description = description;
                this.address = address;
            }
        }

    }
}
