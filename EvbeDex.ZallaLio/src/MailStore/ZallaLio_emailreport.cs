using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// This class is used to represent an email report that will be run at the scheduled <see cref="EmailReportFrequency"/>.
	/// This takes a <see cref="List{T}"/> of reports as a strings that contain the guid of the report within
	/// the <see cref="MailStore"/>.
	/// </summary>
	public class EmailReport
	{
		public string guid;
		public string name;
		public EmailReportFrequency freq;
		public string sendTo;
		public string mailFrom;
		public DateTime lastSent;
		/// <summary>
		/// Guids of ReportingReport entries. Unlike this report's own guid, these are stored as
		/// read and are not lowercased on load.
		/// </summary>
		public List<string> reports = new List<string>();


		/// <summary>
		/// Saves this object to xml using the given <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="xmlWriter">Writer to save to.</param>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("EmailReport");
			xmlWriter.WriteElementString("guid", this.guid);
			xmlWriter.WriteElementString("name", this.name);
			xmlWriter.WriteElementString("mailFrom", this.mailFrom);
			// ToBinary keeps the DateTimeKind, so FromBinary in LoadFromXml restores the same
			// kind. A default lastSent, DateTime.MinValue, is written as "0".
			xmlWriter.WriteElementString("lastSent", this.lastSent.ToBinary().ToString());
			xmlWriter.WriteElementString("sendTo", this.sendTo);
			xmlWriter.WriteElementString("freq", this.freq.ToString());
			// Each report guid becomes its own reportitem element. LoadFromXml adds one entry per
			// Text node, so an empty guid string is written but not read back.
			foreach (string guid in this.reports)
				xmlWriter.WriteElementString("reportitem", guid);
			xmlWriter.WriteEndElement(); // EmailReport
		}

		/// <summary>
		/// Loads an email report from the given xml reader.
		/// </summary>
		/// <param name="xmlReader"><see cref="XmlReader"/> to load from</param>
		/// <returns>The loaded <see cref="EmailReport"/>.</returns>
		public static EmailReport LoadFromXml(XmlReader xmlReader)
		{
			EmailReport report = new EmailReport();
			string elementName = "";

			// Unlike the other loaders, nothing is handed off. Every child is read inline until
			// the first EmailReport end element.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "emailreport")
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = xmlReader.Name.ToLowerInvariant();
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (elementName.ToLowerInvariant())
					{
						case "guid":
							report.guid = xmlReader.Value.Trim().ToLowerInvariant();
							break;
						case "name":
							report.name = xmlReader.Value.Trim();
							break;
						case "mailfrom":
							report.mailFrom = xmlReader.Value.Trim();
							break;
						case "lastsent":
							// long.Parse throws on non-numeric text, and nothing here catches it.
							// A missing lastSent element leaves DateTime.MinValue.
							report.lastSent = DateTime.FromBinary(long.Parse(xmlReader.Value.Trim()));
							break;
						case "sendto":
							report.sendTo = xmlReader.Value.Trim();
							break;
						case "freq":
							// Enum.Parse is case-sensitive and throws on unknown names.
							report.freq = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), xmlReader.Value.Trim());
							break;
						case "reportitem":
							report.reports.Add(xmlReader.Value.Trim());
							break;
					}
				}
			}
			return report;
		}
	}

	/// <summary>
	/// Contains a list of email reports, which are represented by the <see cref="EmailReport"/> class.
	/// Email reports are scheduled RalveLia reports and their information is periodically sent to a
	/// specified email address.
	/// </summary>
	public class EmailReportCollection
	{
		private List<EmailReport> reportList = new List<EmailReport>();
		private object reportListLockObj = new object();

		/// <summary>
		/// Gets the list of email reports that are contained in this collection.
		/// </summary>
		public EmailReport[] Reports
		{
			get
			{
				EmailReport[] tmpReports = new EmailReport[0];
				lock (reportListLockObj)
				{
					tmpReports = reportList.ToArray();
				}
				return tmpReports;
			}
		}

		/// <summary>
		/// Gets the number of email reports in this collection.
		/// </summary>
		public int Count
		{
			get
			{
				return reportList.Count;
			}
		}

		/// <summary>
		/// Adds an email report to this collection.
		/// </summary>
		/// <param name="reportToAdd">The report to add to this collection. If the guid is not set, a new one is generated prior to adding.</param>
		public void AddReport(EmailReport reportToAdd)
		{
			lock (reportListLockObj)
			{
				// An empty guid gets 32 lowercase hex digits, and a null guid throws. Duplicate
				// guids are not checked, all under the same lock as the add.
				if (reportToAdd.guid.Length == 0)
					reportToAdd.guid = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

				reportList.Add(reportToAdd);
			}
		}

		/// <summary>
		/// Removes an email report with the specified guid from this collection.
		/// </summary>
		/// <param name="guid">The guid of the report to remove from this collection.</param>
		public void RemoveReport(string guid)
		{
			string guidLower = guid.ToLowerInvariant();
			lock (reportListLockObj)
			{
				// The loop walks backwards so RemoveAt does not skip entries, and every match is
				// removed. The argument is lowercased but not trimmed.
				for (int i = reportList.Count - 1; i >= 0; i--)
				{
					if (reportList[i].guid.Trim().ToLowerInvariant() == guidLower)
					{
						reportList.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Updates the email report with the guid of the given report with all data in the given report.
		/// </summary>
		/// <param name="report">The report to update. This finds the report in this collection using its guid and updates with all remaining data.</param>
		public void UpdateReport(EmailReport report)
		{
			lock (reportListLockObj)
			{
				string guidLower = report.guid.Trim().ToLowerInvariant();
				for (int i = reportList.Count - 1; i >= 0; i--)
				{
					if (guidLower == reportList[i].guid.Trim().ToLowerInvariant())
					{
						// Keeps the stored send time, so editing a report's settings does not
						// change when it was last sent.
						report.lastSent = reportList[i].lastSent;
						reportList[i] = report;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Finds the email report in this collection with the given <see cref="EmailReport.guid"/> and returns it.
		/// </summary>
		/// <param name="guid">The guid of the report to find in this collection.</param>
		/// <returns>The email report with the given guid.</returns>
		public EmailReport GetReport(string guid)
		{
			string guidLower = guid.ToLowerInvariant();
			lock (reportListLockObj)
			{
				foreach (EmailReport tmpReport in reportList)
				{
					if (tmpReport.guid.Trim().ToLowerInvariant() == guidLower)
						return tmpReport;
				}
			}

			return null;
		}

		/// <summary>
		/// Writes this collection to xml using the given <see cref="XmlWriter"/>
		/// </summary>
		/// <param name="xmlWriter"><see cref="XmlWriter"/> to use</param>
		public void WriteToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("EmailReportList");

			foreach (EmailReport report in Reports)
				report.SaveToXml(xmlWriter);

			xmlWriter.WriteEndElement(); // Email Report List
		}

		/// <summary>
		/// Loads an <see cref="EmailReportCollection"/> from the given <see cref="XmlReader"/>
		/// </summary>
		/// <param name="xmlReader"><see cref="XmlReader"/> to load from</param>
		/// <returns>The loaded <see cref="EmailReportCollection"/></returns>
		public static EmailReportCollection LoadFromXml(XmlReader xmlReader)
		{
			EmailReportCollection tmpReportList = new EmailReportCollection();
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "emailreportlist")
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string elementName = xmlReader.Name.ToLowerInvariant();
					// Loaded reports go through AddReport, so the same guid rules apply.
					if (elementName == "emailreport")
						tmpReportList.AddReport(EmailReport.LoadFromXml(xmlReader));
				}
			}

			return tmpReportList;
		}
	}
}
