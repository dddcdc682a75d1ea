/*
 * Adds or edits one folder auto-clean rule in the global mail settings. A non-empty "edit" query
 * value selects edit mode: SetupEdit fills the form from the rule with that Guid, and SaveEdit
 * writes the form back in that rule's place. Otherwise SetupNew fills in defaults and SaveNew
 * appends a rule with a fresh Guid. A rule is either size based, with a threshold and a goal in
 * MB, or date based, with a number of days, as chosen by drpType; its handler shows only the
 * matching rows. Both save paths read the current settings again just before writing the whole
 * list back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using QualeLio.HelperClasses;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
    public partial class frmFolderAutoCleanAdd : CustomPage
    {
        /// <summary>
        /// Returns "" both when the parameter is absent and when it is empty, so callers only
        /// compare against "" to tell a new rule from an edit.
        /// </summary>
        private string EditGuid
        {
            get
            {
                if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
                    return Request.QueryString["edit"];
                else return "";
            }
        }

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            drpType.SelectedIndexChanged += new EventHandler(drpType_SelectedIndexChanged);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@FolderAutoClean");
            if (!IsPostBack)
            {
                drpType.Items.Add(new ListItem(GlobalString("@Size"), "size"));
                drpType.Items.Add(new ListItem(GlobalString("@Date"), "date"));

                LoadFolders();

                if (EditGuid != "")
                    SetupEdit();
                else
                    SetupNew();

                // Setting SelectedValue in code does not raise SelectedIndexChanged, so the
                // handler is called directly to show the rows for the initial type.
                drpType_SelectedIndexChanged(null, null);
            }
        }

        public void LoadFolders()
        {
            // Clearing first keeps the list from doubling if this runs again. Each value equals
            // its text, so a rule's FolderName must match one of these four names to be selected
            // directly.
            ddFolder.Items.Clear();
            ddFolder.Items.Add(new ListItem("Deleted Items", "Deleted Items"));
            ddFolder.Items.Add(new ListItem("Junk E-Mail", "Junk E-Mail"));
            ddFolder.Items.Add(new ListItem("Sent Items", "Sent Items"));
            ddFolder.Items.Add(new ListItem("Inbox", "Inbox"));
        }

        public void SetupNew()
        {
            chkEnable.Checked = true;
            drpType.SelectedValue = "size";
            // All three boxes are filled, even though only one type's rows are shown, because both
            // save methods parse every box before they look at the type.
            txtBefore.Text = "10";
            txtAfter.Text = "5";
            txtDays.Text = "30";
        }

        public void SetupEdit()
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            AutoCleanSetting edit = null;
            // The loop has no break, so if several rules share the Guid, the last one wins.
            foreach (AutoCleanSetting rule in settings.autoCleanGlobalSettings)
            {
                if (rule.Guid == EditGuid)
                    edit = rule;
            }
            if (edit == null)
            {
                // No rule has this Guid, so the page returns to the rule list.
                Response.Redirect("frmFolderAutoClean.aspx");
                return;
            }

            try
            {
                // DropDownList throws when the value is not among its items. The fallback then
                // retries while ignoring case, so a stored "inbox" selects "Inbox". Any failure
                // there, such as a null FolderName, is ignored and the default selection stays.
                ddFolder.SelectedValue = edit.FolderName;
            }
            catch
            {
                try
                {
                    foreach (ListItem item in ddFolder.Items)
                    {
                        if (item.Value.ToLowerInvariant() == edit.FolderName.ToLowerInvariant())
                            ddFolder.SelectedValue = item.Value;
                    }
                }
                catch { }
            }

            chkEnable.Checked = edit.Enabled;

            if (edit.Type == EvbeDex.ZallaLio.Remoting.AutoCleanType.Size)
            {
                drpType.SelectedValue = "size";
                txtBefore.Text = edit.ProcessThresholdMB.ToString();
                txtAfter.Text = edit.ProcessGoalMB.ToString();
                // The hidden days box gets the new-rule default so that SaveEdit can still parse
                // it. The date branch does the same for the two size boxes.
                txtDays.Text = "30";
            }
            else
            {
                drpType.SelectedValue = "date";
                txtBefore.Text = "10";
                txtAfter.Text = "5";
                txtDays.Text = edit.ThresholdDays.ToString();
            }
        }

        public void SaveEdit()
        {
            AutoCleanSetting edit = null;

            int before, after, days;

            try
            {
                // All three values are parsed whatever the type, so a non-integer in a hidden box
                // also ends with @AutoCleanValueIncorrect.
                before = Int32.Parse(txtBefore.Text);
                after = Int32.Parse(txtAfter.Text);
                days = Int32.Parse(txtDays.Text);

                if (drpType.SelectedValue.ToLowerInvariant() == "size")
                {
                    // A size rule needs its goal below its threshold. Before 10 and after 5
                    // passes, while 5 and 5, or 4 and 5, give @AutoCleanErrorMustBeGreater. The
                    // threshold must also be at least 1.
                    if (after >= before)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorMustBeGreater");
                        return;
                    }
                    else if (before < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    else
                    {
                        // The five-argument constructor makes a size rule and the four-argument
                        // one below makes a date rule. Both keep EditGuid, so the rule keeps its
                        // identity.
                        edit = new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, before, after);
                    }
                }
                else
                {
                    if (days < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    else
                    {
                        edit = new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, days);
                    }
                }
            }
            catch
            {
                ResultFailure = GlobalString("@AutoCleanValueIncorrect");
                return;
            }

            // The settings are fetched after validation, so the list written back holds the latest
            // rules.
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            List<AutoCleanSetting> list = new List<AutoCleanSetting>();
            // Copies the rules in order and puts the new version at the position of the matching
            // Guid. If no rule matches any more, the list is saved unchanged and the edit is
            // dropped.
            foreach (AutoCleanSetting rule in settings.autoCleanGlobalSettings)
            {
                if (rule.Guid == EditGuid)
                {
                    list.Add(edit);
                }
                else
                {
                    list.Add(rule);
                }
            }
            // The whole settings object is written back, not just the one rule.
            settings.autoCleanGlobalSettings = list.ToArray();
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
            Response.Redirect("frmFolderAutoClean.aspx?view=true");
        }

        public void SaveNew()
        {
            AutoCleanSetting newset = null;
            int before, after, days;

            try
            {
                before = Int32.Parse(txtBefore.Text);
                after = Int32.Parse(txtAfter.Text);
                days = Int32.Parse(txtDays.Text);

                // Uses the same validation as SaveEdit; only the Guid handling differs.
                if (drpType.SelectedValue.ToLowerInvariant() == "size")
                {
                    if (after >= before)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorMustBeGreater");
                        return;
                    }
                    else if (before < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    else
                    {
                        // The new Guid is the identity that later ?edit= requests look up.
                        Guid guid = Guid.NewGuid();
                        newset = new AutoCleanSetting(guid.ToString(), ddFolder.SelectedValue, chkEnable.Checked, before, after);
                    }
                }
                else
                {
                    if (days < 1)
                    {
                        ResultFailure = GlobalString("@AutoCleanErrorNegative");
                        return;
                    }
                    else
                    {
                        newset = new AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, chkEnable.Checked, days);
                    }
                }
            }
            catch
            {
                ResultFailure = GlobalString("@AutoCleanValueIncorrect");
                return;
            }

            GlobalMailSettingsData curset = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            List<AutoCleanSetting> newilist = new List<AutoCleanSetting>();
            foreach (AutoCleanSetting rule in curset.autoCleanGlobalSettings)
            {
                newilist.Add(rule);
            }
            // The new rule goes after all existing rules.
            newilist.Add(newset);
            curset.autoCleanGlobalSettings = newilist.ToArray();
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, curset);
            Response.Redirect("frmFolderAutoClean.aspx?view=true");
        }

        public void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Picks the save path with the same test that Page_Load used to pick the setup.
            if (EditGuid != "")
                SaveEdit();
            else
                SaveNew();
        }

        protected void drpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Compares exactly with "size", unlike the save methods, which lower-case the value
            // first. Any other value shows the date row.
            if (drpType.SelectedValue == "size")
            {
                trSize1.Visible = true;
                trSize2.Visible = true;
                trDate.Visible = false;
            }
            else
            {
                trSize1.Visible = false;
                trSize2.Visible = false;
                trDate.Visible = true;
            }
        }
    }
}
