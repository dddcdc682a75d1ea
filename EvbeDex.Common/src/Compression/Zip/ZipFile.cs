using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

namespace EvbeDex.Compression.Zip
{
	/// <summary>
	/// Reads a zip archive: enumerate its entries, open each one's content.
	/// </summary>
	public class ZipFile : IEnumerable
	{
		private readonly ZipArchive archive;

		public ZipFile(Stream stream)
		{
			archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (ZipArchiveEntry e in archive.Entries)
			{
				ZipEntry z = new ZipEntry(e.FullName);
				z.archiveEntry = e;
				list.Add(z);
			}
			return list.GetEnumerator();
		}

		public Stream GetInputStream(ZipEntry entry)
		{
			return entry.archiveEntry.Open();
		}
	}
}
