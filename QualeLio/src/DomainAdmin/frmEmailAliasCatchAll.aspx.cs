/*
 * Lets a domain administrator choose which alias, if any, acts as the domain's catch-all address.
 * On the first load, SetCatchAll fills the drop-down with a "no catch-all" entry and the domain's
 * aliases in sorted order, then preselects the stored setting. On save, the current domain
 * settings are read back, only the catch-all value is replaced, and the user returns to the alias
 * list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using EvbeDex.Web;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.DomainAdmin
{
    public partial class frmEmailAliasCatchAll : QualeLio.HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Cancel and the redirect after saving both use the return path, with frmAliases.aspx
            // as the fallback.
            btnCancel.NavigateURL = GetReturnPath("frmAliases.aspx");

            if (!IsPostBack)
            {
                // The list is filled only on the first request, so a postback keeps the user's
                // selection for the save handler.
                SetCatchAll();
            }
        }

        #region Private Fuctions
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Fetching the full settings first means every field except catchAll goes back to the
            // server with its stored value.
            DomainSettingsData data = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            data.catchAll = CatchAllDropDown.SelectedValue;
            HelperClasses.RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, data);
            Response.Redirect(GetReturnPath("frmAliases.aspx"));
        }

        private void SetCatchAll()
        {
            CatchAllDropDown.Items.Clear();
            // The empty value stands for no catch-all, and it stays selected when the stored
            // setting matches no alias.
            CatchAllDropDown.Items.Add(new ListItem(PageString("NoCatchAll"), ""));
            string[] temp = HelperClasses.RemoteWrapper.ListAliases(Global.CurrentUser, Global.CurrentUser.domain);
            // Bare alias names are wrapped in AliasData with no targets only so that Array.Sort
            // can order them by that type's own comparison.
            AliasData[] names = new AliasData[temp.Length];
            for (int i = 0; i < names.Length; i++)
                names[i] = new AliasData(temp[i], new string[0], false);
            Array.Sort(names);
            DomainSettingsData data = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            foreach (AliasData name in names)
                CatchAllDropDown.Items.Add(new ListItem(name.name, name.name.ToLowerInvariant()));
            // Values are lowercased on both sides, so the match ignores case; if the stored name
            // matches no item or is null, the exception is swallowed and the first entry stays
            // selected.
            try { CatchAllDropDown.SelectedValue = data.catchAll.ToLowerInvariant(); }
            catch { }
        }
        #endregion
    }
}
