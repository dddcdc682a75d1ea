using System;
using System.IO;
using System.IO.Compression;

namespace EvbeDex.Compression.Zip
{
	/// <summary>
	/// Writes a zip archive to a stream one entry at a time: PutNextEntry, then Write the entry's bytes; Finish
	/// writes the archive's directory. The framework's zip classes do the work.
	/// </summary>
	public class ZipOutputStream : Stream
	{
		private readonly Stream output;
		private ZipArchive archive;
		private Stream current;
		private CompressionLevel level = CompressionLevel.Optimal;

		public UseZip64 UseZip64 = UseZip64.Dynamic;

		public ZipOutputStream(Stream output)
		{
			this.output = output;
			archive = new ZipArchive(output, ZipArchiveMode.Create, true);
		}

		/// <summary>
		/// 0 stores entries uncompressed, 1-3 compresses fast, higher levels compress best.
		/// </summary>
		public void SetLevel(int level)
		{
			this.level = level <= 0 ? CompressionLevel.NoCompression : level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
		}

		public void PutNextEntry(ZipEntry entry)
		{
			CloseEntry();
			entry.archiveEntry = archive.CreateEntry(entry.Name, level);
			current = entry.IsDirectory ? null : entry.archiveEntry.Open();
		}

		public void CloseEntry()
		{
			if (current != null)
			{
				current.Dispose();
				current = null;
			}
		}

		/// <summary>
		/// Ends the archive; the underlying stream stays open.
		/// </summary>
		public void Finish()
		{
			CloseEntry();
			if (archive != null)
			{
				archive.Dispose();
				archive = null;
			}
			output.Flush();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (current == null)
				throw new InvalidOperationException("No entry is open");
			current.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			if (current != null)
				current.Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Finish();
				output.Dispose();
			}
			base.Dispose(disposing);
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
