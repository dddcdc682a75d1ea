/*
 * Builds the calendar navigation tree for a panel bar. The tree holds a new-event entry, the
 * user's own calendar with its views and, under enterprise licensing, one node per shared
 * calendar. Page_Load fills GW through Calendars_Load, then passes the filled GW.Nodes to the
 * RadHelper calls for current-page lookup, frame URLs and toggle state. GetCalendarUrl turns a
 * view name into a frmOverview.aspx address. The address carries the mapped flag, any extra owner
 * query string and a range value.
 */
using System;

using EvbeDex.Web;
using EvbeDex.Common;
using Telerik.WebControls;

namespace QualeLio.UserControls.PanelBarTemplates
{
	public partial class Calendar : SmarterPanelItem
	{
        protected RadTreeView GW;

		private string GlobalString( string str )
		{
			return ResourceManager.GetGlobalResourceString( str );
		}

		/// <summary>
		/// Filling the tree comes after Setup and before the three helper calls that take GW.Nodes,
		/// so those calls receive every node, shared calendars included.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
            RadHelper.Setup(GW, this.Page as QualeLio.HelperClasses.CustomPage);
			Calendars_Load( );

            RadTreeNode selectedNode;
            RadHelper.FindAndExpandCurrentNode(GW.Nodes, PageURL, out  selectedNode);
            RadHelper.SetupURLsForFrame(GW.Nodes);
            // "CAL" is the key passed with the Session for this panel's toggle; the Contacts panel
            // passes "CON".
            RadHelper.PerformTreeToggle(GW, Session, "CAL");
		}


        private void Calendars_Load()
        {
            RadTreeNode tree = new RadTreeNode();
            tree.Text = GlobalString("MENU_NewEvent");
            tree.ImageUrl = "newEvent.gif";
            tree.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?nc=true";
            // When the user's mail settings ask for popup calendars, the node runs a client-side
            // OpenNewMessage call that opens a 600 by 500 window instead of the frame URL set
            // above.
            if (QualeLio.HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
            {
                string clientSideCommand = "OpenNewMessage('" + WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?inpopup=true&nc=true', 600, 500);";
                tree.Attributes["ClientSideCommand"] = clientSideCommand;
                // NavigateUrl is overwritten with the same script text, so the frame URL assigned
                // earlier no longer applies.
                tree.NavigateUrl = tree.Attributes["ClientSideCommand"].ToString();
            }
            GW.Nodes.Add(tree);


            // The own-calendar parent has no NavigateUrl and is expanded; its children carry the
            // links.
            tree = new RadTreeNode();
            tree.Text = GlobalString("@MyCalendar");
            tree.ImageUrl = "MyCalendar.gif";
            tree.Expanded = true;
            GW.Nodes.Add(tree);

            RadTreeNode child = new RadTreeNode();
            child.Text = GlobalString("@Daily");
            child.ImageUrl = "Today.gif";
            child.NavigateUrl = GetCalendarUrl("Today", false, "");
            tree.Nodes.Add(child);

            child = new RadTreeNode();
            child.Text = GlobalString("@Weekly");
            child.ImageUrl = "CalendarWeek.gif";
            child.NavigateUrl = GetCalendarUrl("ThisWeek", false, "");
            tree.Nodes.Add(child);

            child = new RadTreeNode();
            child.Text = GlobalString("@Monthly");
            child.ImageUrl = "CalendarMonth.gif";
            child.NavigateUrl = GetCalendarUrl("ThisMonth", false, "");
            tree.Nodes.Add(child);

            child = new RadTreeNode();
            child.Text = GlobalString("MENU_UpcomingEvents");
            child.ImageUrl = "Upcoming.gif";
            child.NavigateUrl = GetCalendarUrl("UpcomingEvent", false, "");
            tree.Nodes.Add(child);

            child = new RadTreeNode();
            child.Text = GlobalString("MENU_AllEvents");
            child.ImageUrl = "AllEvents.gif";
            // All Events goes straight to frmEvents.aspx rather than through GetCalendarUrl, and
            // shared calendars get no such entry.
            child.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmEvents.aspx";
            tree.Nodes.Add(child);


            // Each early return below still leaves the new-event and own-calendar nodes already
            // added; only shared calendars are dropped.
            if (!QualeLio.HelperClasses.Licensing.Licensing.HasEnterpriseFunctionality)
                return;

            EvbeDex.ZallaLio.Remoting.DomainSettingsData dsd = QualeLio.HelperClasses.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!dsd.sharedCalendars)
                return;

            EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] scds = QualeLio.HelperClasses.UserCache.GetUsersShareConnectors(Global.CurrentUser);
            // A null share list means no shared nodes; an empty array simply runs no loop passes.
            if (scds == null)
                return;

