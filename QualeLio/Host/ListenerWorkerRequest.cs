using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace QualeLio.Host
{
	/// <summary>
	/// One HttpListener request as ASP.NET sees it: verb, path, query, headers and body in; status,
	/// headers and body out. A path ending in '/' asks for that folder's Default.aspx.
	/// </summary>
	public class ListenerWorkerRequest : SimpleWorkerRequest
	{
		private readonly HttpListenerContext context;
		private readonly string path;
		private readonly byte[] body;
		private bool headersSent;

		public ListenerWorkerRequest(HttpListenerContext context)
			: base(PagePath(context), context.Request.Url.Query.TrimStart('?'), null)
		{
			this.context = context;
			path = "/" + PagePath(context);
			using (MemoryStream buffer = new MemoryStream())
			{
				if (context.Request.HasEntityBody)
					context.Request.InputStream.CopyTo(buffer);
				body = buffer.ToArray();
			}
		}

		private static string PagePath(HttpListenerContext context)
		{
			string page = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			if (page.Length == 0 || page.EndsWith("/"))
				page += "Default.aspx";
			return page;
		}

		public override string GetHttpVerbName() { return context.Request.HttpMethod; }
		public override string GetHttpVersion() { return "HTTP/" + context.Request.ProtocolVersion; }
		public override string GetUriPath() { return path; }
		public override string GetFilePath() { return path; }
		public override string GetPathInfo() { return ""; }
		public override string GetRawUrl() { return context.Request.RawUrl; }
		public override string GetQueryString() { return context.Request.Url.Query.TrimStart('?'); }
		public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
		public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
		public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
		public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
		public override string GetServerName() { return context.Request.Url.Host; }

		public override string GetKnownRequestHeader(int index)
		{
			return context.Request.Headers[GetKnownRequestHeaderName(index)];
		}

		public override string GetUnknownRequestHeader(string name)
		{
			return context.Request.Headers[name];
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> headers = new List<string[]>();
			foreach (string name in context.Request.Headers.AllKeys)
				if (GetKnownRequestHeaderIndex(name) < 0)
					headers.Add(new[] { name, context.Request.Headers[name] });
			return headers.ToArray();
		}

		// HttpListener frames an unbuffered response itself; ASP.NET on Mono adds its own chunk framing unless the gateway is CGI
		public override string GetServerVariable(string name) { return name == "GATEWAY_INTERFACE" ? "CGI/1.1" : base.GetServerVariable(name); }
		public override byte[] GetPreloadedEntityBody() { return body; }
		public override int GetPreloadedEntityBodyLength() { return body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int GetTotalEntityBodyLength() { return body.Length; }
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override void SendStatus(int statusCode, string statusDescription)
		{
			context.Response.StatusCode = statusCode;
			context.Response.StatusDescription = statusDescription;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (headersSent)
				return;
			switch (name.ToLowerInvariant())
			{
				case "content-length":
					context.Response.ContentLength64 = long.Parse(value);
					break;
				case "content-type":
					context.Response.ContentType = value;
					break;
				case "location":
					context.Response.RedirectLocation = value;
					break;
				case "transfer-encoding":
				case "connection":
				case "keep-alive":
				case "server":
				case "date":
					break;
				default:
					context.Response.AppendHeader(name, value);
					break;
			}
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			headersSent = true;
			if (length > 0)
				context.Response.OutputStream.Write(data, 0, length);
		}

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
				SendResponseFromFile(file.SafeFileHandle.DangerousGetHandle(), offset, length < 0 ? file.Length - offset : length, file);
		}

		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			throw new NotSupportedException();
		}

		private void SendResponseFromFile(IntPtr handle, long offset, long length, FileStream file)
		{
			headersSent = true;
			file.Seek(offset, SeekOrigin.Begin);
			byte[] buffer = new byte[65536];
			while (length > 0)
			{
				int read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
				if (read <= 0)
					break;
				context.Response.OutputStream.Write(buffer, 0, read);
				length -= read;
			}
		}

		public override void FlushResponse(bool finalFlush)
		{
			headersSent = true;
			context.Response.OutputStream.Flush();
		}

		public override void EndOfRequest()
		{
			try
			{
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
