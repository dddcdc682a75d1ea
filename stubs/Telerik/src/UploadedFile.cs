// Stand-in for Telerik RadControls: a file that came with the request.
using System.Web;

namespace Telerik.WebControls
{
	public class UploadedFile
	{
		private readonly HttpPostedFile file;

		internal UploadedFile(HttpPostedFile file)
		{
			this.file = file;
		}

		public string FileName { get { return file.FileName; } }
		public int ContentLength { get { return file.ContentLength; } }
		public string ContentType { get { return file.ContentType; } }

		public void SaveAs(string path)
		{
			file.SaveAs(path);
		}
	}
}
