/*
 * Lists the folder auto-clean rules stored in the global mail settings in a grid, removes the
 * checked rules and saves two page-wide option checkboxes. Every read and write goes through
 * RemoteWrapper.GetGlobalMailSettings and SetGlobalMailSettings for the current user. LoadData
 * rebuilds the grid from the fetched settings, with one row per rule built by CreateRow. It runs
 * on the first request and again after each save and delete, so the grid always shows what the
 * server holds. Saving and deleting both fetch the full settings object, change part of it and
 * write the whole object back.
 */
using System;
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
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Text;
using System.Collections.Generic;

namespace QualeLio.SystemAdmin
{
	public class frmFolderAutoClean : HelperClasses.CustomPage
	{
		#region Controls
		protected ButtonBarIcon SaveTextImageButton;
		protected ButtonBarIcon AddTextImageButton;
		protected ButtonBarEditIcon btnEdit;
		protected ButtonBarDeleteIcon btnDelete;
		protected RadTabStrip TabStrip;
		protected Tab Tab1;
		protected Tab Tab2;
		protected RadMultiPage MP1;
		protected PageView OptionsTab;
		protected System.Web.UI.WebControls.CheckBox chkAllowDomainOverride;
		protected GlobalizedCheckbox chkAllowInbox;
		protected PageView FoldersTab;
		protected HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected HyperGrid HyperGrid1;
		#endregion

		#region Page Load

		protected override void OnInit(EventArgs e)
		{
			// The Load handler is attached here, before base.OnInit, so it runs in the normal Load
			// phase.
			Load += new EventHandler(frmFolderAutoClean_Load);
			btnDelete.Click += new EventHandler(btnDelete_Click);
			base.OnInit(e);
		}

		void btnDelete_Click(object sender, EventArgs e)
		{
			// Each checked row's id triggers its own fetch, filter and write, so a removal made in
			// one pass is already on the server for the next pass. Ids are compared to rule Guids
			// case-insensitively. An id that matches no rule still causes an unchanged list to be
			// written back.
			foreach (string id in HyperGrid1.CheckedRows)
			{
				GlobalMailSettingsData globalSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				List<AutoCleanSetting> settingsList = new List<AutoCleanSetting>();
				foreach (AutoCleanSetting setting in globalSettings.autoCleanGlobalSettings)
				{
					if (setting.Guid.ToLowerInvariant() != id.ToLowerInvariant())
						settingsList.Add(setting);
				}
				globalSettings.autoCleanGlobalSettings = settingsList.ToArray();
				HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalSettings);
			}
			// Reloads the grid so the removed rules disappear from it.
			LoadData();
		}

		private void frmFolderAutoClean_Load(object sender, System.EventArgs e)
		{
			this.Title = GlobalString("@FolderAutoClean");
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);

