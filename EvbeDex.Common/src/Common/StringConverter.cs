using System;

namespace EvbeDex.Common
{
	/// <summary>
	/// Text to bytes one character a byte (the low eight bits), as the web's key encryption reads it.
	/// </summary>
	public class StringConverter
	{
		public static byte[] StringToBytes(string s)
		{
			byte[] b = new byte[s.Length];
			for (int i = 0; i < s.Length; i++)
				b[i] = (byte)s[i];
			return b;
		}
	}
}
