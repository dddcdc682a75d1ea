using System;
using System.Text;

namespace EvbeDex.Common
{
	/// <summary>
	/// A symmetrical cipher for the secrets the web interface and the service pass each other (logins over
	/// remoting, remembered-login cookies): the bytes are combined with a stream drawn from a seeded Random, so both
	/// sides holding the same seed encode and decode alike. Encode and Decode are the same operation.
	/// </summary>
	public class CryptographyHelper
	{
		public enum HelperModes
		{
			SymmetricalReEncoding = 0
		}

		private Random key = new Random(0);
		private byte[] stream = new byte[0];

		public CryptographyHelper()
		{
		}

		public CryptographyHelper(int mode)
		{
		}

		public CryptographyHelper(CryptoType type)
		{
		}

		public CryptographyHelper(CryptographyType type)
		{
		}

		public CryptographyHelper(HelperModes mode)
		{
		}

		/// <summary>
		/// Uses the Random as the key; the stream starts fresh.
		/// </summary>
		public void SetKey(ref Random r)
		{
			key = r;
			stream = new byte[0];
		}

		/// <summary>
		/// Uses a key derived from the text.
		/// </summary>
		public void SetKey(string text)
		{
			Random r = new Random(TextHelper.HashString(text));
			SetKey(ref r);
		}

		private void Grow(int length)
		{
			if (stream.Length >= length)
				return;
			byte[] more = new byte[length];
			Array.Copy(stream, more, stream.Length);
			byte[] fresh = new byte[length - stream.Length];
			key.NextBytes(fresh);
			Array.Copy(fresh, 0, more, stream.Length, fresh.Length);
			stream = more;
		}

		public byte[] Encode(byte[] data)
		{
			if (data == null)
				return new byte[0];
			Grow(data.Length);
			byte[] r = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
				r[i] = (byte)(data[i] ^ stream[i]);
			return r;
		}

		public byte[] Decode(byte[] data)
		{
			return Encode(data);
		}

		public string EncodeToBase64(string text)
		{
			return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(text ?? "")));
		}

		public string DecodeFromBase64(string data)
		{
			return Encoding.UTF8.GetString(Decode(Convert.FromBase64String(data ?? "")));
		}

		/// <summary>
		/// Encodes the text with a Random seeded with seed.
		/// </summary>
		public static string EncodeToBase64(int mode, int seed, string text)
		{
			CryptographyHelper c = new CryptographyHelper(mode);
			Random r = new Random(seed);
			c.SetKey(ref r);
			return c.EncodeToBase64(text);
		}

		public static string DecodeFromBase64(int mode, int seed, string data)
		{
			CryptographyHelper c = new CryptographyHelper(mode);
			Random r = new Random(seed);
			c.SetKey(ref r);
			return c.DecodeFromBase64(data);
		}
	}
}
