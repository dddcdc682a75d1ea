using System;
using System.IO;

namespace TcpServerLib.LDAP.Utilities
{
	/// <summary>
	/// Byte array helpers of the BER coding
	/// </summary>
	internal class Bytes
	{
		private Bytes()
		{
		}

		/// <summary>
		/// The arrays one after another; null arrays are skipped
		/// </summary>
		public static byte[] Join(params byte[][] arrays)
		{
			MemoryStream joined = new MemoryStream();
			foreach (byte[] array in arrays)
				if (array != null)
					joined.Write(array, 0, array.Length);
			return joined.ToArray();
		}

		/// <summary>
		/// length bytes from index on; the slice has to lie inside the array
		/// </summary>
		public static byte[] Extract(byte[] array, int index, int length)
		{
			Contract.Object.RequireNotNull(array, "Array is null.");
			Contract.Object.Require(index >= 0 && length >= 0 && (long)index + length <= array.Length, "Array length is invalid.");
			byte[] ret = new byte[length];
			System.Array.Copy(array, index, ret, 0, length);
			return ret;
		}

		/// <summary>
		/// The shortest big-endian two's complement octets of the value, as BER codes an INTEGER
		/// </summary>
		public static byte[] GetBytes(int value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian)
				System.Array.Reverse(bytes);
			int start = 0;
			// A leading octet may go while the next one carries the same sign bit.
			while (start < bytes.Length - 1 &&
				((bytes[start] == 0x00 && (bytes[start + 1] & 0x80) == 0) ||
				(bytes[start] == 0xFF && (bytes[start + 1] & 0x80) != 0)))
				start++;
			return Extract(bytes, start, bytes.Length - start);
		}

		/// <summary>
		/// Decodes big-endian two's complement octets (at most four)
		/// </summary>
		public static int BuildInt(byte[] bytes)
		{
			Contract.Object.Require(bytes != null && bytes.Length > 0 && bytes.Length <= 4, "Unsupported integer length.");
			int value = (bytes[0] & 0x80) != 0 ? -1 : 0;
			foreach (byte b in bytes)
				value = (value << 8) | b;
			return value;
		}

		/// <summary>
		/// A BER BOOLEAN is false when its octet is zero
		/// </summary>
		public static bool GetBoolValue(byte[] bytes)
		{
			Contract.Object.Require(bytes != null && bytes.Length > 0, "Invalid boolean.");
			return bytes[0] != 0;
		}
	}
}
