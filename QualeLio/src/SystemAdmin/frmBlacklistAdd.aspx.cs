/*
 * Code-behind for a page that adds or edits one IP address or range on the blacklist or the
 * whitelist. The query string sets the mode ("add" or "edit") and the list ("black" or "white"),
 * and optionally a popup layout, a preset IP and a service. On the first request the form is
 * filled, and in edit mode the checkboxes and description come from the lists currently stored. On
 * save, the edited value is first removed from every service of the list, and then the entry is
 * added to each checked service and removed from each unchecked one. Every add or remove fetches
 * the whole list for one server type through RemoteWrapper.GetIpAccess and writes it back with
 * SetIpAccess only when it has changed.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
	public class frmBlackListAdd : HelperClasses.CustomPage
	{
		#region Private Properties
		/// <summary>
		/// A value of -1 means not yet decided, 0 means add and 1 means edit. SetPageType sets it
		/// the first time one of the properties below is read.
		/// </summary>
		private int pageMode = -1;
		/// <summary>
		/// A value of -1 means not yet decided, 0 means whitelist and 1 means blacklist.
		/// </summary>
		private int entryType = -1;

        /// <summary>
        /// When neither "add" nor "edit" is in the query string, pageMode stays -1 and SetPageType
        /// runs again on every read. In that case both IsAddMode and IsEditMode are false.
        /// </summary>
        private bool IsAddMode
        {
            get
            {
                if (pageMode == -1)
                    SetPageType();

                return pageMode == 0;
            }
        }

        private bool IsEditMode
        {
            get
            {
                if (pageMode == -1)
                    SetPageType();

                return pageMode == 1;
            }
        }

        private bool IsWhiteListEntry
        {
            get
            {
                if (entryType == -1)
                    SetPageType();

                return entryType == 0;
            }
        }

        private bool IsBlackListEntry
        {
            get
            {
                if (entryType == -1)
                    SetPageType();

                return entryType == 1;
            }
        }

        /// <summary>
        /// "add" takes priority over "edit", and its value is lowercased to choose the list. For
        /// example, ?edit=WhiteList gives pageMode 1 and entryType 0.
        /// </summary>
        private void SetPageType()
        {
            string queryStringVal = Request.QueryString["add"];
            string queryStringEdit = Request.QueryString["edit"];

            string t = "";

            if (!string.IsNullOrEmpty(queryStringVal))
            {
                pageMode = 0;
                t = queryStringVal.ToLowerInvariant();
            }
            else if (!string.IsNullOrEmpty(queryStringEdit))
            {
                pageMode = 1;
                t = queryStringEdit.ToLowerInvariant();
            }

            // "black" is tested first, so a value containing both words counts as a blacklist. A
            // value with neither word, or no parameter at all, leaves entryType at -1.
            if (t.Contains("black"))
            {
                entryType = 1;
            }
            else if (t.Contains("white"))
            {
                entryType = 0;
            }
        }
		#endregion

		#region Web Controls

        #region HtmlControls
        protected System.Web.UI.HtmlControls.HtmlTable maintable;
        protected System.Web.UI.HtmlControls.HtmlTableRow IPEditRow1;
        protected System.Web.UI.HtmlControls.HtmlTableRow IPEditRow2;
        protected System.Web.UI.HtmlControls.HtmlTableRow IPEditRow3;
        protected System.Web.UI.HtmlControls.HtmlTableRow trImap;
        protected System.Web.UI.HtmlControls.HtmlTableRow trGreylist;
        #endregion

        #region WebControls
        protected System.Web.UI.WebControls.CheckBox AddSMTPBox;
        protected System.Web.UI.WebControls.CheckBox AddPOPBox;
        protected System.Web.UI.WebControls.CheckBox AddIMAPBox;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        #endregion

        #region HyperControls
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnPopupSave;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPAddress;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStart;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStop;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox AddGreyListBox;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        #endregion

        #region Passthru

        #endregion

        #region Properties
        #endregion

        #region Methods
        #endregion

		#endregion

		#region Events

        override protected void OnInit(EventArgs e)
        {
            Load += new EventHandler(frmBlackList_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// ASP.NET only lets the master page change up to PreInit, so the popup master, a
        /// theme-specific InnerPopup.master, has to be chosen here.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (!(string.IsNullOrEmpty(Request.QueryString["popup"])))
            {
                MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + Theme + "/InnerPopup.master";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Popup layout: Cancel closes the popup through client script, and btnPopupSave takes
            // the place of SaveTextImageButton. IPEditRow2 and IPEditRow3 are hidden, and the
            // description box shrinks to three rows.
            if (Request.QueryString["popup"] != null && !string.IsNullOrEmpty(Request.QueryString["popup"]))
            {
                CancelTextImageButton.Visible = true;
                CancelTextImageButton.NavigateURL = "";
                CancelTextImageButton.ClientSideScriptOnClick = "ClosePopup();";

                btnPopupSave.Visible = true;
                SaveTextImageButton.Visible = false;

                IPEditRow2.Visible = false;
                IPEditRow3.Visible = false;

                txtDescription.Rows = 3;

                maintable.Attributes["class"] = "TabStripContent";

                // PreRender runs after posted values are loaded, so setting the text on a postback
                // would overwrite what the user typed. The value is applied only on the first
                // request.
                if (!IsPostBack && !string.IsNullOrEmpty(Request.QueryString["ip"]))
                    AddIPAddress.Text = Request.QueryString["ip"];

                // The "mode" value chooses which service box starts checked. A missing or
                // unrecognized value checks all three.
                if (!IsPostBack)
                switch (Request.QueryString["mode"])
                {
                    case "POP":
                        AddPOPBox.Checked = true;
                        break;
                    case "SMTP":
                        AddSMTPBox.Checked = true;
                        break;
                    case "IMAP":
                        AddIMAPBox.Checked = true;
                        break;
                    default:
                        AddPOPBox.Checked = true;
                        AddSMTPBox.Checked = true;
                        AddIMAPBox.Checked = true;
                        break;
                }
            }
        }

        private void frmBlackList_Load(object sender, System.EventArgs e)
        {
            // When entryType is still undecided, IsWhiteListEntry is false and the title falls
            // back to the blacklist string.
            Title = IsWhiteListEntry ? GlobalString("@Whitelist") : GlobalString("@Blacklist");
            
		    // The form is filled only on the first request, so on a postback the values the user
		    // edited reach the save handler unchanged.
		    if (!(IsPostBack))
			{
				if (IsAddMode)
				{
					ShowAddIfRequested();
				}
				else if (IsEditMode)
				{
					ShowEditIfRequested();
				}
			}

            // This runs on every request, so the lite version never shows the IMAP or greylist
            // rows, even after a postback.
            if (HelperClasses.Licensing.Licensing.IsLiteVersion)
            {
                trImap.Visible = false;
                trGreylist.Visible = false;
            }
        }
        #endregion

        #region Events
        #endregion
        #region Member Methods

        #region Site Methods

        /// <summary>
        /// Sets the Cancel target and the checkbox labels for the chosen list. Any entry that is
        /// not a blacklist entry, including an undecided one, gets the whitelist labels. The
        /// greylist box is hidden for blacklist entries.
        /// </summary>
        public void ShowAddIfRequested()
        {
            CancelTextImageButton.Visible = true;
            HideTabStripBreak = true;

            if (IsBlackListEntry)
            {
                CancelTextImageButton.NavigateURL = "frmBlackList.aspx";
                AddSMTPBox.Text = PageString("BlacklistSMTP");
                AddPOPBox.Text = PageString("BlacklistPOP");
                AddIMAPBox.Text = PageString("BlacklistIMAP");
                AddGreyListBox.Visible = false;
            }
            else
            {
                CancelTextImageButton.NavigateURL = "frmWhiteList.aspx";
                AddSMTPBox.Text = PageString("WhitelistSMTP");
                AddPOPBox.Text = PageString("WhitelistPOP");
                AddIMAPBox.Text = PageString("WhitelistIMAP");
            }
        }

        public void ShowEditIfRequested()
        {
            string item = Request.QueryString["item"];

            CancelTextImageButton.Visible = true;
            HideTabStripBreak = true;

            if (item.IndexOf("-") != -1)
            {
                AddIPRangeStart.Text = item.Substring(0, item.IndexOf('-')).Trim();
                AddIPRangeStop.Text = item.Substring(item.IndexOf('-') + 1).Trim();
            }
            else
            {
                AddIPAddress.Text = item.Trim();
            }

            if (IsBlackListEntry)
            {
                CancelTextImageButton.NavigateURL = "frmBlackList.aspx";
                AddGreyListBox.Visible = false;

                AddSMTPBox.Text = PageString("BlacklistSMTP");
                AddPOPBox.Text = PageString("BlacklistPOP");
                AddIMAPBox.Text = PageString("BlacklistIMAP");

                // Each InList call fetches that server type's whole list again, so filling the
                // form makes four remote reads plus one more for the description. The lookups use
                // the untrimmed item string.
                AddSMTPBox.Checked = InList(item, ServerType.SMTP, IPAccessDataType.Blacklist);
                AddPOPBox.Checked = InList(item, ServerType.POP3, IPAccessDataType.Blacklist);
                AddIMAPBox.Checked = InList(item, ServerType.IMAP4, IPAccessDataType.Blacklist);
                // Greylist membership is read for the blacklist too, even though the box is hidden
                // on that branch.
                AddGreyListBox.Checked = InList(item, ServerType.GreylistDisableRcptTo, IPAccessDataType.Blacklist);

                // Descriptions are stored per service, so only the first checked one is shown, in
                // the order SMTP, POP, IMAP, greylist. Saving then writes that one text to every
                // checked service.
                if (AddSMTPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.SMTP, IPAccessDataType.Blacklist);
                else if (AddPOPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.POP3, IPAccessDataType.Blacklist);
                else if (AddIMAPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.IMAP4, IPAccessDataType.Blacklist);
                else if (AddGreyListBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.GreylistDisableRcptTo, IPAccessDataType.Blacklist);
                else
                    txtDescription.Text = "";
            }
            else
            {
                CancelTextImageButton.NavigateURL = "frmWhiteList.aspx";
                AddSMTPBox.Text = PageString("WhitelistSMTP");
                AddPOPBox.Text = PageString("WhitelistPOP");
                AddIMAPBox.Text = PageString("WhitelistIMAP");

                AddSMTPBox.Checked = InList(item, ServerType.SMTP, IPAccessDataType.Whitelist);
                AddPOPBox.Checked = InList(item, ServerType.POP3, IPAccessDataType.Whitelist);
                AddIMAPBox.Checked = InList(item, ServerType.IMAP4, IPAccessDataType.Whitelist);
                AddGreyListBox.Checked = InList(item, ServerType.GreylistDisableRcptTo, IPAccessDataType.Whitelist);

                if (AddSMTPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.SMTP, IPAccessDataType.Whitelist);
                else if (AddPOPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.POP3, IPAccessDataType.Whitelist);
                else if (AddIMAPBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.IMAP4, IPAccessDataType.Whitelist);
                else if (AddGreyListBox.Checked)
                    txtDescription.Text = GetDescription(item, ServerType.GreylistDisableRcptTo, IPAccessDataType.Whitelist);
                else
                    txtDescription.Text = "";
            }
        }

        private bool InList(string itemval, ServerType st, IPAccessDataType dt)
        {
            IPAccessData[] currValues = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, st);

            foreach (IPAccessData accessData in currValues)
            {
                if (accessData.address == itemval && accessData.type == dt)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the description of the first matching entry, using the same matching rule as
        /// InList, or an empty string when none matches.
        /// </summary>
        private string GetDescription(string itemval, ServerType st, IPAccessDataType dt)
        {
            IPAccessData[] currValues = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, st);

            foreach (IPAccessData accessData in currValues)
            {
                if (accessData.address == itemval && accessData.type == dt)
                {
                    return accessData.description;
                }
            }

            return "";
        }

        /// <summary>
        /// Rebuilds the list without every entry that matches both the address and the list type.
        /// Duplicates are removed too, and entries of the other list type for the same address are
        /// kept.
        /// </summary>
        private void RemoveBlackWhitelistItem(string itemval, ServerType st, IPAccessDataType dt)
        {
            IPAccessData[] currValues = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, st);

            ArrayList newValues = new ArrayList(currValues.Length);

            foreach (IPAccessData accessData in currValues)
            {
                if (accessData.address != itemval || accessData.type != dt)
                {
                    newValues.Add(accessData);
                }
            }

            // A write happens only when something was removed, so removing an address that is not
            // on the list makes no remote call.
            if (newValues.Count != currValues.Length)
            {
                currValues = (IPAccessData[])newValues.ToArray(typeof(IPAccessData));
                HelperClasses.RemoteWrapper.SetIpAccess(Global.CurrentUser, currValues, st);
            }
        }

        private void RemoveBlacklist(string itemval, ServerType st)
        {
            RemoveBlackWhitelistItem(itemval, st, IPAccessDataType.Blacklist);
        }

        private void RemoveWhitelist(string itemval, ServerType st)
        {
            RemoveBlackWhitelistItem(itemval, st, IPAccessDataType.Whitelist);
        }

        /// <summary>
        /// Updates the description on every entry that matches the address and list type, or
        /// appends a new entry when none matches. For example, a list of 3 with no match becomes 4
        /// and is saved. A match that already has the same description causes no write.
        /// </summary>
        private void AddBlackWhitelistItem(string itemval, string itemDesc, ServerType st, IPAccessDataType dt)
        {
            bool found = false;
            bool updatedDesc = false;
            IPAccessData[] currValues = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, st);
            ArrayList newValues = new ArrayList(currValues.Length);
            for (int i = 0; i < currValues.Length; i++)
            {
                if (currValues[i].address == itemval && currValues[i].type == dt)
                {
                    found = true;
                    if (currValues[i].description != itemDesc)
                    {
                        updatedDesc = true;
                        // The element is changed before it is added to newValues, so the updated
                        // description is what gets written back.
                        currValues[i].description = itemDesc;
                    }
                }
                
                newValues.Add(currValues[i]);
            }

            if (!found)
            {
                IPAccessData newItem = new IPAccessData();
                newItem.address = itemval;
                newItem.description = itemDesc;
                newItem.type = dt;
                newValues.Add(newItem);
            }

            // Changing only a description does not change the count, so updatedDesc is what
            // triggers the write in that case.
            if (newValues.Count != currValues.Length || updatedDesc)
            {
                currValues = (IPAccessData[])newValues.ToArray(typeof(IPAccessData));
                HelperClasses.RemoteWrapper.SetIpAccess(Global.CurrentUser, currValues, st);
            }
        }

        private void AddBlacklist(string itemval, string itemDesc, ServerType st)
        {
            AddBlackWhitelistItem(itemval, itemDesc, st, IPAccessDataType.Blacklist);
        }

        private void AddWhitelist(string itemval, string itemDesc, ServerType st)
        {
            AddBlackWhitelistItem(itemval, itemDesc, st, IPAccessDataType.Whitelist);
        }

        /// <summary>
        /// Validate runs on all three boxes, since each result is stored before the test. A save
        /// needs either a valid single address with both range boxes invalid, or no valid single
        /// address and a valid start and stop. For example, a single IP plus only a range start is
        /// rejected.
        /// </summary>
        protected void SaveTextImageButton_Click(Object sender, EventArgs e)
        {
            bool singleIPEntered = AddIPAddress.Validate();
            bool startRangeEntered = AddIPRangeStart.Validate();
            bool endRangeEntered = AddIPRangeStop.Validate();

            // Ensure they entered a single IP or a full range
            if (!singleIPEntered && (!startRangeEntered || !endRangeEntered))
            {
                ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                return;
            }
            else if (singleIPEntered && (startRangeEntered || endRangeEntered))
            {
                ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                return;
            }

            // In edit mode the original value from the query string is the one removed, which lets
            // an edit change the address itself.
            string editedIPValue = Request.QueryString["item"];
            string ipValueToSave = "";
            if (singleIPEntered)
                ipValueToSave = AddIPAddress.Text.Trim();
            else
                ipValueToSave = AddIPRangeStart.Text.Trim() + "-" + AddIPRangeStop.Text.Trim();

            // An edit first clears the old value from every service of the list and then adds the
            // new value under the checked services. A service unchecked during the edit therefore
            // ends up without the entry.
            if (IsAddMode)
            {
                AddIpEntry(ipValueToSave);
            }
            else
            {
                RemoveIpEntry(editedIPValue);
                AddIpEntry(ipValueToSave);
            }

            // In popup mode the page is not redirected. A startup script closes the popup on the
            // rendered response.
            if (!string.IsNullOrEmpty(Request.QueryString["popup"]))
            {
                ClientScript.RegisterStartupScript(GetType(), "Close", "ClosePopup();", true);
            }
            else if (IsBlackListEntry)
            {
                Response.Redirect("frmBlacklist.aspx");
            }
            else
            {
                Response.Redirect("frmWhitelist.aspx");
            }
        }

        /// <summary>
        /// Each checked service adds the entry or updates its description, and each unchecked
        /// service removes it. The greylist service is handled only for whitelist entries. When
        /// entryType is undecided, nothing is written.
        /// </summary>
        private void AddIpEntry(string entry)
        {
            // The same description goes to every checked service.
            string description = txtDescription.Text;
            if (IsBlackListEntry)
            {
                if (AddSMTPBox.Checked)
                {
                    AddBlacklist(entry, description, ServerType.SMTP);
                }
                else
                {
                    RemoveBlacklist(entry, ServerType.SMTP);
                }
                if (AddPOPBox.Checked)
                {
                    AddBlacklist(entry, description, ServerType.POP3);
                }
                else
                {
                    RemoveBlacklist(entry, ServerType.POP3);
                }
                if (AddIMAPBox.Checked)
                {
                    AddBlacklist(entry, description, ServerType.IMAP4);
                }
                else
                {
                    RemoveBlacklist(entry, ServerType.IMAP4);
                }
            }
            else if (IsWhiteListEntry)
            {
                if (AddSMTPBox.Checked)
                {
                    AddWhitelist(entry, description, ServerType.SMTP);
                }
                else
                {
                    RemoveWhitelist(entry, ServerType.SMTP);
                }
                if (AddPOPBox.Checked)
                {
                    AddWhitelist(entry, description, ServerType.POP3);
                }
                else
                {
                    RemoveWhitelist(entry, ServerType.POP3);
                }
                if (AddIMAPBox.Checked)
                {
                    AddWhitelist(entry, description, ServerType.IMAP4);
                }
                else
                {
                    RemoveWhitelist(entry, ServerType.IMAP4);
                }
                if (AddGreyListBox.Checked)
                {
                    AddWhitelist(entry, description, ServerType.GreylistDisableRcptTo);
                }
                else
                {
                    RemoveWhitelist(entry, ServerType.GreylistDisableRcptTo);
                }
            }
        }

        /// <summary>
        /// Removes the entry from every service of the list, and for the whitelist also from the
        /// greylist service. Each call is a separate fetch and, if anything changed, a separate
        /// write.
        /// </summary>
        private void RemoveIpEntry(string entry)
        {
            if (IsBlackListEntry)
            {
                RemoveBlacklist(entry, ServerType.SMTP);
                RemoveBlacklist(entry, ServerType.POP3);
                RemoveBlacklist(entry, ServerType.IMAP4);
            }
            else if (IsWhiteListEntry)
            {
                RemoveWhitelist(entry, ServerType.SMTP);
                RemoveWhitelist(entry, ServerType.POP3);
                RemoveWhitelist(entry, ServerType.IMAP4);
                RemoveWhitelist(entry, ServerType.GreylistDisableRcptTo);
            }
        }

        #endregion
        #endregion
    }
}
