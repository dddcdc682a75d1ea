/*
 * Answers SOAP list requests by turning an exported calendar or address book into list rows.
 * GetList and GetListItemChanges both find the export in the shared CalendarLookup, keyed by the
 * lower-cased list name. GetListItemChanges then picks CalendarHandler or ContactHandler by the
 * entry's type. Each handler decodes the stored password, logs in as the exporting user, checks
 * share access and appends rows to one WssListResponse. FinishXml turns the collected rows into
 * XML only after the handler returns, and failures come back as a single error row rather than a
 * SOAP fault.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Services
{
    [WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcCalendar : System.Web.Services.WebService
    {

        public svcCalendar()
        {
        }

        //the method that begins the form of the sharepoint response 
        [WebMethod(BufferResponse = false)]
        public XmlNode GetList(string listName)
        {
            CalendarLookup cl = RemoteWrapper.GetCalendarLookup();
            // The key is lower-cased, so list names match whatever their case; a null listName
            // throws here.
            CalendarLookupData item = (CalendarLookupData)cl.Lookup[listName.ToLowerInvariant()];

            // Unknown names and calendar entries get the description with true, and only other
            // entry types get false. A new Guid is made on every call, so the list id changes
            // between requests.
            if (item == null || item.type == "calendar")
                return WssListResponse.GetListDescription("Name", Guid.NewGuid(), true);

            return WssListResponse.GetListDescription("Name", Guid.NewGuid(), false);

        }

        ///<summary>
        ////gets the direct list of appointments in sharepoint form
        ///</summary>

        [WebMethod(BufferResponse = false)]
        public XmlNode GetListItemChanges(string listName, XmlNode viewFields, string since, XmlNode contains)
        {
            // Rows build up in gen during the handler call and are serialized once at the end.
            WssListResponse gen = new WssListResponse();

            CalendarLookup cl = RemoteWrapper.GetCalendarLookup();
            CalendarLookupData item = (CalendarLookupData)cl.Lookup[listName.ToLowerInvariant()];

            if (item == null)
            {
                // A missing entry still returns a valid list: one error row from a week before now
                // to a week after, so the client shows the message instead of failing.
                gen.AddEvent(1, "SmarterMail Error", "Could not locate the resource in question. Sharepoint exports are removed after 2 months of inactivity", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
            }
            else if (item.type == "calendar")
            {
                CalendarHandler.Handle(item, gen);
            }
            else if (item.type == "contacts")
            {
                ContactHandler.Handle(item, gen, false);
            }
            else if (item.type == "domaincontacts")
            {
                // The true flag makes the handler read the domain-wide address book instead of the
                // user's own.
                ContactHandler.Handle(item, gen, true);
            }

            // An entry with any other type matches no branch and returns an empty list.
            return gen.FinishXml();
        }

        [WebMethod]
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions)
        {
            return null;
        }

        [WebMethod]
        public XmlNode GetListCollection()
        {
            return null;
        }

        [WebMethod]
        public void DeleteList(string listName)
        {
        }

        [WebMethod]
        public XmlNode UpdateList(string listName, XmlNode listProperties, XmlNode newFields, XmlNode updateFields, XmlNode deleteFields, string listVersion)
        {
            return null;
        }

        [WebMethod]
        public XmlNode AddList(string listName, string description, int templateID)
        {
            return null;
        }

        [WebMethod]
        public XmlNode GetListAndView(string listName, string viewName)
        {
            return null;
        }

        [WebMethod]
        public void DeleteAttachment(string listName, string listItemID, string url)
        {
        }

        [WebMethod]
        public XmlNode GetAttachmentCollection(string listName, string listItemID)
        {
            return null;
        }

        [WebMethod]
        public string AddAttachment(string listName, string listItemID, string fileName, [System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] attachment)
        {
            return null;
        }

        [WebMethod]
        public XmlNode UpdateListItems(string listName, XmlNode updates)
        {
            return null;
        }
    }

    /// <summary>
    /// Expands one exported calendar into event rows, with error rows when login or share access
    /// fails.
    /// </summary>
    class CalendarHandler
    {
        public CalendarHandler()
        {
        }

        public static void Handle(CalendarLookupData cld, WssListResponse gen)
        {
            // Rows are numbered from 1 in the order they are added, error rows included.
            int id = 0;
            CryptographyHelper crypt = new CryptographyHelper(0);
            // The key is built from the exporting user's name, so the stored password decodes only
            // with the matching userName.
            crypt.SetKey(cld.userName + "KEY_SUFFIX_PLACEHOLDER");
            string decoded = crypt.DecodeFromBase64(cld.password);
            UserData ud = RemoteWrapper.Login(cld.userName, decoded);

            // A failed login comes back as UserData.Empty, and the message assumes the stored
            // password no longer matches.
            if (ud == UserData.Empty)
            {
                gen.AddEvent(++id, "SmarterMail Calendaring Error", "Your password has been changed since you exported this Calendar. You will need to re-export each time you change your password", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }

            ShareAccess sa = WebHelper.GetAccessToShareWS(ud, cld.shareOwner, SharingItem.Calendar, cld.calendarName);

            // An empty shareOwner means the user's own calendar and skips the access check. For a
            // share, None stops before any events are read.
            if (cld.shareOwner != "" && sa == ShareAccess.None)
            {
                gen.AddEvent(++id, "SmarterMail Calendaring Error", "You do not have access to this share.", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }


            // The access time is set only after login and the access check have passed.
            cld.lastAccessed = DateTime.Now;
            // Own calendars are read under the login name, shared ones under the owner's name.
            CalendarData cd = RemoteWrapper.GetCalendarEvents(ud, ud.domain, (cld.shareOwner == "") ? ud.userName : cld.shareOwner, cld.calendarName);
            cd.ParseAllEvents();
            // The bias is worked out once for the current UTC time and applied to every
            // occurrence.
            TimeSpan offset = UserInformation.GetUserTimeZoneBias(ud, DateTime.UtcNow);

            foreach (VCalendar c in cd.ParsedEvents)
            {

                foreach (Event e in c.EventList)
                {
                    DateTime n = DateTime.UtcNow;
                    // Recurrences are expanded over a window from one month before now to two
                    // months after, so a mid-month request covers the same day last month through
                    // two months ahead.
                    DateTime[] list = e.DatesInRange(n.AddMonths(-1), n.AddMonths(2), c, offset);
                    foreach (DateTime d in list)
                    {
                        // Availability-only access hides the event's text and sends a generic busy
                        // row with the same span.
                        if (sa != ShareAccess.Availability)
                        {
                            // The end is the start plus the event's duration, and both subtract
                            // the bias: a 09:00 occurrence with a +02:00 bias is sent as 07:00.
                            gen.AddEvent(++id, e.Summary, e.Description, e.Location, "", d.Subtract(offset), d.Add(e.Duration).Subtract(offset));
                        }
                        else
                        {
                            gen.AddEvent(++id, "Busy Time", "", "", "", d.Subtract(offset), d.Add(e.Duration).Subtract(offset));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists one exported address book, personal or domain-wide, as contact rows, with the same
    /// login and share checks as the calendar path.
    /// </summary>
    class ContactHandler
    {
        public ContactHandler()
        {
        }

        public static void Handle(CalendarLookupData cld, WssListResponse gen, bool Global)
        {
            int id = 0;
            CryptographyHelper crypt = new CryptographyHelper(0);
            crypt.SetKey(cld.userName + "KEY_SUFFIX_PLACEHOLDER");
            string decoded = crypt.DecodeFromBase64(cld.password);
            UserData ud = RemoteWrapper.Login(cld.userName, decoded);

            if (ud == UserData.Empty)
            {
                gen.AddEvent(++id, "SmarterMail Contacts Error", "Your password has been changed since you exported this Contact list. You will need to re-export each time you change your password", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }
            // Access is checked against the address book share, not the calendar.
            ShareAccess sa = WebHelper.GetAccessToShareWS(ud, cld.shareOwner, SharingItem.AddressBook, cld.calendarName);

            if (cld.shareOwner != "" && sa == ShareAccess.None)
            {
                gen.AddEvent(++id, "SmarterMail Contacts Error", "You do not have access to this share.", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }


            // A shared book is addressed as owner@domain, using the logged-in user's domain. An
            // empty owner means the exporter's own book under their login name.
            string user = cld.shareOwner + "@" + ud.domain;
            if (cld.shareOwner == string.Empty) user = cld.userName;

            cld.lastAccessed = DateTime.Now;

            ContactData[] cda;
            ContactGroupData[] cgda;
            ContactGroupData footer;

            if (!Global)
                RemoteWrapper.GetAddressBook(ud, user, out cda, out cgda, out footer);
            else
                RemoteWrapper.GetDomainAddressBook(ud, ud.domain, out cda, out cgda);

            foreach (ContactData c in cda)
            {
                // Set email to username for global
                if (Global)
                    c.email = c.Username + "@" + ud.domain;
                gen.AddContacts(++id, c);
            }
        }
    }
}
