using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.ZallaLio.DomainKeys
{
	/// <summary>
	/// Converts RSA keys to and from PEM: public keys as SubjectPublicKeyInfo ("PUBLIC KEY"), private
	/// keys as PKCS#1 ("RSA PRIVATE KEY").
	/// </summary>
	public class PemHelper
	{
		private static readonly byte[] RsaAlgorithmId = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

		public static string GetPemFromPublicRsaKey(RSACryptoServiceProvider rsa)
		{
			return ToPem("PUBLIC KEY", GetPublicKeyDer(rsa));
		}

		public static string GetPemFromPrivateRsaKey(RSACryptoServiceProvider rsa)
		{
			RSAParameters p = rsa.ExportParameters(true);
			byte[] body = Concat(Integer(new byte[] { 0 }), Integer(p.Modulus), Integer(p.Exponent), Integer(p.D),
				Integer(p.P), Integer(p.Q), Integer(p.DP), Integer(p.DQ), Integer(p.InverseQ));
			return ToPem("RSA PRIVATE KEY", Tagged(0x30, body));
		}

		public static RSACryptoServiceProvider GetPublicRsaKeyFromPem(string pem)
		{
			return GetPublicRsaKeyFromDer(FromPem(pem));
		}

		public static RSACryptoServiceProvider GetPrivateRsaKeyFromPem(string pem)
		{
			int pos = 0;
			byte[] der = FromPem(pem);
			byte[] seq = Read(der, ref pos, 0x30);
			pos = 0;
			Read(seq, ref pos, 0x02);
			RSAParameters p = new RSAParameters();
			p.Modulus = Unsigned(Read(seq, ref pos, 0x02), 0);
			p.Exponent = Unsigned(Read(seq, ref pos, 0x02), 0);
			int half = (p.Modulus.Length + 1) / 2;
			p.D = Unsigned(Read(seq, ref pos, 0x02), p.Modulus.Length);
			p.P = Unsigned(Read(seq, ref pos, 0x02), half);
			p.Q = Unsigned(Read(seq, ref pos, 0x02), half);
			p.DP = Unsigned(Read(seq, ref pos, 0x02), half);
			p.DQ = Unsigned(Read(seq, ref pos, 0x02), half);
			p.InverseQ = Unsigned(Read(seq, ref pos, 0x02), half);
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(p);
			return rsa;
		}

		/// <summary>
		/// The SubjectPublicKeyInfo bytes, as published base64-encoded in a DomainKeys record (p=).
		/// </summary>
		internal static byte[] GetPublicKeyDer(RSACryptoServiceProvider rsa)
		{
			RSAParameters p = rsa.ExportParameters(false);
			byte[] key = Tagged(0x30, Concat(Integer(p.Modulus), Integer(p.Exponent)));
			return Tagged(0x30, Concat(RsaAlgorithmId, Tagged(0x03, Concat(new byte[] { 0 }, key))));
		}

		internal static RSACryptoServiceProvider GetPublicRsaKeyFromDer(byte[] der)
		{
			int pos = 0;
			byte[] info = Read(der, ref pos, 0x30);
			pos = 0;
			Read(info, ref pos, 0x30);
			byte[] bits = Read(info, ref pos, 0x03);
			pos = 1;
			byte[] key = Read(bits, ref pos, 0x30);
			pos = 0;
			RSAParameters p = new RSAParameters();
			p.Modulus = Unsigned(Read(key, ref pos, 0x02), 0);
			p.Exponent = Unsigned(Read(key, ref pos, 0x02), 0);
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(p);
			return rsa;
		}

		private static string ToPem(string label, byte[] der)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("-----BEGIN {0}-----\r\n", label);
			string b64 = Convert.ToBase64String(der);
			for (int i = 0; i < b64.Length; i += 64)
				sb.Append(b64.Substring(i, Math.Min(64, b64.Length - i))).Append("\r\n");
			sb.AppendFormat("-----END {0}-----\r\n", label);
			return sb.ToString();
		}

		private static byte[] FromPem(string pem)
		{
			StringBuilder b64 = new StringBuilder();
			foreach (string line in pem.Split('\n'))
			{
				string l = line.Trim();
				if (l.Length > 0 && !l.StartsWith("-----"))
					b64.Append(l);
			}
			return Convert.FromBase64String(b64.ToString());
		}

		/// <summary>
		/// Reads one DER element of the given tag at pos and returns its contents.
		/// </summary>
		private static byte[] Read(byte[] data, ref int pos, byte tag)
		{
			if (data[pos++] != tag)
				throw new CryptographicException("Unexpected key format");
			int length = data[pos++];
			if (length > 0x80)
			{
				int count = length & 0x7F;
				length = 0;
				for (int i = 0; i < count; i++)
					length = (length << 8) | data[pos++];
			}
			byte[] content = new byte[length];
			Array.Copy(data, pos, content, 0, length);
			pos += length;
			return content;
		}

		/// <summary>
		/// Strips the sign byte of a DER integer and left-pads it to size (0 keeps its length).
		/// </summary>
		private static byte[] Unsigned(byte[] value, int size)
		{
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0)
				start++;
			int length = value.Length - start;
			byte[] result = new byte[Math.Max(size, length)];
			Array.Copy(value, start, result, result.Length - length, length);
			return result;
		}

		private static byte[] Integer(byte[] value)
		{
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0)
				start++;
			bool pad = (value[start] & 0x80) != 0;
			byte[] content = new byte[value.Length - start + (pad ? 1 : 0)];
			Array.Copy(value, start, content, pad ? 1 : 0, value.Length - start);
			return Tagged(0x02, content);
		}

		private static byte[] Tagged(byte tag, byte[] content)
		{
			List<byte> result = new List<byte>();
			result.Add(tag);
			if (content.Length < 0x80)
				result.Add((byte)content.Length);
			else
			{
				List<byte> len = new List<byte>();
				for (int n = content.Length; n > 0; n >>= 8)
					len.Insert(0, (byte)(n & 0xFF));
				result.Add((byte)(0x80 | len.Count));
				result.AddRange(len);
			}
			result.AddRange(content);
			return result.ToArray();
		}

		private static byte[] Concat(params byte[][] parts)
		{
			MemoryStream ms = new MemoryStream();
			foreach (byte[] part in parts)
				ms.Write(part, 0, part.Length);
			return ms.ToArray();
		}
	}
}
