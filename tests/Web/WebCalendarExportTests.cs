using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The calendar a user exports with AddToOutlook, read as a mail client subscribed to the popup's link reads it.
	/// </summary>
	public class WebCalendarExportTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebCalendarExportTests(WebFixture web) { this.web = web; }

		/// <summary>
		/// An event saved on the event page comes back with its title and location from GetListItemChanges posted to
		/// the popup's base-url (Main/Calendar) + /_vti_bin/lists.asmx for the guid that frmPopupAddToOutlook stores.
		/// </summary>
		[Fact]
		public void ExportedCalendarListsTheUsersEvent()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Ada Vale", "ada", ServiceFixture.Domain, "secret5"));
			Browser browser = new Browser(web).LogIn("ada@" + ServiceFixture.Domain, "secret5");
			browser.Get("Main/Calendar/frmEvent.aspx?nc=true&returnTo=frmEvents");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$SubjectBox"] = "Budget review";
			form["ctl00$MPH$LocationBox"] = "Room 4";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);

			string popup = browser.Get("Main/frmPopupAddToOutlook.aspx?type=calendar&name=&shareowner=&calname=MyCalendar");
			string guid = Regex.Match(popup, "&amp;guid=(%7B[^&]*%7D)").Groups[1].Value.Replace("%7B", "{").Replace("%7D", "}").Replace("%2D", "-");
			WebClient client = new WebClient();
			client.Headers["Content-Type"] = "text/xml; charset=utf-8";
			client.Headers["SOAPAction"] = "\"http://schemas.microsoft.com/sharepoint/soap/GetListItemChanges\"";
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<GetListItemChanges xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><listName>" + guid + "</listName></GetListItemChanges></soap:Body></soap:Envelope>";
			string reply = Encoding.UTF8.GetString(client.UploadData(web.Url + "Main/Calendar/_vti_bin/lists.asmx", Encoding.UTF8.GetBytes(envelope)));

			Assert.Contains("ows_Title=\"Budget review\"", reply);
			Assert.Contains("ows_Location=\"Room 4\"", reply);
		}
	}
}
