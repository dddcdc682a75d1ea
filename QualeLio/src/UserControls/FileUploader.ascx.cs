using System;
using System.IO;
using EvbeDex.Common;

namespace QualeLio.UserControls
{
	/// <summary>
	/// A file input that takes one uploaded file up to a maximum size
	/// </summary>
	public class FileUploader : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile FileInput;
		protected System.Web.UI.WebControls.Label MaxSizeLabel;

		public int MaxFileSizeInBytes = int.MaxValue;
		public BytesLabelTag MaxFileSizeLabelUnit = BytesLabelTag.KB;

		protected void Page_PreRender(object sender, EventArgs e)
		{
			if (MaxFileSizeInBytes != int.MaxValue)
				MaxSizeLabel.Text = "(max " + (MaxFileSizeInBytes / Math.Pow(1024, (int)MaxFileSizeLabelUnit)).ToString("0.##") + " " + MaxFileSizeLabelUnit + ")";
		}

		/// <summary>True when a file came with the post and is not over the maximum size</summary>
		public bool FilePosted
		{
			get { return FileInput.PostedFile != null && FileInput.PostedFile.FileName.Length > 0 && FileSize <= MaxFileSizeInBytes; }
		}

		public int FileSize
		{
			get { return FileInput.PostedFile == null ? 0 : FileInput.PostedFile.ContentLength; }
		}

		/// <summary>The path the browser gave for the file</summary>
		public string ClientFilePath
		{
			get { return FileInput.PostedFile == null ? "" : FileInput.PostedFile.FileName; }
		}

		/// <summary>The file's name without the client's folders</summary>
		public string Filename
		{
			get { return Path.GetFileName(ClientFilePath.Replace('\\', '/')); }
		}

		public Stream Stream
		{
			get { return FileInput.PostedFile.InputStream; }
		}

		public byte[] Content
		{
			get
			{
				Stream s = Stream;
				s.Position = 0;
				byte[] data = new byte[FileSize];
				int read = 0, n;
				while (read < data.Length && (n = s.Read(data, read, data.Length - read)) > 0)
					read += n;
				return data;
			}
		}

		public void CloseStream()
		{
			FileInput.PostedFile.InputStream.Close();
		}
	}
}
