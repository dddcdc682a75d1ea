/*
 * Connects the address book to the generic SyncBase engine. The instance overrides let the engine
 * parse, add, delete, find and serialize contacts; the static helpers do the remote address-book
 * calls. Change detection uses a window. LastSyncTime is loaded from device settings when the
 * object is built, CurrentSyncTime is stamped when it is built for an incoming sync, and
 * UpdateLastSyncTime moves the window forward. Items travel as SIF-C XML or vCard, depending on
 * the device's content type. ItemHasChanged and AlreadyExists share one cached fetch of the
 * address book; ContactExists and GetListOfItems fetch it again each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.Standards.Contacts;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.XML;

namespace QualeLio.HelperClasses.Syncing
{
    public class SyncContact : SyncBase
    {
        /// <summary>
        /// Filled on the first ItemHasChanged or AlreadyExists call and never refreshed for this
        /// instance's lifetime. Contacts added through AddItem after that point are not in it.
        /// </summary>
        private ContactData[] _cdCache;

        /// <summary>
        /// The sync window's lower bound is loaded every time, but the upper bound is stamped only
        /// when incoming is true. Otherwise CurrentContactSyncTimeUTC keeps whatever the session
        /// already held.
        /// </summary>
        public SyncContact(SyncML syncML, XmlDocument xmlRequest, bool incoming)
            : base(syncML, xmlRequest)
        {
            if (incoming)
            {
                // If we are getting called from the Reader constructor (incoming == true)
                // then we know we are going to do sync.  We need to set the time.
                // We use UTC time as a way to find records that been added/modified
                // after a device was synced.  
                UserSession.CurrentContactSyncTimeUTC = DateTime.UtcNow;
            }

            UserSession.LastContactSyncTimeUTC = UserSession.DeviceSettings.LastContactSyncTimeUTC;
        }

        public override bool AddItem(object item)
        {
            // A non-contact item becomes null through "as". AddContact then fails inside its try
            // block and reports false.
            return AddContact(MemberData, item as ContactData);
        }

        /// <summary>
        /// True only for a contact in the cached book whose LastModifiedUTC lies strictly inside
        /// the window. Example: last sync 10:00, current 10:05. A change at 10:03 counts, but one
        /// at exactly 10:00 or 10:05 does not. An unknown guid gives false.
        /// </summary>
        public override bool ItemHasChanged(string guid)
        {
            if (_cdCache == null)
            {
                ContactData[] cd;
                ContactGroupData[] cgList;
                ContactGroupData masterCG;
                RemoteWrapper.GetAddressBook(MemberData, MemberData.EmailAddress, out cd, out cgList, out masterCG);
                _cdCache = cd;
            }

            foreach (ContactData cd in _cdCache)
            {
                if (cd.Guid == guid)
                {
                    return ((LastSyncTime() < cd.LastModifiedUTC) && (cd.LastModifiedUTC < CurrentSyncTime())) ? true : false;
                }
            }
            return false;
        }

        public override object ParseItem(string itemData, string type, string SMGuid)
        {
            // The type is lowercased, so matching is case-insensitive here. ConvertItemToXml, by
            // contrast, matches its content types exactly.
            switch (type.ToLowerInvariant())
            {
                case "x-s4j-sifc":
                case "text/x-s4j-sifc":
                    XmlTextReader reader = new XmlTextReader(new StringReader(itemData));
                    // DTDs are skipped and no resolver is set, so parsing never fetches external
                    // entities or documents.
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.XmlResolver = null;
                    return XmlToContact(reader, SMGuid);
                case "text/x-vcard":
                case "text/vcard":
                case "vcard":
                    VCard vCard = VCard.Parse(itemData);
                    ContactData cd = ContactData.FromVCard(vCard);
                    // The engine's guid replaces whatever the vCard carried, so the parsed contact
                    // keeps the identity the sync engine uses.
                    cd.guid = SMGuid;
                    return cd;
                default:
                    // An unrecognized type yields an empty contact with no guid set, not an error.
                    return new ContactData();
            }
        }

        public override string ContentType()
        {
            // Read from device settings on each call. The value selects the serialization in
            // ConvertItemToXml.
            return UserSession.DeviceSettings.ContactTX;
        }

        public override DateTime CurrentSyncTime()
        {
            return UserSession.CurrentContactSyncTimeUTC;
        }

        /// <summary>
        /// Both stamps are set to the time this sync started, so edits made during the sync fall
        /// into the next window. Writing the device setting is what moves the next sync window forward.
        /// </summary>
        public override void UpdateLastSyncTime()
        {
            UserSession.LastContactSyncTimeUTC = UserSession.CurrentContactSyncTimeUTC;
            UserSession.DeviceSettings.LastContactSyncTimeUTC = UserSession.CurrentContactSyncTimeUTC;
        }

        public override DateTime LastSyncTime()
        {
            return UserSession.LastContactSyncTimeUTC;
        }

        public override GuidType SyncType()
        {
            return GuidType.Contact;
        }

        public override bool ItemExists(string SMGuid)
        {
            return ContactExists(MemberData, SMGuid);
        }

        public override bool DeleteItem(string SMGuid)
        {
            return DeleteContact(MemberData, SMGuid);
        }

        /// <summary>
        /// Adapts the engine's object-based signature to the static matcher and runs it against the
        /// cached address book.
        /// </summary>
        public override bool AlreadyExists(object item, out object[] match)
        {
            if (_cdCache == null)
            {
                ContactData[] cd;
                ContactGroupData[] cgList;
                ContactGroupData masterCG;
                RemoteWrapper.GetAddressBook(MemberData, MemberData.EmailAddress, out cd, out cgList, out masterCG);
                _cdCache = cd;
            }

            ContactData[] cds;
            bool x = AlreadyExists(MemberData, item as ContactData, _cdCache, out cds);
            match = cds;
            return x;
        }

        public override string GetGuid(object item)
        {
            return (item as ContactData).guid;
        }

        #region Static Methods

        /// <summary>
        /// Categories are registered before the contact is added. Any exception, from either step,
        /// is swallowed and reported as false.
        /// </summary>
        public static bool AddContact(UserData cardOwner, ContactData cd)
        {
            try
            {
                // Make sure we still know about all the categories.
                SyncMisc.UpdateCategories(cardOwner, String.Join(",", cd.categories));
               
                RemoteWrapper.AddContactToAddressBook(cardOwner, cardOwner.EmailAddress, cd);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// A field is counted in possible only when at least one side has a value. When both are
        /// empty it is skipped, and it is neither possible nor same.
        /// </summary>
        public static bool compareField(string left, string right, ref int possible)
        {
            if (left.HasValue() || right.HasValue())
            {
                possible++;
            }
            else
            {
                return false;
            }

            return left.EqualsInvariant(right);
        }

        /// <summary>
        /// Scores every existing contact against card over eleven fields and returns the candidates
        /// ordered best first. A candidate qualifies when at least half of its comparable fields
        /// agree. An empty or null-free list with no qualifier leaves match as an empty array,
        /// never null.
        /// </summary>
        public static bool AlreadyExists(UserData cardOwner, ContactData card, ContactData[] cd, out ContactData[] match)
        {
            match = null;

            SortedDictionary<double, ContactData> matchDict = new SortedDictionary<double, ContactData>();

            // Added to each key so that two candidates with the same ratio get distinct keys and
            // do not overwrite each other. It also keeps earlier address-book entries ahead when
            // ratios tie.
            double fakeSort = .000000001;

            foreach (ContactData tmpC in cd)
            {
                int possible = 0;
                int same = 0;

                if (compareField(tmpC.email, card.email, ref possible))
                    same++;

                if (compareField(tmpC.Title, card.Title, ref possible))
                    same++;

                if (compareField(tmpC.FirstName, card.FirstName, ref possible))
                    same++;

                if (compareField(tmpC.LastName, card.LastName, ref possible))
                    same++;

                if (compareField(tmpC.jobTitle, card.jobTitle, ref possible))
                    same++;

                if (compareField(tmpC.homePhone, card.homePhone, ref possible))
                    same++;

                if (compareField(tmpC.mobilePhone, card.mobilePhone, ref possible))
                    same++;

                if (compareField(tmpC.CompanyFax, card.CompanyFax, ref possible))
                    same++;

                if (compareField(tmpC.PersonalFax, card.PersonalFax, ref possible))
                    same++;

                if (compareField(tmpC.DisplayAs, card.DisplayAs, ref possible))
                    same++;

                if (compareField(tmpC.company, card.company, ref possible))
                    same++;

                if ((same * 2) >= possible) // At least half the fields are the same
                    matchDict[((double)-same / possible) + fakeSort] = tmpC;

                // Kept small next to the gap between real ratios; distinct ratios over at most 11
                // fields differ by at least 1/110, which stays clear until millions of contacts.
                fakeSort += .000000001;
            }

            match = new ContactData[matchDict.Count];

            int i = 0;
            // Values come back in ascending key order, so match[0] is the highest-scoring
            // candidate.
            foreach (ContactData c in matchDict.Values)
            {
                match[i++] = c;
            }

            return match.Length > 0;
        }

        /// <summary>
        /// Fetches a fresh address book rather than using an instance cache, so it reflects adds
        /// and deletes made earlier in the same sync.
        /// </summary>
        public static bool ContactExists(UserData cardOwner, string guid)
        {
            ContactData[] cd;
            ContactGroupData[] cgList;
            ContactGroupData masterCG;
            RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out cd, out cgList, out masterCG);

            foreach (ContactData c in cd)
            {
                if (c.Guid == guid)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool DeleteContact(UserData cardOwner, string guid)
        {
            try
            {
                RemoteWrapper.DeleteContactFromAddressBook(cardOwner, cardOwner.EmailAddress, guid);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Keys are the contact objects themselves, each mapped to its LastModifiedUTC. This uses
        /// UserSession.MemberInfo rather than MemberData.
        /// </summary>
        public override Dictionary<object, DateTime> GetListOfItems()
        {
            Dictionary<object, DateTime> dictItems = new Dictionary<object, DateTime>();

            ContactData[] cd;
            ContactGroupData[] cgList;
            ContactGroupData masterCG;
            RemoteWrapper.GetAddressBook(UserSession.MemberInfo, UserSession.MemberInfo.EmailAddress, out cd, out cgList, out masterCG);
            foreach (ContactData c in cd)
            {
                dictItems[c] = c.LastModifiedUTC;
            }

            return dictItems;
        }

        /// <summary>
        /// Each contact becomes one add command in SIF-C form with the next command ID. Example:
        /// lastCmdID 5 with three contacts uses IDs 5, 6 and 7 and leaves 8 for the caller. If an
        /// exception occurs, the commands built so far are still returned.
        /// </summary>
        public static string RequestContactList(UserData cardOwner, string AuthUserName, string AuthPassword, ref int lastCmdID)
        {
            string strData = "";

            try
            {
                ContactData[] cd;
                ContactGroupData[] cgList;
                ContactGroupData masterCG;
                RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out cd, out cgList, out masterCG);
                foreach (ContactData c in cd)
                {
                    strData += SyncMlXml.GetAddItemXml(lastCmdID++, "b64", "text/x-s4j-sifc", c.Guid, ContactToXml(c));
                }
            }
            catch (Exception)
            {
            }

            return strData;
        }

        /// <summary>
        /// Writes one contact element with no XML declaration. Categories are joined with ", ",
        /// which XmlToContact splits on the comma and trims, so category lists survive a round
        /// trip.
        /// </summary>
        public static string ContactToXml(ContactData c)
        {
            StringWriter strMem = new StringWriter();
            XmlTextWriter xmlMem = new XmlTextWriter(strMem);
            xmlMem.WriteStartElement("contact");

            xmlMem.WriteElementString("SIFVersion", "1.0");
            xmlMem.WriteElementString("FirstName", c.FirstName);
            xmlMem.WriteElementString("LastName", c.LastName);
            xmlMem.WriteElementString("CompanyName", c.company);
            xmlMem.WriteElementString("BusinessFaxNumber", c.CompanyFax);
            xmlMem.WriteElementString("Categories", c.categories.Join(", "));
            xmlMem.WriteElementString("Department", c.CompanyDepartment);
            xmlMem.WriteElementString("Email1Address", c.email);
            xmlMem.WriteElementString("MobileTelephoneNumber", c.mobilePhone);
            xmlMem.WriteElementString("PagerNumber", c.BusinessPager);
            xmlMem.WriteElementString("BusinessTelephoneNumber", c.busPhone);
            xmlMem.WriteElementString("JobTitle", c.jobTitle);
            xmlMem.WriteElementString("HomeTelephoneNumber", c.homePhone);
            xmlMem.WriteElementString("HomeFaxNumber", c.PersonalFax);
            xmlMem.WriteElementString("WebPage", c.webPage);
            xmlMem.WriteElementString("Title", c.Title);
            xmlMem.WriteElementString("MiddleName", c.MiddleName);
            xmlMem.WriteElementString("Suffix", c.Suffix);
            xmlMem.WriteElementString("HomeAddressStreet", c.homeStreet);
            xmlMem.WriteElementString("HomeAddressCity", c.homeCity);
            xmlMem.WriteElementString("HomeAddressState", c.homeState);
            xmlMem.WriteElementString("HomeAddressPostalCode", c.homeZip);
            xmlMem.WriteElementString("HomeAddressCountry", c.homeCountry);
            xmlMem.WriteElementString("OfficeLocation", c.CompanyOffice);
            xmlMem.WriteElementString("BusinessAddressStreet", c.busStreet);
            xmlMem.WriteElementString("BusinessAddressCity", c.busCity);
            xmlMem.WriteElementString("BusinessAddressState", c.busState);
            xmlMem.WriteElementString("BusinessAddressPostalCode", c.busZip);
            xmlMem.WriteElementString("BusinessAddressCountry", c.busCountry);
            xmlMem.WriteElementString("Body", c.AdditionalInfo);
            xmlMem.WriteElementString("FileAs", c.DisplayAs);
            xmlMem.WriteEndElement();

            return strMem.ToString();
        }

        /// <summary>
        /// The content type must match exactly. Any type other than these three gives an empty
        /// string.
        /// </summary>
        public override string ConvertItemToXml(object item)
        {
            switch (ContentType())
            {
                case "text/x-s4j-sifc":
                    return ContactToXml(item as ContactData);
                case "text/x-vcard":
                case "text/vcard":
                    return (item as ContactData).ToVCard().ToString();
            }
            return "";
        }

        /// <summary>
        /// Wraps each contact's SIF-C XML as an item addressed to targetURI. On failure it returns
        /// whatever items were already built.
        /// </summary>
        public static string RequestAllContactItems(UserData cardOwner, string targetURI)
        {
            string strData = "";

            try
            {
                ContactData[] cd;
                ContactGroupData[] cgList;
                ContactGroupData masterCG;
                RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out cd, out cgList, out masterCG);
                foreach (ContactData c in cd)
                {
                    string cnt = ContactToXml(c);
                    strData += SyncMlXml.GetItemXml(targetURI, cnt, "b64");
                }
            }
            catch (Exception)
            {
            }

            return strData;
        }

        public static string GetAllContacts(UserData calOwner, ref int lastCmdID)
        {
            string strData = "";
            return strData;
        }

        /// <summary>
        /// Remembers the lowercased name of the most recent start element and assigns each text
        /// node to the matching field. Unknown element names are ignored, and a repeated element
        /// keeps its last text.
        /// </summary>
        public static ContactData XmlToContact(XmlReader reader, string guid)
        {
            ContactData c = new ContactData();

            string currentName = "";

            bool fileAsSet = false;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Lowercasing makes the element names below case-insensitive.
                        currentName = reader.Name.ToLowerInvariant();
                        break;
                    case XmlNodeType.Text:
                        switch (currentName)
                        {
                            case "body":
                                c.AdditionalInfo = reader.Value;
                                break;
                            case "birthday":
                                c.birthDate = reader.Value;
                                break;
                            case "businessaddresscity":
                                c.busCity = reader.Value;
                                break;
                            case "businessaddresscountry":
                                c.busCountry = reader.Value;
                                break;
                            case "businessaddresspostalcode":
                                c.busZip = reader.Value;
                                break;
                            case "businessaddressstate":
                                c.busState = reader.Value;
                                break;
                            case "businessaddressstreet":
                                c.busStreet = reader.Value;
                                break;
                            case "businessfaxnumber":
                                c.CompanyFax = reader.Value;
                                break;
                            case "businesstelephonenumber":
                                c.busPhone = reader.Value;
                                break;
                            case "categories":
                                // Categories arrive as one comma-separated string and become
                                // separate trimmed entries.
                                c.categories = reader.Value.SplitAndTrim(',');
                                break;
                            case "companyname":
                                c.company = reader.Value;
                                break;
                            case "department":
                                c.CompanyDepartment = reader.Value;
                                break;
                            case "email1address":
                                c.email = reader.Value;
                                break;
                            case "fileas":
                                fileAsSet = true;
                                c.DisplayAs = reader.Value;
                                break;
                            case "firstname":
                                c.FirstName = reader.Value;
                                break;
                            case "homeaddresscity":
                                c.homeCity = reader.Value;
                                break;
                            case "homeaddresscountry":
                                c.homeCountry = reader.Value;
                                break;
                            case "homeaddresspostalcode":
                                c.homeZip = reader.Value;
                                break;
                            case "homeaddressstate":
                                c.homeState = reader.Value;
                                break;
                            case "homeaddressstreet":
                                c.homeStreet = reader.Value;
                                break;
                            case "homefaxnumber":
                                c.PersonalFax = reader.Value;
                                break;
                            case "hometelephonenumber":
                                c.homePhone = reader.Value;
                                break;
                            case "imaddress":
                                c.im = reader.Value;
                                break;
                            case "jobtitle":
                                c.jobTitle = reader.Value;
                                break;
                            case "lastname":
                                c.LastName = reader.Value;
                                break;
                            case "middlename":
                                c.MiddleName = reader.Value;
                                break;
                            case "mobiletelephonenumber":
                                c.mobilePhone = reader.Value;
                                break;
                            case "officelocation":
                                c.CompanyOffice = reader.Value;
                                break;
                            case "pagernumber":
                                c.BusinessPager = reader.Value;
                                break;
                            case "suffix":
                                c.Suffix = reader.Value;
                                break;
                            case "title":
                                c.Title = reader.Value;
                                break;
                            case "webpage":
                                c.webPage = reader.Value;
                                break;
                        }
                        break;
                }
            }

            // With no FileAs element, a display name is built from first and last name, then
            // company, then email. Example: only LastName "Lee" gives " Lee", trimmed to "Lee". No
            // names but company "Acme" gives "Acme".
            if (!fileAsSet)
            {
                string temp = String.Empty;

                if (c.FirstName.HasValue())
                {
                    temp = c.FirstName;
                }

                if (c.LastName.HasValue())
                {
                    temp += " " + c.LastName;
                }

                if (c.company.HasValue() && temp.IsNullOrEmpty())
                {
                    temp = c.company;
                }

                if (c.email.HasValue() && temp.IsNullOrEmpty())
                {
                    temp = c.email;
                }

                if (temp.Trim().Length >= 0)
                {
                    c.DisplayAs = temp.Trim();
                }
            }

            // Set last, so the caller's guid is kept whatever the XML contained.
            c.guid = guid;
            return c;
        }

        #endregion
    }
}