			chkAllowDomainOverride.Text = PageString("AllowDomainOverride");
			// Data and tab selection are set up only on the first request. On postbacks the
			// controls keep their posted state, and the save and delete handlers call LoadData
			// themselves.
			if (!IsPostBack)
			{
				RadHelper.Setup(TabStrip, MP1, this);
				LoadData();
				// Any non-empty "view" query value opens the second tab, but only when that tab is
				// enabled.
				if (Request.QueryString["view"] != null && Request.QueryString["view"] != "" && TabStrip.Tabs[1].Enabled == true)
				{
					TabStrip.Tabs[1].Selected = true;
					MP1.PageViews[1].Selected = true;
				}
			}
		}

		private void LoadData()
		{
			GlobalMailSettingsData dt = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			chkAllowDomainOverride.Checked = dt.autoCleanAllowDomainOverride;
            chkAllowInbox.Checked = dt.autoCleanAllowInbox;

			// Columns are cleared first because LoadData runs again after every save and delete,
			// and adding them again would duplicate them.
			HyperGrid1.Columns.Clear();
			HyperGrid1.Columns.Add(new HGCheckBoxColumn("uid"));
			HyperGrid1.Columns.Add(new HGImageColumn("imgLink", "{0}"));
			HyperGrid1.Columns[1].CssClass = "SmallImage";
			HyperGrid1.Columns.Add(new HGDataColumn("item", GlobalString("@Folder")));
			HyperGrid1.Columns.Add(new HGDataColumn("Type", GlobalString("@Type")) { HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center });
			HyperGrid1.Columns.Add(new HGDataColumn("More", GlobalString("@Settings")));

			HGUrlColumn editUrlColumn = new HGUrlColumn("editUrl");
			HyperGrid1.Columns.Add(editUrlColumn);
			// Double-clicking a row opens that row's editUrl.
			HyperGrid1.DoubleClickUrlColumn = editUrlColumn;
			// Pressing the Delete key in the grid runs the same command as the delete button.
			HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

			DataTable dtOut = new DataTable();
			dtOut.Columns.Add("Item");
			dtOut.Columns.Add("Type");
			dtOut.Columns.Add("More");
			dtOut.Columns.Add("uid");
			dtOut.Columns.Add("imgLink");
			dtOut.Columns.Add("editUrl");
			dtOut.Columns.Add("deleteLink");

			foreach (AutoCleanSetting setting in dt.autoCleanGlobalSettings)
				CreateRow(setting, dtOut);

			HyperGrid1.DataSource = dtOut;
			HyperGrid1.DataBind();
		}

		private void CreateRow(EvbeDex.ZallaLio.Remoting.AutoCleanSetting setting, DataTable dt)
		{
			DataRow NewRow = dt.NewRow();

			NewRow["Item"] = EvbeDex.Common.Text.FolderNameTranslater.Translate(setting.FolderName);
			// Enabled rules get the green icon and disabled rules the red one.
			string img = SkinImages + "Misc/Green.gif";
			if (!setting.Enabled)
				img = SkinImages + "Misc/Red.gif";

			NewRow["uid"] = setting.Guid;
			NewRow["imgLink"] = img;
			// The edit link passes the rule's Guid, which is the same value stored in the "uid"
			// checkbox column that delete reads.
			NewRow["editUrl"] = "frmFolderAutoCleanAdd.aspx?edit=" + setting.Guid;
			// A Type other than Date or Size leaves the Type and More cells empty.
			switch (setting.Type)
			{
				case AutoCleanType.Date:
					NewRow["Type"] = GlobalString("@Date");
                    // ThresholdDays is the only argument to the localized template.
                    NewRow["More"] = String.Format(GlobalString("@AutoCleanDateSettingsTemplate"), setting.ThresholdDays);
					break;
				case AutoCleanType.Size:
					NewRow["Type"] = GlobalString("@Size");
                    // ProcessThresholdMB fills {0} and ProcessGoalMB fills {1} of the localized
                    // template.
                    NewRow["More"] = String.Format(GlobalString("@AutoCleanSizeSettingsTemplate"), setting.ProcessThresholdMB, setting.ProcessGoalMB);
					break;
			}

            NewRow["deleteLink"] = String.Format("<a href=\"frmFolderAutoClean.aspx?del={0}\">{1}</a>", setting.Guid, GlobalString("@delete"));

			dt.Rows.Add(NewRow);
		}

		#endregion

		#region Save Data


        /// <summary>
        /// The full settings object is fetched first so that only the two flags change and the
        /// auto-clean rule list is written back as it was. Any exception from the fetch or the
        /// write reports failure and returns before the success message is set.
        /// </summary>
        private void SaveData()
		{
			try
			{
				GlobalMailSettingsData dt = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

				dt.autoCleanAllowDomainOverride = chkAllowDomainOverride.Checked;
                dt.autoCleanAllowInbox = chkAllowInbox.Checked;

				HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, dt);
            }
            catch
            {
                base.ResultFailure = GlobalString("@FailedToSaveSettings");
                return;
            }

            // This runs only when the save succeeded.
            base.ResultSuccess = GlobalString("@SettingsSaved");
		}
		#endregion

		#region Button Click Events

		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// Reloads after saving so the checkboxes and grid reflect the stored values.
			SaveData();
			LoadData();
		}

		#endregion


	}
}
