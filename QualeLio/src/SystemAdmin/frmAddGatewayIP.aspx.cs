/*
 * Adds a gateway entry to the global mail settings, or edits one; an entry is either a single IP
 * or a start-stop range. On first load, an "edit" query value fills the form from the matching
 * entry. On save, the input is checked and joined into one string. It is then either appended as a
 * new entry or written over the matching one, and the browser returns to the gateway list. Each
 * save reads the whole settings object, changes it and sends the whole object back.
 */
namespace QualeLio.SystemAdmin
{
    using System;

    using EvbeDex.ZallaLio.Remoting;

    using EvbeDex.Web.Controls;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Globalization;

    public partial class frmAddGatewayIP : QualeLio.HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnSave.Click += new EventHandler(btnSave_Click);

            base.OnInit(e);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // All three validators run before either check, so both checks below can use all three
            // results.
            bool useIPAddress = AddIPAddress.Validate();

            bool isRangeStartValid = AddIPRangeStart.Validate();
            bool isRangeStopValid = AddIPRangeStop.Validate();

            // Rejects the input when the single address fails and the range does not pass on both
            // ends.
            if ((!useIPAddress) && ((!isRangeStartValid) || (!isRangeStopValid)))
            {
                ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                return;
            }

            // Also rejects a valid single address given together with any valid range end, so only
            // one form is accepted at a time.
            if ((useIPAddress) && ((isRangeStartValid) || (isRangeStopValid)))
            {
                ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
                return;
            }

            string IP = "";
            if (useIPAddress)
            {
                IP = AddIPAddress.Text.Trim();
            }
            else
            {
                // A range is stored as one string with a hyphen between start and stop;
                // EditGatewayIP splits it on that hyphen.
                IP = AddIPRangeStart.Text.Trim() + "-" + AddIPRangeStop.Text.Trim();
            }

            // An "edit" value in the query string chooses update over insert, just as it chooses
            // loading on first view.
            if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
            {
                UpdateGatewayIP(Request.QueryString["edit"], IP);
            }
            else
            {
                SaveNewGatewayIP(IP);
            }

            Response.Redirect("frmSpamAdministration.aspx?Gateways=true");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("frmSpamAdministration.aspx?Gateways=true");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                //if we want to edit an existing IP, we must load its data
                if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
                {
                    EditGatewayIP(Request.QueryString["edit"]);
                }
            }
        }

        private void SaveNewGatewayIP(string IP)
        {
            GlobalMailSettingsData gms = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            GatewayIP gIP = new GatewayIP();

            gIP.Description = txtDescription.Text;
            // The "n" format gives 32 hex digits without hyphens.
            gIP.UID = Guid.NewGuid().ToString("n");
            gIP.IP = IP;

            gms.gatewayIPs.Add(gIP);
            HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, gms);
        }

        private void UpdateGatewayIP(string uid, string IP)
        {
            GlobalMailSettingsData gms = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);

            // Only the first entry with an exactly matching UID is changed and saved; if nothing
            // matches, nothing is written.
            foreach (GatewayIP gw in gms.gatewayIPs)
            {
                if (gw.UID == uid)
                {
                    gw.Description = txtDescription.Text;
                    gw.UID = Guid.NewGuid().ToString("n");
                    gw.IP = IP;

                    HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, gms);
                    break;
                }
            }
        }

        private void EditGatewayIP(string uid)
        {
            GlobalMailSettingsData gms = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);

            foreach (GatewayIP gw in gms.gatewayIPs)
            {
                // Matching ignores case here, and the loop does not stop at a match, so if several
                // entries match, the last one fills the form.
                if (string.Compare(gw.UID, uid, true, CultureInfo.InvariantCulture) == 0)
                {
                    txtDescription.Text = gw.Description;

                    if (!gw.IP.Contains("-"))
                    {
                        AddIPAddress.Text = gw.IP;
                    }
                    else
                    {
                        string[] ipRange = gw.IP.Split('-');

                        // A value that splits into anything other than exactly two parts, such as
                        // "a-b-c", ends the search and leaves the range boxes empty.
                        if (ipRange.Length != 2) return;
                        AddIPRangeStart.Text = ipRange[0];
                        AddIPRangeStop.Text = ipRange[1];
                    }
                }
            }
        }
    }
}
