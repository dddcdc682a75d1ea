/*
 * Lists the current user's SyncML devices in a grid and lets the user add a device or delete the
 * checked ones. Each action writes through RemoteWrapper and then rebuilds the grid from the
 * remote device list. The grid is built on the first load and after each add or delete, but not on
 * other postbacks.
 */
using System;
using System.Collections.Generic;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.HyperControls;


namespace QualeLio.Main
{
    public partial class frmSyncMLList : CustomPage
    {
        /// <summary>
        /// Handlers are attached in OnInit, so they are in place before postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Each checked row yields its DeviceId value, and that device is deleted for the current
        /// user before the grid is rebuilt.
        /// </summary>
        void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string checkItem in HyperGrid1.CheckedRows)
            {
                HelperClasses.RemoteWrapper.DeleteSyncMLDevice(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.domain, global::QualeLio.Global.CurrentUser.userName, checkItem);
            }
			GenerateGrid();
        }

        void btnAdd_Click(object sender, EventArgs e)
        {
            // A device record is requested under a fresh 32-character id (the n format has no
            // hyphens). It is then saved back under the DeviceID carried by the returned object.
            SyncMLDevice d = HelperClasses.RemoteWrapper.GetSyncMLDevice(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.domain, global::QualeLio.Global.CurrentUser.userName, Guid.NewGuid().ToString("n"));
            HelperClasses.RemoteWrapper.SetSyncMLDevice(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.domain, global::QualeLio.Global.CurrentUser.userName, d.DeviceID, d);
            GenerateGrid();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The context menu is recreated on every load, postbacks included, and wires in the
            // edit and delete buttons.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            ShowGridFooter = true;

            if (!IsPostBack)
            {
                GenerateGrid();
            }
            
        }

        void GenerateGrid()
        {
            List<SyncMLDevice> list = new List<SyncMLDevice>(HelperClasses.RemoteWrapper.GetSyncMLDevices(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.domain, global::QualeLio.Global.CurrentUser.userName));
            int count = HelperClasses.Paging.Constants.User_MaxItemsOnPage;

            HyperGrid1.AddColumn(new HGCheckBoxColumn("DeviceId"));
            HyperGrid1.AddColumn(new HGDataColumn("Name", GlobalString("@Name")));
            HyperGrid1.AddColumn(new HGDataColumn("Type", GlobalString("@Type")));
            HGDateTimeColumn dateColumn = new HGDateTimeColumn("LastSyncTimeUTC", GlobalString("@LastSync"));
            // Last-sync times are kept in UTC. The column shifts them by the user's time zone bias
            // in whole minutes; for example, a bias of minus five hours gives -300.
            dateColumn.MinutesToAdjustTimeFromUTC = (int)(HelperClasses.UserInformation.GetUserTimeZoneBias(DateTime.UtcNow).TotalMinutes);
            HyperGrid1.AddColumn(dateColumn);
            // Double-clicking a row opens frmSyncML.aspx with device set to that row's DeviceId.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("DeviceId", "frmSyncML.aspx?device={0}"));

            // Pressing Delete in the grid runs the delete button's script, so it follows the same
            // path as clicking the button.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            HyperGrid1.DataSource = list;
            HyperGrid1.DataBind();
        }
    }

}
