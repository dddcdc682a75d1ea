using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Standards.Contacts;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A contact of an address book (or a user's own contact information).
	/// </summary>
	[Serializable]
	public class ContactData
	{
		/// <summary>
		/// The contact that stands for "no contact".
		/// </summary>
		public static readonly ContactData Empty = new ContactData();

		public string guid = System.Guid.NewGuid().ToString().ToUpperInvariant();
		public string Username = "";
		public string DisplayAs = "";
		public string fullName = "";
		public string Title = "";
		public string FirstName = "";
		public string MiddleName = "";
		public string LastName = "";
		public string Suffix = "";
		public string email = "";
		public string im = "";
		public string webPage = "";
		public string birthDate = "";
		public string homePhone = "";
		public string mobilePhone = "";
		public string PersonalFax = "";
		public string homeStreet = "";
		public string homeCity = "";
		public string homeState = "";
		public string homeZip = "";
		public string homeCountry = "";
		public string company = "";
		public string jobTitle = "";
		public string CompanyDepartment = "";
		public string CompanyOffice = "";
		public string CompanyUrl = "";
		public string CompanyFax = "";
		public string busPhone = "";
		public string BusinessPager = "";
		public string BusinessIpPhone = "";
		public string busStreet = "";
		public string busCity = "";
		public string busState = "";
		public string busZip = "";
		public string busCountry = "";
		public string AdditionalInfo = "";
		public string[] categories = new string[0];
		public bool HideFromLdap;
		public DateTime LastModifiedUTC = DateTime.UtcNow;

		/// <summary>
		/// The columns of the CSV line the contact was read from; null when it did not come from CSV.
		/// </summary>
		public CsvField[] CsvFields;

		public string Guid
		{
			get { return guid; }
			set { guid = value; }
		}

		/// <summary>
		/// Reads contacts from CSV text, one a line. Each contact keeps the columns of its line in
		/// CsvFields for mapping; a column has the same guid in every contact. A header naming a
		/// field (for example "E-mail", "First Name") is pre-mapped to it.
		/// </summary>
		/// <param name="csv">The CSV text.</param>
		/// <param name="firstLineIsHeader">Whether the first line names the columns.</param>
		public static ContactData[] FromCSV(string csv, bool firstLineIsHeader)
		{
			List<List<string>> lines = ParseCsv(csv);
			List<ContactData> contacts = new List<ContactData>();
			if (lines.Count == 0)
				return contacts.ToArray();

			List<string> headers = new List<string>();
			int width = 0;
			foreach (List<string> line in lines)
				width = Math.Max(width, line.Count);
			for (int i = 0; i < width; i++)
				headers.Add(firstLineIsHeader && i < lines[0].Count ? lines[0][i] : (i + 1).ToString());
			string[] columnGuids = new string[width];
			for (int i = 0; i < width; i++)
				columnGuids[i] = System.Guid.NewGuid().ToString("N");

			for (int l = firstLineIsHeader ? 1 : 0; l < lines.Count; l++)
			{
				List<string> line = lines[l];
				if (line.Count == 1 && line[0].Trim().Length == 0)
					continue;
				ContactData contact = new ContactData();
				contact.CsvFields = new CsvField[width];
				for (int i = 0; i < width; i++)
				{
					CsvField field = new CsvField();
					field.uploadedField = headers[i];
					field.value = i < line.Count ? line[i] : string.Empty;
					field.guid = columnGuids[i];
					field.mappedField = headers[i].Replace(" ", "").Replace("-", "").ToLowerInvariant();
					if (field.mappedField == "emailaddress")
						field.mappedField = "email";
					contact.CsvFields[i] = field;
				}
				contacts.Add(contact);
			}
			return contacts.ToArray();
		}

		/// <summary>
		/// Splits CSV text into lines of fields: fields are split by commas, a field in double
		/// quotes may hold commas, line breaks and doubled quotes.
		/// </summary>
		private static List<List<string>> ParseCsv(string csv)
		{
			List<List<string>> lines = new List<List<string>>();
			List<string> line = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			bool any = false;
			for (int i = 0; i < csv.Length; i++)
			{
				char c = csv[i];
				any = true;
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < csv.Length && csv[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
							quoted = false;
					}
					else
						field.Append(c);
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',')
				{
					line.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
						i++;
					line.Add(field.ToString());
					field.Length = 0;
					lines.Add(line);
					line = new List<string>();
					any = false;
				}
				else
					field.Append(c);
			}
			if (any)
			{
				line.Add(field.ToString());
				lines.Add(line);
			}
			return lines;
		}

		private static readonly string[] Home = new string[] { "HOME" };
		private static readonly string[] Work = new string[] { "WORK" };

		/// <summary>
		/// Reads a contact from a vCard; a vCard with neither a name nor an email address gives Empty.
		/// </summary>
		public static ContactData FromVCard(VCard vCard)
		{
			ContactData cd = new ContactData();
			string[] n = vCard.GetValues("N");
			if (n != null)
			{
				cd.LastName = Part(n, 0);
				cd.FirstName = Part(n, 1);
				cd.MiddleName = Part(n, 2);
				cd.Title = Part(n, 3);
				cd.Suffix = Part(n, 4);
			}
			cd.DisplayAs = vCard.FormattedName;
			if (cd.DisplayAs.Length == 0)
				cd.DisplayAs = string.Join(" ", new List<string>(new string[] { cd.FirstName, cd.MiddleName, cd.LastName }).FindAll(delegate(string s) { return s.Length > 0; }).ToArray());
			cd.fullName = cd.DisplayAs;
			cd.email = vCard.GetValue("EMAIL");
			if (cd.DisplayAs.Length == 0 && cd.email.Length == 0)
				return Empty;

			cd.im = vCard.GetValue("X-MS-IMADDRESS");
			cd.birthDate = vCard.GetValue("BDAY");
			cd.AdditionalInfo = vCard.GetValue("NOTE");
			cd.jobTitle = vCard.GetValue("TITLE");
			string[] org = vCard.GetValues("ORG");
			if (org != null)
			{
				cd.company = Part(org, 0);
				cd.CompanyDepartment = Part(org, 1);
				cd.CompanyOffice = Part(org, 2);
			}
			cd.CompanyUrl = vCard.GetValue("URL", "WORK");
			cd.webPage = vCard.GetValue("URL", "HOME");
			if (cd.webPage.Length == 0 && cd.CompanyUrl.Length == 0)
				cd.webPage = vCard.GetValue("URL");

			cd.PersonalFax = vCard.GetValue("TEL", "HOME", "FAX");
			cd.CompanyFax = vCard.GetValue("TEL", "WORK", "FAX");
			cd.mobilePhone = vCard.GetValue("TEL", "CELL");
			cd.BusinessPager = vCard.GetValue("TEL", "PAGER");
			cd.BusinessIpPhone = vCard.GetValue("TEL", "WORK", "X-IP");
			cd.homePhone = Voice(vCard, "HOME");
			cd.busPhone = Voice(vCard, "WORK");

			string[] adr = vCard.GetValues("ADR", "HOME");
			if (adr != null)
			{
				cd.homeStreet = Part(adr, 2);
				cd.homeCity = Part(adr, 3);
				cd.homeState = Part(adr, 4);
				cd.homeZip = Part(adr, 5);
				cd.homeCountry = Part(adr, 6);
			}
			adr = vCard.GetValues("ADR", "WORK");
			if (adr != null)
			{
				cd.busStreet = Part(adr, 2);
				cd.busCity = Part(adr, 3);
				cd.busState = Part(adr, 4);
				cd.busZip = Part(adr, 5);
				cd.busCountry = Part(adr, 6);
			}

			string categories = vCard.GetValue("CATEGORIES");
			if (categories.Length > 0)
				cd.categories = categories.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			return cd;
		}

		/// <summary>
		/// Writes the contact as a vCard.
		/// </summary>
		public VCard ToVCard()
		{
			VCard v = new VCard();
			v.FormattedName = DisplayAs.Length > 0 ? DisplayAs : fullName;
			v.Add("N", null, LastName, FirstName, MiddleName, Title, Suffix);
			v.Add("EMAIL", new string[] { "INTERNET" }, email);
			v.Add("X-MS-IMADDRESS", null, im);
			v.Add("BDAY", null, birthDate);
			v.Add("ORG", null, company, CompanyDepartment, CompanyOffice);
			v.Add("TITLE", null, jobTitle);
			v.Add("URL", Home, webPage);
			v.Add("URL", Work, CompanyUrl);
			v.Add("TEL", new string[] { "HOME", "VOICE" }, homePhone);
			v.Add("TEL", new string[] { "WORK", "VOICE" }, busPhone);
			v.Add("TEL", new string[] { "CELL", "VOICE" }, mobilePhone);
			v.Add("TEL", new string[] { "HOME", "FAX" }, PersonalFax);
			v.Add("TEL", new string[] { "WORK", "FAX" }, CompanyFax);
			v.Add("TEL", new string[] { "PAGER" }, BusinessPager);
			v.Add("TEL", new string[] { "WORK", "X-IP" }, BusinessIpPhone);
			v.Add("ADR", Home, "", "", homeStreet, homeCity, homeState, homeZip, homeCountry);
			v.Add("ADR", Work, "", "", busStreet, busCity, busState, busZip, busCountry);
			v.Add("NOTE", null, AdditionalInfo);
			v.Add("CATEGORIES", null, string.Join(",", categories ?? new string[0]));
			return v;
		}

		private static string Part(string[] values, int index)
		{
			return index < values.Length ? values[index] ?? "" : "";
		}

		/// <summary>
		/// The first voice number of HOME or WORK (a number of that type that is no fax, pager or IP phone).
		/// </summary>
		private static string Voice(VCard vCard, string type)
		{
			string voice = vCard.GetValue("TEL", type, "VOICE");
			if (voice.Length > 0)
				return voice;
			string any = vCard.GetValue("TEL", type);
			if (any.Length == 0 || any == vCard.GetValue("TEL", type, "FAX") || any == vCard.GetValue("TEL", type, "X-IP"))
				return "";
			return any;
		}
	}
}
