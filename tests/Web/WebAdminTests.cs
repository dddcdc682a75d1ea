using System;
using System.Net;
using System.Text;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The administration side of the web interface over HTTP, with the mail service and the web host started
	/// as README says (WebFixture).
	/// </summary>
	public class WebAdminTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebAdminTests(WebFixture web) { this.web = web; }

		private string Soap(string service, string method, string parameters)
		{
			WebClient client = new WebClient();
			client.Headers["Content-Type"] = "text/xml; charset=utf-8";
			client.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<" + method + " xmlns=\"http://tempuri.org/\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
			try { return Encoding.UTF8.GetString(client.UploadData(web.Url + "Services/" + service + ".asmx", Encoding.UTF8.GetBytes(envelope))); }
			catch (WebException e) when (e.Response != null)
			{
				// A SOAP fault comes with status 500: its text is the answer.
				using (System.IO.StreamReader reader = new System.IO.StreamReader(e.Response.GetResponseStream()))
					return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The system administrator adds a user through svcUserAdmin and lists the domains through svcDomainAdmin,
		/// both as SOAP calls over HTTP; the user then exists in the mail service.
		/// </summary>
		[Fact]
		public void SoapAddUserAndDomainList()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			string reply = Soap("svcUserAdmin", "AddUser", auth + "<NewUsername>bob</NewUsername><NewPassword>Pw-2bob</NewPassword><DomainName>"
				+ ServiceFixture.Domain + "</DomainName><FirstName>Bob</FirstName><LastName>Gray</LastName><IsDomainAdmin>false</IsDomainAdmin>");
			Assert.True(reply.Contains("<Result>true</Result>"), reply);
			Assert.Contains("<string>" + ServiceFixture.Domain + "</string>", Soap("svcDomainAdmin", "GetAllDomains", auth));

			UserData bob = RemoteMail.GetUser(web.Service.Admin.sessionStr, "bob@" + ServiceFixture.Domain);
			Assert.Equal("bob", bob.userName);
		}
	}
}
