using System.IO;
using System.Text;
using EvbeDex.Compression.Zip;
using Xunit;

namespace Tests.Common
{
	public class ZipTests
	{
		[Fact]
		public void EntriesWrittenAsTheArchiveZipperWritesThemReadBack()
		{
			MemoryStream ms = new MemoryStream();
			ZipOutputStream zip = new ZipOutputStream(ms);
			zip.UseZip64 = UseZip64.Off;
			zip.SetLevel(9);
			foreach (string name in new string[] { "a.eml", "b.eml" })
			{
				zip.PutNextEntry(new ZipEntry(name));
				byte[] data = Encoding.ASCII.GetBytes("Subject: " + name + "\r\n\r\nbody");
				zip.Write(data, 0, data.Length);
			}
			zip.Finish();

			ms.Position = 0;
			StringBuilder seen = new StringBuilder();
			ZipFile file = new ZipFile(ms);
			foreach (ZipEntry e in file)
			{
				using (StreamReader r = new StreamReader(file.GetInputStream(e)))
					seen.Append(e.Name).Append('=').Append(r.ReadToEnd().Split('\r')[0]).Append(';');
			}
			Assert.Equal("a.eml=Subject: a.eml;b.eml=Subject: b.eml;", seen.ToString());
		}
	}
}
