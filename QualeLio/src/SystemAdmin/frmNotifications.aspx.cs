/*
 * Admin page that renders every notification as its own HTML table inside a single label. A remove
 * value in the query string deletes that notification before the list is built. Each table links
 * back to this page with its notification's ID, so removal is a round trip through this handler.
 * After rendering, the notification with ID configvisibletooutsiders is removed, so it is shown at
 * most once.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
	/// <summary>
	/// Summary description for frmNotifications.
	/// </summary>
	public class frmNotifications : CustomPage
	{
		#region Page modifications
	
		protected Label resultsLabel;

		#endregion

		protected override void OnInit(EventArgs e)
		{
			this.Load+=new EventHandler(frmNotifications_Load);
			base.OnInit(e);
		}

		private void frmNotifications_Load(object sender, EventArgs e)
		{
			// A missing or empty value skips removal, and the page only lists notifications.
			string sNoteID = Request.QueryString["remove"];
			if(sNoteID != null && sNoteID != "")
				Notification.Remove(sNoteID);

			StringBuilder sb = new StringBuilder();
			foreach(Notification note in Notification.GetAll())
			{
				string levelText = string.Empty;
				string levelClass = string.Empty;
				// The level sets both the tag text and the CSS class prefix. For None or an
				// unknown level the prefix stays empty, so the cells get the plain Header, Tag and
				// Body classes.
				switch(note.Level)
				{
					case Notification.WarningLevel.Error:
						levelText = PageString("Error");
						levelClass = "NotificationError";
						break;
					case Notification.WarningLevel.Information:
						levelText = PageString("Information");
						levelClass = "NotificationInformation";
						break;
					case Notification.WarningLevel.None:
						levelText = "";
						break;
					case Notification.WarningLevel.Warning:
						levelText = GlobalString("@Warning");
						levelClass = "NotificationWarning";
						break;
					default:
						break;
				}
				// A leading $ marks a key into the page's localized strings: a title of $Foo is
				// shown as PageString("Foo").
				if(note.Title.StartsWith("$"))
					note.Title = PageString(note.Title.Substring(1));
				if(note.Body.StartsWith("$"))
					note.Body = PageString(note.Body.Substring(1));
				string removeUrl = "frmNotifications.aspx?remove=" + note.ID;
				sb.AppendFormat("<table width=100% cellpadding=4 cellspacing=0 border=0><tr><td class=\"{3}Header\">{0}</td><td class=\"{3}Tag\" align=right>{1}</td></tr><tr><td class=\"{3}Body\" align=justify colspan=2>{2}</td></tr>",
					note.Title, levelText, note.Body, levelClass, removeUrl);
				if(note.HelpLink.Length > 0)
				{
					sb.AppendFormat("<tr><td class=\"{2}Body\" colspan=2>" + PageString("MoreInfo") + "</td></tr>",
						note.HelpLink, (note.HelpLink.ToLowerInvariant().StartsWith("http://") ? "target=\"_blank\"" : ""), levelClass);
				}
				sb.AppendFormat("<tr><td>" + PageString("Remove") + "</td></tr>", removeUrl);
				sb.Append("</table>");
			}
			resultsLabel.Text = sb.ToString();

			Notification.Remove("configvisibletooutsiders");
		}
	}
}
