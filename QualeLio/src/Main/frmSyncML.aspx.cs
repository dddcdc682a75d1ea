/*
 * Edits one SyncML device, named by the "device" query string. Page_Load fetches it through the
 * Device property and fills the form on the first request. btnSave_Click copies the form back onto
 * the same object, writes it through RemoteWrapper and returns to frmSyncMLList.aspx. Without a
 * device parameter, the page goes straight back to that list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
    public partial class frmSyncML : CustomPage
    {
        /// <summary>
        /// Caches the device so the remote lookup runs at most once per page instance, even though
        /// Device is read many times.
        /// </summary>
        private SyncMLDevice _device;
        public SyncMLDevice Device
        {
            get
            {
                // This check comes before the cache, so a missing parameter always yields null,
                // which makes Page_Load redirect.
                if (Request.QueryString["device"] == null)
                    return null;

                if (_device == null)
                    _device = RemoteWrapper.GetSyncMLDevice(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, Request.QueryString["device"]);

                return _device;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            btnSave.Click += new EventHandler(btnSave_Click);
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            // Changes the object that was fetched and cached during Load, then sends the whole
            // object back.
            Device.ConflictFavorsServer = optServer.Checked;
            Device.Name = txtName.Text;
            Device.SmsAddress = txtSMSAddress.Text;
            Device.SmsEnabled = chkSMSEnabled.Checked;
            Device.Type = txtType.Text;

            // The write uses the same user, domain and user name as the lookup, keyed by the
            // device's own DeviceID.
            RemoteWrapper.SetSyncMLDevice(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, Device.DeviceID, Device);

            Response.Redirect("frmSyncMLList.aspx");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Device == null)
            {
                Response.Redirect("frmSyncMLList.aspx");
                return;
            }

            // Fields are filled only on the first request, so on postback they keep what the user
            // typed for btnSave_Click to read.
            if (!IsPostBack)
            {
                lblDeviceID.Text = Device.DeviceID;
                // If the conversion throws, the label shows "-" instead of a time.
                try
                { lblLastSync.Text = UserInformation.ConvertUtcToLocal(Device.LastSyncTimeUTC).ToString(); }
                catch { lblLastSync.Text = "-"; }

                txtName.Text = Device.Name;
                txtSMSAddress.Text = Device.SmsAddress;
                txtType.Text = Device.Type;
                chkSMSEnabled.Checked = Device.SmsEnabled;

                if (Device.ConflictFavorsServer)
                {
                    optServer.Checked = true;
                }
                else
                {
                    optClient.Checked = true;
                }
            }
        }
    }
}
