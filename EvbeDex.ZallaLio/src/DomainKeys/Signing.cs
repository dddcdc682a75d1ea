using System;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.ZallaLio.DomainKeys
{
	/// <summary>
	/// RSA-SHA1 over canonicalized message text, keys as published in DomainKeys records.
	/// </summary>
	public class Signing
	{
		/// <summary>
		/// Checks the base64 signature (b=) of the canonical text against the base64
		/// SubjectPublicKeyInfo of the key record (p=).
		/// </summary>
		public bool verifySignature(string canonical, string signatureData, string publicKeyData)
		{
			byte[] signature = Convert.FromBase64String(StripWhitespace(signatureData));
			using (RSACryptoServiceProvider rsa = PemHelper.GetPublicRsaKeyFromDer(Convert.FromBase64String(StripWhitespace(publicKeyData))))
			{
				return rsa.VerifyData(Encoding.UTF8.GetBytes(canonical), new SHA1CryptoServiceProvider(), signature);
			}
		}

		public string sign(string canonical, RSACryptoServiceProvider rsaKey)
		{
			return Convert.ToBase64String(rsaKey.SignData(Encoding.UTF8.GetBytes(canonical), new SHA1CryptoServiceProvider()));
		}

		private static string StripWhitespace(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
				if (!char.IsWhiteSpace(c))
					sb.Append(c);
			return sb.ToString();
		}
	}
}