            foreach (EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData scd in scds)
            {
                // Share connectors of other types, such as address books, are skipped here; the
                // Contacts panel handles those.
                if (scd.ShareType == EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar)
                {
                    // Shared calendar parents are not set Expanded, unlike the user's own
                    // calendar.
                    tree = new RadTreeNode();
                    tree.Text = scd.FriendlyName;
                    tree.ImageUrl = "calendar-mapped.gif";
                    GW.Nodes.Add(tree);

                    child = new RadTreeNode();
                    child.Text = GlobalString("@Daily");
                    child.ImageUrl = "Today.gif";
                    // Owner and friendly name are URL-encoded so characters such as '&' or spaces
                    // cannot break the query. For example, "Team & Ops" becomes "Team+%26+Ops".
                    // The leading '&' is needed because GetCalendarUrl appends this text directly
                    // after the mapped value.
                    child.NavigateUrl = GetCalendarUrl("Today", true, "&user=" + System.Web.HttpUtility.UrlEncode(scd.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(scd.FriendlyName));
                    tree.Nodes.Add(child);

                    child = new RadTreeNode();
                    child.Text = GlobalString("@Weekly");
                    child.ImageUrl = "CalendarWeek.gif";
                    child.NavigateUrl = GetCalendarUrl("ThisWeek", true, "&user=" + System.Web.HttpUtility.UrlEncode(scd.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(scd.FriendlyName));
                    tree.Nodes.Add(child);

                    child = new RadTreeNode();
                    child.Text = GlobalString("@Monthly");
                    child.ImageUrl = "CalendarMonth.gif";
                    child.NavigateUrl = GetCalendarUrl("ThisMonth", true, "&user=" + System.Web.HttpUtility.UrlEncode(scd.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(scd.FriendlyName));
                    tree.Nodes.Add(child);

                    child = new RadTreeNode();
                    child.Text = GlobalString("MENU_UpcomingEvents");
                    child.ImageUrl = "Upcoming.gif";
                    child.NavigateUrl = GetCalendarUrl("UpcomingEvent", true, "&user=" + System.Web.HttpUtility.UrlEncode(scd.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(scd.FriendlyName));
                    tree.Nodes.Add(child);                    
                }
            }
        }

		/// <summary>
		/// Matching is case-insensitive through ToUpper. Any unrecognised name returns an empty
		/// string. For example, ("ThisWeek", false, "") gives VirtualAppPath +
		/// "Main/Calendar/frmOverview.aspx?mapped=False&amp;range=week", with the bool written as
		/// "False" or "True". qsMapped is inserted verbatim between the mapped value and the range,
		/// so it must start with '&amp;' or be empty.
		/// </summary>
		private string GetCalendarUrl( string param, bool isMapped, string qsMapped)
		{
			string  url = "";
			switch (param.ToUpper() )
			{
				case "UPCOMINGEVENT":
					url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString( ) + qsMapped + "&range=upcoming";
					break;

				case "THISMONTH":
					url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString( ) + qsMapped + "&range=month";
					break;

				case "THISWEEK":
					url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString( ) + qsMapped + "&range=week";
					break;
			
				case "TODAY":
					url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString( ) + qsMapped + "&range=today";
					break;
			}

			return url;
		}
	}
}
