// Stand-in for Telerik RadControls: the files of the request, found by the field's unique ID.
using System.Web;

namespace Telerik.WebControls
{
	public class UploadedFileCollection
	{
		private readonly HttpFileCollection files;

		internal UploadedFileCollection(HttpFileCollection files)
		{
			this.files = files;
		}

		public UploadedFile this[string name]
		{
			get
			{
				HttpPostedFile file = files[name];
				return file == null ? null : new UploadedFile(file);
			}
		}

		public int Count { get { return files.Count; } }
	}
}
