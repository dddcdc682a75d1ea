using System;

namespace EvbeDex.Compression.Zip
{
	/// <summary>
	/// One file (or folder, its name ending in '/') in a zip archive.
	/// </summary>
	public class ZipEntry
	{
		internal System.IO.Compression.ZipArchiveEntry archiveEntry;

		public ZipEntry(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public string Comment
		{
			get { return ""; }
		}

		public bool IsDirectory
		{
			get { return Name.EndsWith("/") || Name.EndsWith("\\"); }
		}

		/// <summary>
		/// Encrypted entries can't be read here, so none is reported as encrypted.
		/// </summary>
		public bool IsCrypted
		{
			get { return false; }
		}

		/// <summary>
		/// The zip version needed to extract (2.0, deflate).
		/// </summary>
		public int Version
		{
			get { return 20; }
		}

		public long Size
		{
			get { return archiveEntry != null ? archiveEntry.Length : -1; }
		}
	}
}
