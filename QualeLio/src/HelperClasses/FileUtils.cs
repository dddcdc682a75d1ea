using System;
using System.IO;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Writes bytes to a file on the hard drive.
	/// </summary>
	public class FileUtils
	{
		/// <summary>Writes the bytes to the file, replacing what it held.</summary>
		public static void SaveFile(string filename, byte[] data)
		{
			File.WriteAllBytes(filename, data);
		}
	}
}
