using System;
using System.Web;

namespace EvbeDex.Web.HttpHandlers
{
	/// <summary>
	/// Base of the web interface's HTTP handlers: checks the parameters and the login, sets the content
	/// type and caching, then lets the handler write its answer.
	/// </summary>
	public abstract class HttpHandlerBase : IHttpHandler
	{
		public virtual bool IsReusable { get { return false; } }

		/// <summary>Whether only a logged-in (authenticated) request is served.</summary>
		public abstract bool RequiresAuthentication { get; }

		/// <summary>MIME type of the answer.</summary>
		public abstract string ContentMimeType { get; }

		/// <summary>Whether the request carries what the handler needs.</summary>
		public abstract bool ValidateParameters(HttpContext context);

		public abstract void SetResponseCachePolicy(HttpCachePolicy cache);

		public abstract void HandleRequest(HttpContext context);

		public void ProcessRequest(HttpContext context)
		{
			if (RequiresAuthentication && (context.User == null || !context.User.Identity.IsAuthenticated))
			{
				context.Response.StatusCode = 401;
				return;
			}
			if (!ValidateParameters(context))
			{
				context.Response.StatusCode = 400;
				return;
			}
			SetResponseCachePolicy(context.Response.Cache);
			context.Response.ContentType = ContentMimeType;
			HandleRequest(context);
		}
	}
}
