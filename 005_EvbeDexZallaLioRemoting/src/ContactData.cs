using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A contact of an address book (or a user's own contact information).
	/// </summary>
	[Serializable]
	public partial class ContactData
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
	}
}
