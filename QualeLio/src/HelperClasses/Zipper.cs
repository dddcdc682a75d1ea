/*
 * Packs vCards into an in-memory zip archive with one .vcf entry per contact, and keeps the bytes
 * in a field until Save writes them to disk. Zip must therefore run before Save. Entry names are
 * made unique by numbering repeats. Card text is encoded with the signed-in user's mail text
 * encoding.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Text;
using EvbeDex.Compression.Zip;
using EvbeDex.Standards.Contacts;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Handles compressing contacts into a zip archive
	/// and saving the archive to the hard drive.
	/// 
	/// Call the Zip method to build the archive, then
	/// call the Save method to store the archive on the
	/// hard drive.
	/// </summary>
	class Zipper
	{
		/// <summary>
		/// Variable containing the current zip archive in bytes.  This
		/// is what will be saved to the hard drive.
		/// </summary>
		private byte[] m_archive;

        /// <summary>
        /// Zip a set of contacts
        /// </summary>
        public void Zip(VCard [] vCards)
        {
            // Counts how many times each entry name has been used so far.
            Hashtable names = new Hashtable();
            MemoryStream msOut = new MemoryStream();
            using (ZipOutputStream zOut = new ZipOutputStream(msOut))
            {
                // Uses maximum compression and no Zip64 extensions.
                zOut.SetLevel(9);
                zOut.UseZip64 = UseZip64.Off;
                foreach(VCard v in vCards)
                {
                    byte [] data = System.Text.Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetBytes(v.ToString());
                    // Passing the name through ASCII turns non-ASCII characters into '?', and
                    // those are then replaced with '_'.
                    byte[] fileNameData = System.Text.Encoding.ASCII.GetBytes(v.FormattedName);
                    string fileName = System.Text.Encoding.ASCII.GetString(fileNameData).Replace("?", "_");
                    object idx = names[fileName];
                    // Repeated names get a counter suffix, so three contacts named Ann give
                    // Ann.vcf, Ann2.vcf and Ann3.vcf.
                    if (idx != null)
                    {
                        int i = (int)idx;
                        i++;
                        names[fileName] = i;
                        fileName += i.ToString();
                    }
                    else
                        names[fileName] = 1;
                    zOut.PutNextEntry(new ZipEntry(fileName + ".vcf"));
                    zOut.Write(data, 0, data.Length);
                }
                // Finish writes the archive's closing records before the bytes are copied. The
                // copy happens inside the using block, before the zip stream is disposed.
                zOut.Finish();
                zOut.Flush();

                m_archive = StreamUtils.StreamToBytes(msOut);
            }
        }

		/// <summary>
		/// Save a zip archive to the hard drive.
		/// </summary>
		/// <param name="filename">name of the file to save to</param>
		public void Save(string filename)
		{
			FileUtils.SaveFile(filename, m_archive);
		}
	}
}
