using System;
using System.Net;
using System.Threading;
using System.Web;

namespace QualeLio.Host
{
	/// <summary>Lives in the ASP.NET application domain: takes HttpListener requests and runs each through the ASP.NET runtime.</summary>
	public class ListenerHost : MarshalByRefObject
	{
		private HttpListener listener;

		public void Start(string prefix)
		{
			listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Thread thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
			HttpRuntime.Close();
		}

		private void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				// each request on a thread of its own: an abort that a page's redirect leaves unreset ends that thread alone, not a later request
				Thread worker = new Thread(Process);
				worker.IsBackground = true;
				worker.Start(context);
			}
		}

		private static void Process(object state)
		{
			HttpListenerContext context = (HttpListenerContext)state;
			try
			{
				HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try
				{
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>The host lives as long as the process.</summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
