/*
 * First step of a sharing wizard: the user picks which kind of resource to share, limited to the
 * kinds the domain allows, and for folders picks which folder. Saving hands the choice to
 * frmSharingPeople in add mode with the wizard flag set.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
    public partial class frmSelectResource : QualeLio.HelperClasses.CustomPage
    {
        #region Private Functions

        /// <summary>
        /// Standard page load function
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@SharedResources");

            if (!IsPostBack)
            {
                SetLinks();
            }
        }

        private void SetLinks()
        {
            // Each resource cell is hidden when the domain's settings turn off sharing for that
            // kind.
            DomainSettingsData dsd = QualeLio.HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            tdCalendars.Visible = dsd.sharedCalendars;
            tdContacts.Visible = dsd.sharedContacts;
            tdNotes.Visible = dsd.sharedNotes;
            tdTasks.Visible = dsd.sharedTasks;
            tdFolders.Visible = dsd.sharedFolders;

            ddFolders.Items.Clear();
            // Folders display their translated name but carry their Name as the value, and that
            // value becomes the share data.
            foreach (EvbeDex.ZallaLio.Remoting.Folder f in QualeLio.HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress))
                ddFolders.Items.Add(new ListItem(f.TranslatedName, f.Name));
        }
        #endregion

        #region Save / Cancel

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SharingItem item = SharingItem.Undefined;
            string data = "";

            // The radio buttons are tested in this order and the first checked one wins. Only the
            // folder choice sets data; every other kind passes an empty string.
            if (radContacts.Checked)
            {
                item = SharingItem.AddressBook;
            }
            else if (radCals.Checked)
            {
                item = SharingItem.Calendar;
            }
            else if (radTasks.Checked)
            {
                item = SharingItem.Tasks;
            }
            else if (radNotes.Checked)
            {
                item = SharingItem.Notes;
            }
            else if (radFolders.Checked)
            {
                item = SharingItem.Folder;
                data = ddFolders.SelectedValue;
            }

            // When nothing is chosen, a message is shown and the page stays put.
            if (item == SharingItem.Undefined)
            {
                ResultFailure = PageString("SelectResource");
                return;
            }
            // The data is URL-encoded because the folder name travels in the query string.
            Response.Redirect("frmSharingPeople.aspx?mode=add&wiz=true&type=" + item.ToString() + "&data=" + HttpUtility.UrlEncode(data));
        }

        #endregion
    }
}
