using System;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Checks a published token (for example a licence revocation TXT record) against the text it vouches for.
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// True when token is the base64 SHA-256 digest of the text's UTF-8 bytes.
		/// </summary>
		public static bool Verify(string text, string token)
		{
			if (string.IsNullOrEmpty(token))
				return false;
			using (SHA256 sha = SHA256.Create())
			{
				string expected = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
				return string.Equals(expected, token.Trim(), StringComparison.Ordinal);
			}
		}
	}
}
