using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Common.TNEF
{
	/// <summary>
	/// Reads the attachments out of a TNEF stream (the winmail.dat some mail programs send): each attachment's
	/// title (or long file name from its MAPI properties) and data.
	/// </summary>
	public class TnefFile
	{
		private const uint Signature = 0x223E9F78;
		private const int AttAttachRendData = 0x9002;
		private const int AttAttachTitle = 0x8010;
		private const int AttAttachData = 0x800F;
		private const int AttAttachment = 0x9005;
		private const int LevelAttachment = 2;

		public List<TnefAttachment> Attachments = new List<TnefAttachment>();

		public static TnefFile ParseFromWinmailData(byte[] data)
		{
			TnefFile file = new TnefFile();
			if (data == null || data.Length < 6 || BitConverter.ToUInt32(data, 0) != Signature)
				return file;
			int pos = 6;
			TnefAttachment current = null;
			try
			{
				while (pos + 9 <= data.Length)
				{
					int level = data[pos];
					int id = BitConverter.ToUInt16(data, pos + 1);
					int length = BitConverter.ToInt32(data, pos + 5);
					int start = pos + 9;
					if (length < 0 || start + length > data.Length)
						break;
					if (level == LevelAttachment)
					{
						if (id == AttAttachRendData || current == null)
						{
							current = new TnefAttachment();
							file.Attachments.Add(current);
						}
						if (id == AttAttachTitle)
							current.FileName = Encoding.Default.GetString(data, start, length).TrimEnd('\0');
						else if (id == AttAttachData)
						{
							current.Data = new byte[length];
							Array.Copy(data, start, current.Data, 0, length);
						}
						else if (id == AttAttachment)
						{
							string longName = LongFileName(data, start, length);
							if (!string.IsNullOrEmpty(longName))
								current.FileName = longName;
						}
					}
					pos = start + length + 2;
				}
			}
			catch
			{
			}
			return file;
		}

		/// <summary>
		/// PR_ATTACH_LONG_FILENAME (0x3707) from an attachment's MAPI property list, or null.
		/// </summary>
		private static string LongFileName(byte[] d, int pos, int length)
		{
			int end = pos + length;
			try
			{
				int count = BitConverter.ToInt32(d, pos);
				pos += 4;
				for (int i = 0; i < count && pos < end; i++)
				{
					int type = BitConverter.ToUInt16(d, pos);
					int id = BitConverter.ToUInt16(d, pos + 2);
					pos += 4;
					if (id >= 0x8000)
					{
						pos += 16;
						int kind = BitConverter.ToInt32(d, pos);
						pos += 4;
						if (kind == 0)
							pos += 4;
						else
						{
							int nameLen = BitConverter.ToInt32(d, pos);
							pos += 4 + ((nameLen + 3) & ~3);
						}
					}
					bool multi = (type & 0x1000) != 0;
					int baseType = type & 0x0FFF;
					int values = 1;
					if (multi || baseType == 0x001E || baseType == 0x001F || baseType == 0x0102 || baseType == 0x000D)
					{
						values = BitConverter.ToInt32(d, pos);
						pos += 4;
					}
					for (int v = 0; v < values; v++)
					{
						int size;
						switch (baseType)
						{
							case 0x0002: case 0x0003: case 0x0004: case 0x000A: case 0x000B: size = 4; break;
							case 0x0005: case 0x0006: case 0x0007: case 0x0014: case 0x0040: size = 8; break;
							case 0x0048: size = 16; break;
							case 0x001E: case 0x001F: case 0x0102: case 0x000D:
								int len = BitConverter.ToInt32(d, pos);
								pos += 4;
								if (id == 0x3707 && (baseType == 0x001E || baseType == 0x001F))
								{
									return (baseType == 0x001F ? Encoding.Unicode : Encoding.Default).GetString(d, pos, len).TrimEnd('\0');
								}
								size = (len + 3) & ~3;
								break;
							default: return null;
						}
						pos += size;
					}
				}
			}
			catch
			{
			}
			return null;
		}
	}
}
