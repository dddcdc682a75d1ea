// Stand-in for Telerik RadControls: the files uploaded with the current request.
using System.Web;

namespace Telerik.WebControls
{
	public class RadUploadContext
	{
		private readonly UploadedFileCollection uploadedFiles;

		private RadUploadContext(HttpRequest request)
		{
			uploadedFiles = new UploadedFileCollection(request.Files);
		}

		/// <summary>The upload of the current request, or null when it carries no files.</summary>
		public static RadUploadContext Current
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null || context.Request.Files.Count == 0)
					return null;
				return new RadUploadContext(context.Request);
			}
		}

		public UploadedFileCollection UploadedFiles { get { return uploadedFiles; } }
	}
}
