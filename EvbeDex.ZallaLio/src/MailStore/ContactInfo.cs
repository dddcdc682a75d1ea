using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A person's contact details: a user's own information or an address book entry.
	/// </summary>
	[Serializable]
	public class ContactInfo : IComparable
	{
		public string ID = Guid.NewGuid().ToString().ToUpperInvariant();
		public string Username = "";
		public ContactName Name = new ContactName();
		public string EmailAddress = "";
		public string InstantMessenger = "";
		public string PersonalWebSite = "";
		public string BirthDate = "";
		public string HomePhone = "";
		public string MobilePhone = "";
		public string PersonalFax = "";
		public string HomeAddress = "";
		public string HomeCity = "";
		public string HomeState = "";
		public string HomePostalCode = "";
		public string HomeCountry = "";
		public string CompanyName = "";
		public string BusinessTitle = "";
		public string CompanyDepartment = "";
		public string CompanyOffice = "";
		public string CompanyUrl = "";
		public string CompanyFax = "";
		public string WorkPhone = "";
		public string BusinessPager = "";
		public string BusinessIpPhone = "";
		public string CompanyAddress = "";
		public string CompanyCity = "";
		public string CompanyState = "";
		public string CompanyPostalCode = "";
		public string CompanyCountry = "";
		public string AdditionalInfo = "";
		public string[] Categories = new string[0];
		public bool HideFromLdap;
		public DateTime LastModifiedUTC = DateTime.UtcNow;

		/// <summary>Orders contacts by the name they show (display name, else full name), as the address book lists them.</summary>
		public int CompareTo(object obj)
		{
			ContactInfo other = obj as ContactInfo;
			return other == null ? 1 : string.Compare(Name.DisplayAs.Length > 0 ? Name.DisplayAs : Name.FullName, other.Name.DisplayAs.Length > 0 ? other.Name.DisplayAs : other.Name.FullName, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
