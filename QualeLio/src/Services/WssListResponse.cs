/*
 * Builds XML answers for a list web service that describes calendar or contact lists and their
 * rows. The static GetListDescription makes its own standalone document holding one List element,
 * its attributes and a Fields schema, with extra fields chosen by isCalendar. An instance instead
 * keeps one document whose root listitems element carries the namespace declarations and a UTC
 * timestamp. AddEvent and AddContacts create z:row elements in that document and queue them in
 * _events without attaching them. FinishXml is called once all rows are added: it moves the queued
 * rows under a data element, adds a second element of short ID-and-version rows, and returns the
 * whole document.
 */
using System;
using System.Collections;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Services
{
	internal class WssListResponse
	{
		/// <summary>
		/// Document that owns every node an instance builds; rows must be created from it so
		/// FinishXml can later append them under _listItemsNode.
		/// </summary>
		private XmlDocument _doc;

		/// <summary>
		/// Root listitems element; FinishXml appends both of its data elements to this node.
		/// </summary>
		private XmlElement _listItemsNode;

		/// <summary>
		/// Rows made by AddEvent and AddContacts, kept detached and in call order until FinishXml
		/// attaches them; its Count becomes the ItemCount attribute.
		/// </summary>
		private ArrayList _events;

		/// <summary>
		/// Namespace of the listitems, List, Fields and Field elements.
		/// </summary>
		private const string _wssns = "http://schemas.microsoft.com/sharepoint/soap/";
		/// <summary>
		/// Reserved namespace for xmlns declarations, so AddAttribute calls with prefix xmlns write
		/// namespace declarations such as xmlns:z rather than ordinary attributes.
		/// </summary>
		private const string _xmlns = "http://www.w3.org/2000/xmlns/";

		/// <summary>
		/// Initializes a new instance of the WssListResponse class.
		/// </summary>
		public WssListResponse()
		{
			_events = new ArrayList();
			_doc = new XmlDocument();

			// The root is created in _wssns with no prefix, so it serializes with a default
			// namespace declaration.
			_listItemsNode = _doc.CreateElement(null, "listitems", _wssns);

			_doc.AppendChild(_listItemsNode);
			// Declaring the prefixes on the root lets the z:row and rs:data elements created later
			// serialize under these short prefixes.
			AddAttribute(_listItemsNode, "xmlns", "s", _xmlns, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
			AddAttribute(_listItemsNode, "xmlns", "dt", _xmlns, "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
			AddAttribute(_listItemsNode, "xmlns", "rs", _xmlns, "urn:schemas-microsoft-com:rowset");
			AddAttribute(_listItemsNode, "xmlns", "z", _xmlns, "#RowsetSchema");
			AddAttribute(_listItemsNode, "xmlns", "s", _xmlns, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
			// TimeStamp is the current UTC time in sortable format plus a Z, set once here, so it
			// records when the instance was built rather than when FinishXml runs.
			AddAttribute(_listItemsNode, null, "TimeStamp", null, DateTime.UtcNow.ToString("s") + "Z");
		}

		/// <summary>
		/// Returns the xml list structure describing a calendar or contact list
		/// </summary>
		/// <param name="title">The display name for the resource</param>
		/// <param name="id">Resource id</param>
		/// <param name="isCalendar">Whether or not this is a calendar</param>
		/// <returns>The list structure</returns>
		public static XmlNode GetListDescription(string title, Guid id, bool isCalendar)
		{
			// Each call builds a fresh document that shares nothing with any instance's _doc, so
			// calls never affect one another.
			XmlDocument doc = new XmlDocument();

			
			XmlNode node = doc.CreateElement(null, "List", _wssns);
			doc.AppendChild(node);
			AddAttribute(node, null, "DocTemplateUrl", null, "");
			// The id appears in N format, 32 hex digits without hyphens, in the URLs and Name, and
			// in B format, with braces and hyphens, in ID.
			AddAttribute(node, null, "DefaultViewUrl", null, "/Lists/" + id.ToString("N") + "/AllItems.aspx");
			AddAttribute(node, null, "ID", null, id.ToString("B"));
			AddAttribute(node, null, "Title", null, title);
			AddAttribute(node, null, "Description", null, title);
			AddAttribute(node, null, "ImageUrl", null, "/_layouts/images/itevent.gif");
			AddAttribute(node, null, "Name", null, id.ToString("N"));
			AddAttribute(node, null, "BaseType", null, "0");
			AddAttribute(node, null, "ServerTemplate", null, "106");
			// Created, Modified and LastDeleted are fixed values a few days after
			// DateTime.MinValue, not real times; swapping the sortable format's T for a space
			// gives the yyyy-MM-dd HH:mm:ss shape.
			AddAttribute(node, null, "Created", null, DateTime.MinValue.AddDays(2).ToString("s").Replace("T", " "));
			AddAttribute(node, null, "Modified", null, DateTime.MinValue.AddDays(3).ToString("s").Replace("T", " "));
			AddAttribute(node, null, "LastDeleted", null, DateTime.MinValue.AddDays(3).ToString("s").Replace("T", " "));
			AddAttribute(node, null, "Version", null, "0");
			AddAttribute(node, null, "Direction", null, "none");
			AddAttribute(node, null, "ThumbnailSize", null, "");
			AddAttribute(node, null, "WebImageWidth", null, "");
			AddAttribute(node, null, "WebImageHeight", null, "");
			AddAttribute(node, null, "Flags", null, "4096");
			AddAttribute(node, null, "ItemCount", null, "1");
			AddAttribute(node, null, "AnonymousPermMask", null, "");
			AddAttribute(node, null, "RootFolder", null, "/Lists/" + id.ToString("N"));
			AddAttribute(node, null, "ReadSecurity", null, "1");
			AddAttribute(node, null, "WriteSecurity", null, "1");
			AddAttribute(node, null, "Author", null, "1");
			AddAttribute(node, null, "AnonymousPermMask", null, "");
			AddAttribute(node, null, "EventSinkAssembly", null, "");
			AddAttribute(node, null, "EventSinkClass", null, "");
			AddAttribute(node, null, "EventSinkData", null, "");
			AddAttribute(node, null, "EmailInsertsFolder", null, "");
			AddAttribute(node, null, "AllowDeletion", null, "TRUE");
			AddAttribute(node, null, "AllowMultiResponses", null, "FALSE");
			AddAttribute(node, null, "EnableAttachments", null, "TRUE");
			AddAttribute(node, null, "EnableModeration", null, "FALSE");
			AddAttribute(node, null, "EnableVersioning", null, "FALSE");
			AddAttribute(node, null, "Hidden", null, "FALSE");
			AddAttribute(node, null, "MultipleDataList", null, "FALSE");
			AddAttribute(node, null, "Ordered", null, "FALSE");
			AddAttribute(node, null, "ShowUser", null, "TRUE");

			// Fields holds one Field element per column; the eight added next are written for both
			// list kinds.
			XmlElement fields = doc.CreateElement(null, "Fields", _wssns);
			node.AppendChild(fields);

			// Arguments are type, column name, internal name and display name, then the read-only,
			// hidden and from-base-type flags; a false flag adds no attribute.
			AddFieldElement(doc, fields, "Counter", "tp_ID", "ID", "ID", true, false, true);
			AddFieldElement(doc, fields, "Text", "nvarchar1", "Title", "Title", false, false, true);
			// AddFieldElement returns the Field it appended, so extra attributes such as StorageTZ
			// can be set on it afterwards.
			XmlElement el = AddFieldElement(doc, fields, "DateTime", "tp_Modified", "Modified", "Modified", true, false, true);
			AddAttribute(el, null, "StorageTZ", null, "TRUE");
			el = AddFieldElement(doc, fields, "DateTime", "tp_Created", "Created", "Created", true, false, true);
			AddAttribute(el, null, "StorageTZ", null, "TRUE");
			el = AddFieldElement(doc, fields, "User", "tp_Author", "Author", "Created By", true, false, true);
			AddAttribute(el, null, "List", null, "UserInfo");
			el = AddFieldElement(doc, fields, "User", "tp_Editor", "Editor", "Modified By", true, false, true);
			AddAttribute(el, null, "List", null, "UserInfo");
			el = AddFieldElement(doc, fields, "Integer", "tp_Version", "owshiddenversion", "owshiddenversion", true, true, true);
			AddAttribute(el, null, "SetAs", null, "owshiddenversion");
			AddFieldElement(doc, fields, "Guid", "tp_Guid", "GUID", "GUID", true, true, true);

			// Contact lists get personal and work columns; calendar lists get date, recurrence and
			// time-zone columns instead.
			if (!isCalendar)
			{
				// Additional fields for contacts list.
				AddFieldElement(doc, fields, "Text", "nvarchar3", "FirstName", "First Name", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar5", "FullName", "Full Name", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar6", "Email", "E-mail Address", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar8", "Company", "Company", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar9", "JobTitle", "Job Title", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar10", "WorkPhone", "Work Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar11", "HomePhone", "Home Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar12", "CellPhone", "Mobile Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar13", "WorkFax", "Fax Number", false, false, false);
				el = AddFieldElement(doc, fields, "Note", "ntext2", "WorkAddress", "Address", false, false, false);
				AddAttribute(el, null, "NumLines", null, "2");
				AddAttribute(el, null, "Sortable", null, "FALSE");
				AddFieldElement(doc, fields, "Text", "nvarchar14", "WorkCity", "City", false, false, false);
				el = AddFieldElement(doc, fields, "Text", "nvarchar15", "WorkState", "State", false, false, false);
				AddAttribute(el, null, "NumLines", null, "2");
				AddAttribute(el, null, "Sortable", null, "TRUE");
				AddFieldElement(doc, fields, "Text", "nvarchar16", "WorkZip", "Postal Code", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar17", "WorkCountry", "Country", false, false, false);
				el = AddFieldElement(doc, fields, "URL", "nvarchar18", "WebPage", "Web Page", false, false, false);
				AddAttribute(el, null, "ColName2", null, "nvarchar19");
				el = AddFieldElement(doc, fields, "Note", "ntext3", "Comments", "Notes", false, false, false);
				AddAttribute(el, null, "Sortable", null, "FALSE");
			}
			else
			{
				// Additional fields for calendar events list.
				el = AddFieldElement(doc, fields, "DateTime", "datetime1", "EventDate", "Begin", false, false, true);
				// Among the calendar fields only EventDate is marked Required; EndDate below gets
				// the same attributes except that one.
				AddAttribute(el, null, "Format", null, "DateTime");
				AddAttribute(el, null, "Sealed", null, "TRUE");
				AddAttribute(el, null, "Required", null, "TRUE");
				AddAttribute(el, null, "Filterable", null, "FALSE");
				AddAttribute(el, null, "FilterableNoRecurrence", null, "TRUE");

				el = AddFieldElement(doc, fields, "DateTime", "datetime2", "EndDate", "End", false, false, true);
				AddAttribute(el, null, "Format", null, "DateTime");
				AddAttribute(el, null, "Sealed", null, "TRUE");
				AddAttribute(el, null, "Filterable", null, "FALSE");
				AddAttribute(el, null, "FilterableNoRecurrence", null, "TRUE");

				el = AddFieldElement(doc, fields, "Note", "ntext2", "Description", "Description", false, false, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");
				AddAttribute(el, null, "Sortable", null, "False");

				el = AddFieldElement(doc, fields, "Text", "nvarchar", "Location", "Location", false, false, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Recurrence", "bit1", "fRecurrence", "Recurrence", false, false, false);
				AddAttribute(el, null, "DisplayImage", null, "recur.gif");
				AddAttribute(el, null, "HeaderImage", null, "recur.gif");
				AddAttribute(el, null, "ClassInfo", null, "Icon");
				AddAttribute(el, null, "Sealed", null, "TRUE");
				AddAttribute(el, null, "NoEditFormBreak", null, "TRUE");

				el = AddFieldElement(doc, fields, "Integer", "int1", "EventType", "Event Type", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Guid", "uniqueidentifier1", "UID", "UID", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "DateTime", "datetime3", "RecurrenceID", "Recurrence ID", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");
				AddAttribute(el, null, "CalType", null, "1");
				AddAttribute(el, null, "Format", null, "ISO8601Gregorian");

				el = AddFieldElement(doc, fields, "Boolean", "bit3", "EventCanceled", "Event Canceled", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Integer", "int2", "Duration", "Duration", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Note", "ntext3", "RecurrenceData", "RecurrenceData", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Integer", "int3", "TimeZone", "TimeZone", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");

				el = AddFieldElement(doc, fields, "Note", "ntext4", "XMLTZone", "XMLTZone", false, true, false);
				AddAttribute(el, null, "Sealed", null, "TRUE");
			}
			// The XmlDocument itself is returned as the XmlNode, so the caller receives the whole
			// document, whose only child is List.
			return doc;
		}

		/// <summary>
		/// Adds an attribute including a namespace
		/// </summary>
		/// <param name="node">The node to add it to</param>
		/// <param name="prefix">The namespace prefix</param>
		/// <param name="name">The name</param>
		/// <param name="ns">The namespace</param>
		/// <param name="value">The value</param>
		private static void AddAttribute(XmlNode node, string prefix, string name, string ns, object value)
		{
			// The attribute must come from the node's own OwnerDocument, because an attribute made
			// by another document can't be appended to it; a null prefix and namespace give a
			// plain unqualified attribute.
			XmlAttribute attrib = node.OwnerDocument.CreateAttribute(prefix, name, ns);
			// value.ToString() is called without a null check, so every value passed in must be
			// non-null.
			attrib.Value = value.ToString();
			node.Attributes.Append(attrib);
		}


		/// <summary>
		/// Adds an item to the list
		/// </summary>
		/// <param name="id">Event id</param>
		/// <param name="title">Event title</param>
		/// <param name="description">Event description</param>
		/// <param name="location">Event location</param>
		/// <param name="author">Create user</param>
		/// <param name="start">Start date</param>
		/// <param name="end">End date</param>
		public void AddEvent(int id, string title, string description, string location, string author, DateTime start, DateTime end)
		{
			// The row is created in _doc but not attached; it stays detached in _events until
			// FinishXml appends it.
			XmlElement el = _doc.CreateElement("z", "row", "#RowsetSchema");
			// Author and Editor take the lookup form 1;#name, so an author of x becomes 1;#x.
			author = "1;#" + author;

			AddAttribute(el, null, "ows_ID", null, id.ToString());
			AddAttribute(el, null, "ows_Title", null, title);
			// Modified and Created are the same fixed timestamp two days after DateTime.MinValue,
			// here keeping the T and adding a Z.
			AddAttribute(el, null, "ows_Modified", null, DateTime.MinValue.AddDays(2).ToString("s") + "Z");
			AddAttribute(el, null, "ows_Created", null, DateTime.MinValue.AddDays(2).ToString("s") + "Z");
			AddAttribute(el, null, "ows_Author", null, author);
			AddAttribute(el, null, "ows_Editor", null, author);
			AddAttribute(el, null, "ows_owshiddenversion", null, "1");
			AddAttribute(el, null, "ows_Attachments", null, "0");
			AddAttribute(el, null, "ows__ModerationStatus", null, "0");
			AddAttribute(el, null, "ows_LinkTitleNoMenu", null, title);
			AddAttribute(el, null, "ows_LinkTitle", null, title);
			AddAttribute(el, null, "ows_SelectTitle", null, title);
			// ows_Order appends 00.000000000000 to the id, so id 7 gives 700.000000000000, and
			// rows sort in the same order as their ids.
			AddAttribute(el, null, "ows_Order", null, id.ToString() + "00.000000000000");
			// A fresh GUID is made on every call, so adding the same event twice gives two rows
			// with different GUIDs.
			AddAttribute(el, null, "ows_GUID", null, Guid.NewGuid().ToString("B"));
			// start and end are formatted as they are, with a Z appended; no time-zone conversion
			// is done, so the DateTime's Kind is ignored.
			AddAttribute(el, null, "ows_EventDate", null, start.ToString("s") + "Z");
			AddAttribute(el, null, "ows_EndDate", null, end.ToString("s") + "Z");
			AddAttribute(el, null, "ows_Description", null, description);
			AddAttribute(el, null, "ows_Location", null, location);
			AddAttribute(el, null, "ows_fRecurrence", null, "0");
			AddAttribute(el, null, "ows_EventType", null, "0");
			// Duration is end minus start in seconds: a 09:00 to 10:30 event gives 5400, and an
			// end before start gives a negative number.
			AddAttribute(el, null, "ows_Duration", null, (end-start).TotalSeconds.ToString());

			_events.Add(el);
		}

		/// <summary>
		/// Adds a contact to the list
		/// </summary>
		/// <param name="id">Contact id</param>
		/// <param name="c">Contact information</param>
		public void AddContacts(int id, ContactData c)
		{
            // Title falls back to DisplayAs when LastName is empty, while DisplayAs, with the 1;#
            // prefix, is always used for Author and Editor.
            string displayAs = c.DisplayAs;
            string Title = c.DisplayAs;
            if (c.LastName != String.Empty)
                Title = c.LastName;

            XmlElement el = _doc.CreateElement("z", "row", "#RowsetSchema");
            displayAs = "1;#" + displayAs;

            AddAttribute(el, null, "ows_ID", null, id.ToString());
            AddAttribute(el, null, "ows_Title", null, Title);
            AddAttribute(el, null, "ows_Modified", null, DateTime.MinValue.AddDays(2).ToString("s") + "Z");
            AddAttribute(el, null, "ows_Created", null, DateTime.MinValue.AddDays(2).ToString("s") + "Z");
            AddAttribute(el, null, "ows_Author", null, displayAs);
            AddAttribute(el, null, "ows_Editor", null, displayAs);
            AddAttribute(el, null, "ows_owshiddenversion", null, "1");
            AddAttribute(el, null, "ows_Attachments", null, "0");
            AddAttribute(el, null, "ows__ModerationStatus", null, "0");
            AddAttribute(el, null, "ows_LinkTitleNoMenu", null, Title);
            AddAttribute(el, null, "ows_LinkTitle", null, Title);
            AddAttribute(el, null, "ows_SelectTitle", null, Title);
            // Same order scheme as events: id 12 gives 1200.000000000000.
            AddAttribute(el, null, "ows_Order", null, (id).ToString() + "00.000000000000");
            AddAttribute(el, null, "ows_GUID", null, Guid.NewGuid().ToString("B"));
            // Each optional column is written only when its value differs from String.Empty, so
            // empty contact fields leave no attribute on the row at all.
            if (c.FirstName != String.Empty)
                AddAttribute(el, null, "ows_FirstName", null, c.FirstName);
            if (c.LastName != String.Empty)
                AddAttribute(el, null, "ows_LastName", null, c.LastName);
            if (c.fullName != string.Empty)
                AddAttribute(el, null, "ows_FullName", null, c.fullName);
            if (c.email != string.Empty)
                AddAttribute(el, null, "ows_Email", null, c.email);
            if (c.jobTitle != string.Empty)
                AddAttribute(el, null, "ows_JobTitle", null, c.jobTitle);
            if (c.busPhone != string.Empty)
                AddAttribute(el, null, "ows_WorkPhone", null, c.busPhone);
            if (c.homePhone != string.Empty)
                AddAttribute(el, null, "ows_HomePhone", null, c.homePhone);
            if (c.mobilePhone != string.Empty)
                AddAttribute(el, null, "ows_CellPhone", null, c.mobilePhone);
            // CompanyUrl fills WebPage, the one URL column in the contacts schema.
            if (c.CompanyUrl != string.Empty)
                AddAttribute(el, null, "ows_WebPage", null, c.CompanyUrl);
            if (c.company != string.Empty)
                AddAttribute(el, null, "ows_Company", null, c.company);
            if (c.busCity != string.Empty)
                AddAttribute(el, null, "ows_WorkCity", null, c.busCity);
            // busStreet is written to WorkAddress, the multi-line Note column in the contacts
            // schema.
            if (c.busStreet != string.Empty)
                AddAttribute(el, null, "ows_WorkAddress", null, c.busStreet);
            if (c.busState != string.Empty)
                AddAttribute(el, null, "ows_WorkState", null, c.busState);
            if (c.busZip != string.Empty)
                AddAttribute(el, null, "ows_WorkZip", null, c.busZip);
            if (c.busCountry != string.Empty)
                AddAttribute(el, null, "ows_WorkCountry", null, c.busCountry);
            if (c.CompanyFax != string.Empty)
                AddAttribute(el, null, "ows_WorkFax", null, c.CompanyFax);
            // AdditionalInfo maps to Comments, the Notes column of the schema.
            if (c.AdditionalInfo != string.Empty)
                AddAttribute(el, null, "ows_Comments", null, c.AdditionalInfo);

            // Contacts go into the same _events queue as events, so any mix of both row kinds ends
            // up in one response and one ItemCount.
            _events.Add(el);
		}

		/// <summary>
		/// Adds the field element.
		/// </summary>
		/// <param name="parentDoc">Parent doc.</param>
		/// <param name="parentNode">Parent node.</param>
		/// <param name="type">Type.</param>
		/// <param name="colName">Col name.</param>
		/// <param name="name">Name.</param>
		/// <param name="displayName">Display name.</param>
		/// <param name="readOnly">If set to <c>true</c> read only.</param>
		/// <param name="hidden">If set to <c>true</c> hidden.</param>
		/// <param name="fromBaseType">If set to <c>true</c> from base type.</param>
		private static XmlElement AddFieldElement(XmlDocument parentDoc, XmlNode parentNode, string type, string colName, string name, string displayName, bool readOnly, bool hidden, bool fromBaseType)
		{
			// The Field is appended before its attributes are set; each optional string argument
			// that is null simply skips its attribute.
			XmlElement fieldEl = parentDoc.CreateElement(null, "Field", _wssns);
			parentNode.AppendChild(fieldEl);
			if (type != null)
				AddAttribute(fieldEl, null, "Type", null, type);
			if (colName != null)
				AddAttribute(fieldEl, null, "ColName", null, colName);
			if (name != null)
				AddAttribute(fieldEl, null, "Name", null, name);
			if (displayName != null)
				AddAttribute(fieldEl, null, "DisplayName", null, displayName);
			if (readOnly)
				AddAttribute(fieldEl, null, "ReadOnly", null, "TRUE");
			if (hidden)
				AddAttribute(fieldEl, null, "Hidden", null, "TRUE");
			if (fromBaseType)
				AddAttribute(fieldEl, null, "FromBaseType", null, "TRUE");

			return fieldEl;
		}


		/// <summary>
		/// Finish off the xml structure.
		/// </summary>
		public XmlNode FinishXml()
		{
			// dataNode receives the full rows; its ItemCount is the number of queued rows, so
			// three AddEvent calls give 3.
			XmlNode dataNode = _doc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");
			AddAttribute(dataNode, null, "ItemCount", null, _events.Count.ToString());

			// rowsetNode gets a second, shorter copy of each row with only ows_ID and
			// ows_owshiddenversion, under the same ItemCount.
			XmlNode rowsetNode = _doc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");
			AddAttribute(rowsetNode, null, "ItemCount", null, _events.Count.ToString());

			foreach (XmlNode node in _events)
			{
				// AppendChild attaches the queued row to dataNode; its attributes stay readable
				// for the short copy built next.
				dataNode.AppendChild(node);
				XmlNode newNode = _doc.CreateElement("r", "row", "#RowsetSchema");
				// Both attributes read here are set on every row by AddEvent and AddContacts, so
				// the name indexer finds them.
				AddAttribute(newNode, null, "ows_ID", null, node.Attributes["ows_ID"].Value);
				AddAttribute(newNode, null, "ows_owshiddenversion", null, node.Attributes["ows_owshiddenversion"].Value);
				rowsetNode.AppendChild(newNode);
			}

			// dataNode is appended before rowsetNode, so the root ends with the full rows followed
			// by the short rows.
			_listItemsNode.AppendChild(dataNode);
			_listItemsNode.AppendChild(rowsetNode);
			return _doc;
		}
	}
}
