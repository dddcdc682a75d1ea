using System;
using System.IO;
using System.Threading;
using System.Web.Hosting;

namespace QualeLio.Host
{
	/// <summary>
	/// Starts the web interface: "QualeLio.Host.exe [port] [web root]" creates the ASP.NET
	/// application domain on the web root (default: the folder above this program's bin) and serves
	/// it on 127.0.0.1 and the port (default 8080) until the process is stopped.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			string root = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			// the web root's folder for temporary attachment files, which an installation provides
			Directory.CreateDirectory(Path.Combine(root, "MailProcessing"));
			ListenerHost host = (ListenerHost)ApplicationHost.CreateApplicationHost(typeof(ListenerHost), "/", root);
			string prefix = "http://127.0.0.1:" + port + "/";
			host.Start(prefix);
			Console.WriteLine("Serving " + root + " on " + prefix);
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			host.Stop();
			return 0;
		}
	}
}
