using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Tests.Service;
using Tests.Tcp;

namespace Tests.Web
{
	/// <summary>
	/// Both programs as README starts them: the mail service (ServiceFixture: domain svc.test, user ann/pw1,
	/// system administrator admin/admin) and the web host on the web root, on a free 127.0.0.1 port.
	/// </summary>
	public class WebFixture : IDisposable
	{
		public ServiceFixture Service = new ServiceFixture();
		public string Url;
		private Process host;

		public WebFixture()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "ZallaLio.sln")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			int port = TcpServerTests.FreePort();
			Url = "http://127.0.0.1:" + port + "/";
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "QualeLio/src/bin/QualeLio.Host.exe") + "\" " + port);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			host = Process.Start(psi);
			for (int i = 0; ; i++)
			{
				try { new Browser(this).Get("Login.aspx"); break; }
				catch (WebException) { if (i > 120) throw; Thread.Sleep(1000); }
			}
		}

		public void Dispose()
		{
			host.Kill();
			host.WaitForExit();
			Service.Dispose();
		}
	}

	/// <summary>
	/// One visitor of the web interface: keeps its cookies and the last page, and posts WebForms post backs
	/// with the page's hidden fields (view state, event validation).
	/// </summary>
	public class Browser
	{
		public string Page, Address;
		public bool FollowRedirects = true;
		private WebFixture web;
		private CookieContainer cookies = new CookieContainer();
		private string[] file;

		public Browser(WebFixture web) { this.web = web; }

		public CookieContainer Cookies { get { return cookies; } }

		public string Get(string path) { return Send(path, null); }

		/// <summary>Signs in on the login page as the given user; the page it leads to is this browser's Page.</summary>
		public Browser LogIn(string name, string password)
		{
			Get("Login.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtUserName"] = name;
			form["ctl00$MPH$txtPassword"] = password;
			PostBack("ctl00$MPH$LoginImageButton", form);
			return this;
		}

		/// <summary>
		/// Posts the last page back to its own address: its hidden fields, then the given fields; eventTarget
		/// names the control whose post back event runs (empty for a plain button named in fields), with its argument.
		/// </summary>
		public string PostBack(string eventTarget, NameValueCollection fields, string eventArgument = "")
		{
			NameValueCollection form = new NameValueCollection();
			foreach (Match m in Regex.Matches(Page, "<input[^>]*type=\"hidden\"[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase))
				form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
			form["__EVENTTARGET"] = eventTarget;
			form["__EVENTARGUMENT"] = eventArgument;
			form.Add(fields);
			return Send(Address, form);
		}

		/// <summary>Posts the last page back as PostBack does, with a file in the named file field (multipart/form-data).</summary>
		public string PostBackFile(string eventTarget, string fileField, string fileName, string content)
		{
			file = new string[] { fileField, fileName, content };
			try { return PostBack(eventTarget, new NameValueCollection()); }
			finally { file = null; }
		}

		public string Send(string path, NameValueCollection form)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : web.Url + path);
			request.CookieContainer = cookies;
			request.Timeout = 120000;
			request.UserAgent = "Mozilla/5.0 (Tests)";
			request.AllowAutoRedirect = FollowRedirects;
			if (form != null)
			{
				StringBuilder body = new StringBuilder();
				string boundary = "b" + Guid.NewGuid().ToString("N");
				foreach (string key in form)
					if (file == null)
						body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(form[key] ?? ""));
					else
						body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + form[key] + "\r\n");
				if (file != null)
					body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file[0] + "\"; filename=\"" + file[1] + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + file[2] + "\r\n--" + boundary + "--\r\n");
				byte[] data = Encoding.UTF8.GetBytes(body.ToString());
				request.Method = "POST";
				request.ContentType = file == null ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary;
				using (Stream s = request.GetRequestStream())
					s.Write(data, 0, data.Length);
			}
			HttpWebResponse response;
			try { response = (HttpWebResponse)request.GetResponse(); }
			catch (WebException e) when (e.Response != null)
			{
				// the error page names what failed
				string text = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
				throw new WebException(path + ": " + WebUtility.HtmlDecode(Regex.Replace(text.Substring(Math.Max(0, text.IndexOf("<div id=\"main\">"))), "<[^>]*>", "")), e);
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				Address = response.ResponseUri.ToString();
				return Page = reader.ReadToEnd();
			}
		}
	}
}
