using System;
using System.Text;

namespace EvbeDex.Common
{
	/// <summary>
	/// Base64 to and from text (UTF-8), as SMTP AUTH exchanges it.
	/// </summary>
	public class ConvertHelper
	{
		/// <summary>
		/// The text the base64 data holds; throws FormatException on bad data.
		/// </summary>
		public static string FromBase64(string data)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String((data ?? "").Trim()));
		}

		public static string ToBase64(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
		}
	}
}
