using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Tests.Web
{
	public class WebServiceTests
	{
		/// <summary>
		/// A SOAP call through the web interface's host reaches the domain administration service, which signs in
		/// before anything else: credentials the mail service does not accept get result code -1 and no domains.
		/// </summary>
		[Fact]
		public void DomainListRefusesCredentialsTheServiceDoesNotAccept()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "QualeLio")))
				dir = Path.GetDirectoryName(dir);
			string root = Path.Combine(dir, "QualeLio", "src");
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();

			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "bin", "QualeLio.Host.exe") + "\" " + port + " \"" + root + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process host = Process.Start(psi))
			{
				try
				{
					Assert.StartsWith("Serving", host.StandardOutput.ReadLine());
					string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
						+ "<GetAllDomains xmlns=\"http://tempuri.org/\"><AuthUserName>admin</AuthUserName><AuthPassword>not-the-password</AuthPassword></GetAllDomains></soap:Body></soap:Envelope>";
					WebClient client = new WebClient();
					client.Headers["Content-Type"] = "text/xml; charset=utf-8";
					client.Headers["SOAPAction"] = "\"http://tempuri.org/GetAllDomains\"";
					string reply = Encoding.UTF8.GetString(client.UploadData("http://127.0.0.1:" + port + "/Services/svcDomainAdmin.asmx", Encoding.UTF8.GetBytes(envelope)));

					Assert.Contains("<GetAllDomainsResult><Result>false</Result><ResultCode>-1</ResultCode>", reply);
				}
				finally
				{
					host.Kill();
				}
			}
		}
	}
}
