using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The web interface as README starts it: its host on the web root (QualeLio/src) on a 127.0.0.1 port,
	/// spoken to over HTTP.
	/// </summary>
	public class WebHostLoginTests
	{
		/// <summary>
		/// Login.aspx is served with the languages of the translation files; a login posted while no mail
		/// service listens is answered by the page with its message that the service cannot be reached;
		/// Logout leads back to the login page.
		/// </summary>
		[Fact]
		public void LoginPageServedAndLoginWithoutServiceRefused()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "ZallaLio.sln")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();

			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "QualeLio/src/bin/QualeLio.Host.exe") + "\" " + port);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			Process host = Process.Start(psi);
			try
			{
				string url = "http://127.0.0.1:" + port + "/Login.aspx";
				CookieContainer cookies = new CookieContainer();
				string page = null;
				for (int i = 0; page == null && i < 120; i++)
				{
					try { page = Send(url, null, cookies); }
					catch (WebException) { Thread.Sleep(1000); }
				}
				Assert.NotNull(page);
				Assert.Contains("txtUserName", page);
				Assert.Contains("<option value=\"en\">English</option>", page);

				NameValueCollection form = new NameValueCollection();
				form["__VIEWSTATE"] = Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
				form["__EVENTTARGET"] = "ctl00$MPH$LoginImageButton";
				form["ctl00$MPH$txtUserName"] = "someone@example.com";
				form["ctl00$MPH$txtPassword"] = "secret";
				page = Send(url, form, cookies);
				Assert.Contains(EvbeDex.Common.ResourceManager.GetGlobalResourceString("Login_ErrorCannotReachService"), page);

				// Logout ends the session and leads back to the login page.
				Assert.Contains("txtUserName", Send("http://127.0.0.1:" + port + "/Logout.aspx", null, cookies));
			}
			finally
			{
				host.Kill();
				host.WaitForExit();
			}
		}

		private static string Send(string url, NameValueCollection form, CookieContainer cookies)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.CookieContainer = cookies;
			request.Timeout = 120000;
			if (form != null)
			{
				StringBuilder body = new StringBuilder();
				foreach (string key in form)
					body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(form[key]));
				byte[] data = Encoding.UTF8.GetBytes(body.ToString());
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream s = request.GetRequestStream())
					s.Write(data, 0, data.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}
	}
}
