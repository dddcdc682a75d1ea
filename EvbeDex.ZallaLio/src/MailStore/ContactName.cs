using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The parts of a contact's name.
	/// </summary>
	[Serializable]
	public class ContactName
	{
		public string FullName = "";
		public string DisplayAs = "";
		public string Title = "";
		public string FirstName = "";
		public string MiddleName = "";
		public string LastName = "";
		public string Suffix = "";
	}
}
