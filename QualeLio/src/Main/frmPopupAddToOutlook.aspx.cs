/*
 * Shows a popup that registers a calendar or contacts share for the current user and makes its OK
 * button open an stssync link to it. On load, four query-string values become empty strings when
 * missing. CreateLink then stores a new lookup entry under a fresh GUID through RemoteWrapper and
 * builds the link from that same GUID.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
    public class frmPopupAddToOutlook : QualeLio.HelperClasses.CustomPage
    {
        protected ButtonBarIcon CancelTextImageButton;
        protected ButtonBarIcon OKImageButton;
        protected GlobalizedLabel Globalizedlabel38;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            PopupStyle = PopupType.Information;

            // Missing or empty parameters become string.Empty, so CreateLink never receives null.
            string owner = Request.QueryString["shareowner"];
            if (owner == null || owner.Length < 1)
                owner = string.Empty;

            string type = Request.QueryString["type"];
            if (type == null || type.Length < 1)
                type = string.Empty;

            string name = Request.QueryString["name"];
            if (name == null || name.Length < 1)
                name = string.Empty;

            string calname = Request.QueryString["calname"];
            if (calname == null || calname.Length < 1)
                calname = string.Empty;

            CreateLink(owner, type, name, calname);
        }

        private void CreateLink(string owner, string type, string name, string calname)
        {
            CalendarLookup cl = RemoteWrapper.GetCalendarLookup();
            CalendarLookupData data = new CalendarLookupData();
            // The same GUID, in braced "B" format, is both the lookup key and the link's guid
            // parameter.
            Guid guid = Guid.NewGuid();
            data.guid = guid.ToString("B");
            data.calendarName = name;
            data.type = type;
            data.userName = Global.CurrentUser.EmailAddress; // Current user
            CryptographyHelper chelper = new CryptographyHelper(0);
            // The encoding key is the current user's email address followed by a fixed suffix.
            chelper.SetKey(data.userName + "KEY_SUFFIX_PLACEHOLDER");
            data.password = chelper.EncodeToBase64(Global.CurrentUser.password);
            data.shareOwner = owner;
            data.lastAccessed = DateTime.Now;
            // Assigning by key adds or replaces the entry, and the change is only sent back by the
            // following UpdateCalendarLookup call.
            cl.Lookup[data.guid] = data;

            RemoteWrapper.UpdateCalendarLookup(Global.CurrentUser, cl);

            // list-url is built as /type/AllItems.aspx, with its slashes and dot already written
            // as %2F and %2E.
            string link = ExportCalendarHailStormLink(HttpUtility.UrlEncode(EvbeDex.Web.WebPath.HttpAbsoluteRootPath + "Main/Calendar"), guid, "SmarterMail", Uri.EscapeDataString(calname), "%2F" + Uri.EscapeDataString(type) + "%2FAllItems%2Easpx", type);
            // The link is escaped before it goes inside a single-quoted script string.
            OKImageButton.ClientSideScriptOnClick = "window.location.href = '" + EvbeDex.Common.TextHelper.EscapeString(link) + "'; ClosePopup();";
        }

        private string ExportCalendarHailStormLink(string baseurl, Guid id, string webname, string listname, string listurl, string type)
        {
            // Any type other than "calendar" is sent as "contacts". For example, a GUID "{a-b}"
            // becomes %7Ba%2Db%7D.
            return "stssync://sts/?ver=1.0" +
                "&type=" + (type == "calendar" ? type : "contacts") +
                "&cmd=add-folder" +
                "&base-url=" + baseurl +
                "&list-url=" + listurl +
                "&guid=" + id.ToString("B").Replace("{", "%7B").Replace("}", "%7D").Replace("-", "%2D") +
                "&site-name=" + webname +
                "&list-name=" + listname;
        }
    }
}
