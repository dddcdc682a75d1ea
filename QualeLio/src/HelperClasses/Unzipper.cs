/*
 * Reads a zip archive from a stream and keeps each non-directory entry in memory as an
 * UnzippedFile holding its bytes and metadata; Files hands them out as a typed array. Repeated
 * Unzip calls on one instance append to the same list.
 */
using System;
using System.IO;
using System.Collections;
using EvbeDex.Compression.Zip;

namespace QualeLio.HelperClasses
{
	internal class Unzipper
	{
		private ArrayList m_files;

		/// <summary>
		/// Default constructor
		/// </summary>
		public Unzipper ()
		{
		    m_files = new ArrayList();
		}

		public void Unzip(Stream stream, bool ignoreInvalidEntries)
		{
            ZipFile zipFile = new ZipFile(stream);
		    foreach (ZipEntry entry in zipFile)
		    {
		        if (!entry.IsDirectory)
		        {
		            // An entry is added only after its content has been read in full, so a failing
		            // entry leaves no partial record; with ignoreInvalidEntries it is skipped,
		            // otherwise the exception is rethrown. Errors from opening the archive occur
		            // before this try and always propagate.
		            try
		            {
		                UnzippedFile file = new UnzippedFile();
		                file.Comment = entry.Comment;
		                file.IsEncrypted = entry.IsCrypted;
		                file.Path = entry.Name;
		                file.Name = Path.GetFileName(file.Path);
		                file.Version = entry.Version;
                        file.Content = StreamUtils.StreamToBytesNoSeek(zipFile.GetInputStream(entry));
		                // Size is the count of bytes actually read from the entry stream.
		                file.Size = file.Content.Length;
		                m_files.Add(file);
		            }
		            catch
		            {
		                if (!ignoreInvalidEntries)
		                    throw;
		            }
		        }
		    }
		}

	    public UnzippedFile[] Files
	    {
            // Copies the list into a new array on every read.
            get{return m_files.ToArray(typeof(UnzippedFile)) as UnzippedFile[];}	        
	    }
	}

    internal class UnzippedFile
    {
        public string Comment;
        public bool IsEncrypted;
        public string Path;
        public string Name;
        public int Version;
        public byte[] Content;
        public int Size;
    }
}
