using System;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// One address of an address list, with the display name given beside it.
	/// </summary>
	[Serializable]
	public class EmailAddress
	{
		public string Name = "";
		public string Address = "";

		public EmailAddress()
		{
		}

		public EmailAddress(string name, string address)
		{
			Name = name ?? "";
			Address = address ?? "";
		}

		/// <summary>
		/// "Name" &lt;address&gt;, or the bare address when there is no name.
		/// </summary>
		public string Format
		{
			get { return Name.Length > 0 ? string.Format("\"{0}\" <{1}>", Name, Address) : Address; }
		}

		/// <summary>
		/// Like Format, but the bare address is bracketed too.
		/// </summary>
		public string FormatWithBrackets
		{
			get { return Name.Length > 0 ? string.Format("\"{0}\" <{1}>", Name, Address) : "<" + Address + ">"; }
		}

		/// <summary>
		/// The display name, or the address when there is none.
		/// </summary>
		public string FriendlyIfPossible
		{
			get { return Name.Length > 0 ? Name : Address; }
		}

		public override string ToString()
		{
			return Format;
		}
	}
}
