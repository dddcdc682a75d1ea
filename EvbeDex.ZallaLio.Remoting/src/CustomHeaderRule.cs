using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents an administrator-defined custom spam rule.
	/// </summary>
	[Serializable]
	public class CustomHeaderRule
	{
		/// <summary>
		/// The contained spam rule will apply this weight if found it the message.
		/// </summary>
		public int Weight = 0;
		/// <summary>
		/// This is the target header that this rule should look for when parsing a message. Typically in the form of: X-header.
		/// </summary>
		public string Header = "";
		/// <summary>
		/// This is the regex string that the header should match.
		/// </summary>
		public string Value = "";
		/// <summary>
		/// A unique guid for this rule.
		/// </summary>
		public string Guid = "";

		/// <summary>
		/// Create a new CustomHeaderRule
		/// </summary>
		public CustomHeaderRule(){}
		
	}
}
