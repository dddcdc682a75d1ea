using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>
	/// A text box that checks its own text: empty text passes unless MinTextLength or a format check
	/// asks for some; at least MinTextLength long, none of InvalidChars, each of RequiredChars (when CheckRequiredChars), an email
	/// address (CheckIsEmail), an IP address (CheckIsIPAddress) or a whole number (CheckIsInteger).
	/// </summary>
	public class ValidatedTextBox : TextBox
	{
		private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		/// <summary>Name of the field in the message listing refused fields.</summary>
		public string Description { get; set; }
		// kept in view state: pages set them on the first load only
		public int MinTextLength { get { return (int)(ViewState["MinTextLength"] ?? 0); } set { ViewState["MinTextLength"] = value; } }
		public char[] InvalidChars { get { string c = (string)ViewState["InvalidChars"]; return c == null ? null : c.ToCharArray(); } set { ViewState["InvalidChars"] = value == null ? null : new string(value); } }
		public char[] RequiredChars { get; set; }
		public bool CheckRequiredChars { get; set; }
		public bool CheckIsEmail { get; set; }
		public bool CheckIsIPAddress { get; set; }
		public bool CheckIsInteger { get; set; }

		/// <summary>Whether the text passes every check that is switched on.</summary>
		public bool Validate()
		{
			string text = (Text ?? "").Trim();
			if (text.Length == 0)
				return MinTextLength <= 0 && !CheckIsEmail && !CheckIsIPAddress && !CheckIsInteger;
			if (text.Length < MinTextLength)
				return false;
			if (InvalidChars != null && text.IndexOfAny(InvalidChars) >= 0)
				return false;
			if (CheckRequiredChars && RequiredChars != null)
				foreach (char c in RequiredChars)
					if (text.IndexOf(c) < 0)
						return false;
			IPAddress ip;
			long number;
			if (CheckIsEmail && !EmailPattern.IsMatch(text))
				return false;
			if (CheckIsIPAddress && !IPAddress.TryParse(text, out ip))
				return false;
			if (CheckIsInteger && !long.TryParse(text, out number))
				return false;
			return true;
		}
	}
}
