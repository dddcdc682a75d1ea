/*
 * Exposes a SOAP web service through which a sync client mirrors contacts, calendar events, tasks
 * and notes with the server's per-user stores, including folders that other users share. Every web
 * method logs in again from the credentials it is given and branches on the login outcome. It then
 * calls RemoteWrapper to read or rewrite a whole collection and reports success or an exception
 * message in a result struct. Items travel as parallel key and Base64 value arrays, which private
 * helpers convert to internal item classes and to server types and back. List calls pair each guid
 * with a content hash so the client can spot changed items.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Collections.Generic;
using EvbeDex.ZallaLio;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.Services
{
    /// <summary>
    /// The class holds no instance fields, so nothing survives between calls except what
    /// RemoteWrapper and UserCache keep, and each web method must authenticate on its own. The
    /// result structs share one ResultCode convention: 0 is success, -1 is bad credentials, -2 is a
    /// failed operation or malformed address with the exception text in Message, -20 is too many
    /// recent login attempts, and -67 is a server edition without the sync feature.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcOutlookAddin : System.Web.Services.WebService
    {

        #region Server methods
        /// <summary>
        /// The class for Contacts.
        /// </summary>
        private class ContactItem
        {
            /// <summary>
            /// Displayname of contact.
            /// </summary>
            public string displayName = "";
            /// <summary>
            /// Primary email of contact.
            /// </summary>
            public string email = "";
            /// <summary>
            /// Every field starts as an empty string rather than null. A field that UnExContact
            /// leaves unset therefore still exports and hashes as empty text.
            /// </summary>
            public string title = "";
            public string firstName = "";
            public string middleName = "";
            public string lastName = "";
            public string suffix = "";
            public string fullName = "";
            public string jobTitle = "";
            /// <summary>
            /// a.k.a. Company
            /// </summary>
            public string companyName = "";
            public string companyDepartment = "";
            public string companyOffice = "";
            public string companyFax = "";
            public string companyUrl = "";
            /// <summary>
            /// a.k.a. BusinessAddressStreet
            /// </summary>
            public string busStreet = "";
            /// <summary>
            /// a.k.a. BusinessAddressPostalCode
            /// </summary>
            public string busZip = "";
            /// <summary>
            /// a.k.a. BusinessAddressCity
            /// </summary>
            public string busCity = "";
            /// <summary>
            /// a.k.a. BusinessAddressState
            /// </summary>
            public string busState = "";
            /// <summary>
            /// a.k.a. BusinessAddressCountry
            /// </summary>
            public string busCountry = "";
            public string busPhone = "";
            public string busIpPhone = "";
            public string busPager = "";
            /// <summary>
            /// a.k.a. HomeAddressStreet
            /// </summary>
            public string homeStreet = "";
            /// <summary>
            /// a.k.a. HomeAddressPostalCode
            /// </summary>
            public string homeZip = "";
            /// <summary>
            /// a.k.a. HomeAddressCity
            /// </summary>
            public string homeCity = "";
            /// <summary>
            /// a.k.a. HomeAddressState
            /// </summary>
            public string homeState = "";
            /// <summary>
            /// a.k.a. HomeAddressCountry
            /// </summary>
            public string homeCountry = "";
            public string homePhone = "";
            public string homeFax = "";
            public string mobilePhone = "";
            public string webPage = "";
            public string instantMessenger = "";
            public string birthDay = "";
            public string additionalInfo = "";
            /// <summary>
            /// Comma-separated in this class. ConvertContactItemToData splits it on commas and
            /// ConvertContactDataToItem joins the server array back with commas, so "Work,Home"
            /// becomes ["Work","Home"] and comes back unchanged.
            /// </summary>
            public string categories = "";
            /// <summary>
            /// Links the item to the server record, but GetHashString leaves it out, so a contact's
            /// hash reflects only its content fields.
            /// </summary>
            public string guid = "";
        }
        /// <summary>
        /// The class for calendar data integration.
        /// </summary>
        private class CalendarItem
        {
            /// <summary>
            /// Array of email addresses in form of, MAILTO:someone@somewhere.com
            /// </summary>
            public string[] invities;
            /// <summary>
            /// Array of excluded dates
            /// </summary>
            public string[] exludeddates;
            /// <summary>
            /// Also reused as the summary and description of the display alarm that
            /// ConvertCalendarItemToData attaches.
            /// </summary>
            public string subject = "";
            public string categories = "";
            public string location = "";
            public string description = "";
            /// <summary>
            /// the day and time the appointment starts
            /// </summary>
            public string startDate = "";
            /// <summary>
            /// the day and time the appointment ends
            /// </summary>
            public string endDate = "";
            /// <summary>
            /// how many minutes prior to the starting time to set the alarm
            /// </summary>
            public int reminder = 0;
            /// <summary>
            /// unique identifier for appointment
            /// </summary>
            public string guid = "";
            /// <summary>
            /// true if the appoinment is recurring
            /// </summary>
            public bool recurring = false;
            /// <summary>
            /// true if the recurrance type is daily
            /// </summary>
            public bool daily = false;
            /// <summary>
            /// true if the recurrance type is weekly
            /// </summary>
            public bool weekly = false;
            /// <summary>
            /// true if the recurrance type is monthly
            /// </summary>
            public bool monthly = false;
            /// <summary>
            /// true if the recurrance type is yearly
            /// </summary>
            public bool yearly = false;
            /// <summary>
            /// if yearly, the month
            /// </summary>
            public int monthyear = 0;
            /// <summary>
            /// recurring days
            /// </summary>
            public int interval = 0;
            /// <summary>
            /// the number of occurances this event will occur for
            /// </summary>
            public int occurrences = 0;
            /// <summary>
            /// the day of the month in which this event reoccurs, if any
            /// </summary>
            public int dayofmonth = 0;
            /// <summary>
            /// the days of the week in which it reoccurs, if any
            /// </summary>
            public int daysofweek = 0;
            /// <summary>
            /// the ?th day of the month or year that this event reoccurs
            /// </summary>
            public int nthday = 0;
            /// <summary>
            /// Holds only the first value of the rule's SetPos list, and zero means none.
            /// ConvertCalendarItemToData writes it back only when it is positive.
            /// </summary>
            public int setpos = 0;
            /// <summary>
            /// the day in which this event recurs, until. Only valid if occurrences is 0.
            /// </summary>
            public string until = "";
        }

        /// <summary>
        /// The class for Task data integration.
        /// </summary>
        private class TaskItem
        {
            /// <summary>
            /// Comma seperated list of categories.
            /// </summary>
            public string categories = "";
            public string subject = "";
            /// <summary>
            /// Start date in string format.
            /// </summary>
            public string startDate = "";
            /// <summary>
            /// Due date in string format.
            /// </summary>
            public string dueDate = "";
            /// <summary>
            /// Reminder time in string format.
            /// </summary>
            public string reminder = "";
            /// <summary>
            /// Expected to be "NeedsAction", "InProcess" or "Completed", the names
            /// EventStatus.ToString yields in ConvertTaskDataToItem. Any other text, including
            /// empty, becomes NeedsAction on the way to the server.
            /// </summary>
            public string status = "";
            /// <summary>
            /// Priority 1-9.
            /// </summary>
            public string priority = "";
            /// <summary>
            /// Percentage complete.
            /// </summary>
            public string percentComplete = "";
            public string description = "";
            /// <summary>
            /// Unique id for task.
            /// </summary>
            public string guid = "";
        }

        /// <summary>
        /// The class for note adding and deletion.
        /// </summary>
        private class NoteItem
        {
            /// <summary>
            /// The color that the note will appear as.
            /// </summary>
            public string color = "";
            /// <summary>
            /// The text that will be stored in the note.
            /// </summary>
            public string text = "";
            /// <summary>
            /// Comma seperated list of categories.
            /// </summary>
            public string categories = "";
        }
        /// <summary>
        /// The struct denoting a count of all 3 types of items.
        /// </summary>
        public struct CountResult
        {
            /// <summary>
            /// True on success. It is false after a failed login, with ResultCode and Message
            /// saying why.
            /// </summary>
            public bool Result;
            /// <summary>
            /// GetItemCount has no try block, so only 0, -1 or -20 can appear here.
            /// </summary>
            public int ResultCode;
            public string Message;
            /// <summary>
            /// The three counts stay 0 whenever login fails, because GetItemCount fills them only
            /// on the success path.
            /// </summary>
            public int ContactCount;
            public int CalendarCount;
            public int TaskCount;
        }

        /// <summary>
        /// The struct denoting a return boolean and message string after a login attempt.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// Every method sets Result to true at the start. It becomes false only on a failed
            /// login or a caught exception, so a call that finds nothing to act on still reports
            /// true.
            /// </summary>
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// The struct denoting a license result returned by user login and password.
        /// </summary>
        public struct LicenseResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// The only path that sets this assigns false.
            /// </summary>
            public bool Trial;
            /// <summary>
            /// Filled only on the licensed path, with DateTime.MaxValue formatted in the server's
            /// current culture rather than in a fixed format.
            /// </summary>
            public string Expiration;
            public string UserMessage;
        }

        /// <summary>
        /// The struct for the add operations, returns a hash to verify item
        /// </summary>
        public struct AddCalendarResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Computed by HashCalendarItem from the built event after it is converted back through
            /// EventToCalendarItem. This is the same path RequestCalendarList uses for stored
            /// events.
            /// </summary>
            public string Hash;
        }

        /// <summary>
        /// The struct for the add operations, returns a hash to verify item
        /// </summary>
        public struct AddContactResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// GetHashString of the contact decoded from the request, taken before conversion to
            /// server data.
            /// </summary>
            public string Hash;
        }

        /// <summary>
        /// The struct for the add operations, returns a hash to verify item
        /// </summary>
        public struct AddNoteResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Hash of the note as decoded from the request by UnExNote.
            /// </summary>
            public string Hash;
        }

        /// <summary>
        /// The struct for the add operations, returns a hash to verify item
        /// </summary>
        public struct AddTaskResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// GetHashString of the decoded TaskItem, the same function that RequestTaskList
            /// applies to stored tasks.
            /// </summary>
            public string Hash;
        }

        /// <summary>
        /// Return list of guids and their hashes that correspond to all contacts.
        /// </summary>
        public struct ContactListRequest
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Stays null when the request fails, because only the success path assigns it.
            /// </summary>
            public ContactMetaInfo[] List;
        }

        /// <summary>
        /// The struct containing all the relevant fields for outlook-like add and get operations.
        /// </summary>
        public struct ExContactItem
        {
            /// <summary>
            /// Parallel arrays in which val[i] holds the Base64 text for key[i]. UnExContact stops
            /// at the shorter array and ignores keys it does not know.
            /// </summary>
            public string[] key;
            public string[] val;
        }

        /// <summary>
        /// The struct containing the guid and the hash value
        /// </summary>
        public struct ContactMetaInfo
        {
            public string Guid;
            /// <summary>
            /// Comparable only with hashes from the same GetHashString overload. The order of
            /// fields in the hash input decides the value.
            /// </summary>
            public string Hash;
        }

        /// <summary>
        /// The struct denoting a calendar event get result.
        /// </summary>
        public struct GetCalendarResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Left at its default, with null arrays, when no event with the requested guid exists.
            /// </summary>
            public ExCalendarItem ExCalendar;
            public string Hash;
        }

        /// <summary>
        /// The struct denoting a contact event get request.
        /// </summary>
        public struct GetContactResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public ExContactItem ExContact;
            public string Hash;
        }

        /// <summary>
        /// Return list of guids and their hashes that correspond to all calendar events.
        /// </summary>
        public struct CalendarListRequest
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public CalendarMetaInfo[] List;
        }

        /// <summary>
        /// The struct containing all the relevant fields for outlook-like add and get operations.
        /// </summary>
        public struct ExCalendarItem
        {
            /// <summary>
            /// Unlike the contact form, keys may repeat here: each invitee and each excluded date
            /// travels as its own "invities" or "exludeddates" entry.
            /// </summary>
            public string[] key;
            public string[] val;
        }

        /// <summary>
        /// The struct containing the guid and the hash value
        /// </summary>
        public struct CalendarMetaInfo
        {
            public string Guid;
            public string Hash;
        }

        /// <summary>
        /// The struct denoting a task event get request.
        /// </summary>
        public struct GetTaskResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public ExTaskItem ExTask;
            public string Hash;
        }

        /// <summary>
        /// The struct containing all the relevant fields for outlook-like add and get operations.
        /// </summary>
        public struct ExTaskItem
        {
            /// <summary>
            /// Same parallel Base64 layout as the other Ex structs, holding the ten task keys that
            /// ExTask writes.
            /// </summary>
            public string[] key;
            public string[] val;
        }

        /// <summary>
        /// The struct containing the guid and the hash value
        /// </summary>
        public struct TaskMetaInfo
        {
            public string Guid;
            public string Hash;
        }

        /// <summary>
        /// Return list of guids and their hashes that correspond to all tasks.
        /// </summary>
        public struct TaskListRequest
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public TaskMetaInfo[] List;
        }

        /// <summary>
        /// The struct containing all the relevant fields for outlook-like add and get operations.
        /// </summary>
        public struct ExNoteItem
        {
            /// <summary>
            /// The note text travels under the key "body", not "text", and the categories travel as
            /// one comma-joined value.
            /// </summary>
            public string[] key;
            public string[] val;
        }

        /// <summary>
        /// The struct containing the guid and the hash value
        /// </summary>
        public struct NoteMetaInfo
        {
            public string Guid;
            public string Hash;
        }

        /// <summary>
        /// The struct denoting a note get request.
        /// </summary>
        public struct GetNoteResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public ExNoteItem ExNote;
            public string Hash;
        }

        /// <summary>
        /// Return list of guids and their hashes that correspond to all notes.
        /// </summary>
        public struct NoteListRequest
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public NoteMetaInfo[] List;
        }

        /// <summary>
        /// Object describing a folder available to the user.
        /// </summary>
        public struct Folder
        {
            /// <summary>
            /// The display name of the folder
            /// </summary>
            public string Name;
            /// <summary>
            /// The email address of the folder owner.
            /// </summary>
            public string OwnerName;
            /// <summary>
            /// The items type.
            /// </summary>
            public FolderItemType ItemType;
            /// <summary>
            /// If true, user does not have write access to this folder. Otherwise, read/write.
            /// </summary>
            public bool ReadOnly;
        }
        /// <summary>
        /// Supported types of folders and their corresponding item type.
        /// </summary>
        public enum FolderItemType
        {
            /// <summary>
            /// Calendar items.
            /// </summary>
            Appointment = 0,
            /// <summary>
            /// Contact Items.
            /// </summary>
            Contact = 1,
            /// <summary>
            /// Task Items.
            /// </summary>
            Task = 2,
            /// <summary>
            /// Note Items.
            /// </summary>
            Note = 3
        }

        #region Generic

        /// <summary>
        /// Returns true or false depending on if the login and password is correct
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns true or false depending on if the login and password is correct")]
        public GenericResult Login(string AuthUserName, string AuthPassword)
        {
            // Result starts as true and is cleared only on a failed login, so the success path
            // needs no further assignment to it.
            GenericResult toReturn = new GenericResult();
            toReturn.Message = "";
            toReturn.ResultCode = 0;
            toReturn.Result = true;
            // RemoteWrapper.Login has three outcomes that the code tells apart. It returns null
            // when login attempts are being throttled, UserData.Empty when the credentials are
            // rejected, and a user object otherwise. Every web method below repeats this three-way
            // check before doing any work.
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                toReturn.ResultCode = -20;
                toReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                toReturn.Result = false;
            }
            else if (user == UserData.Empty)
            {
                toReturn.ResultCode = -1;
                toReturn.Message = "Failed to log in.";
                toReturn.Result = false;
            }
            else
            {
                toReturn.Message = "Success";
            }
            return toReturn;
        }

        /// <summary>
        /// Returns the Version Number
        /// </summary>
        /// <returns>string</returns>
        [WebMethod(Description = "Returns the version of SmarterMail")]
        public string VersionNumber()
        {
            // ToString(3) keeps only the major, minor and build parts, so a four-part version
            // a.b.c.d is reported as "a.b.c".
            return System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
        }

        /// <summary>
        /// Returns true or false depending on if the domain has a license key for the Sync Tool
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns>true or false</returns>
        [WebMethod(Description = "Returns true or false depending on if the domain has a license key for the Sync Tool")]
        public LicenseResult IsLicensed(string AuthUserName, string AuthPassword, string productID, string versionNumber)
        {
            LicenseResult toReturn = new LicenseResult();
            toReturn.Message = "";
            toReturn.ResultCode = 0;
            // Unlike Login, this starts with Result set to false, so every path that grants access
            // must set it to true explicitly.
            toReturn.Result = false;
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                toReturn.ResultCode = -20;
                toReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                toReturn.Result = false;
            }
            else if (user == UserData.Empty)
            {
                toReturn.ResultCode = -1;
                toReturn.Message = "Failed to log in.";
                toReturn.Result = false;
            }
            else
            {
                // Requires a full address: splitting on '@' must give exactly two parts.
                // "name@domain" passes, while "name" or "a@b@c" returns ResultCode -2. The check
                // runs only after a successful login.
                string[] names = AuthUserName.Split(new char[] { '@' });
                if (names.Length != 2)
                {
                    toReturn.ResultCode = -2;
                    toReturn.Message = "Invalid email address";
                    toReturn.Result = false;
                    return toReturn;
                }

                // The licence decision rests on the server-wide HasEnterpriseFunctionality flag
                // alone.
                if (HelperClasses.CustomMailPage.HasEnterpriseFunctionality)
                {
                    toReturn.ResultCode = 0;
                    toReturn.Result = true;
                    // No real expiry applies on this path, so the maximum DateTime is reported.
                    // Its text depends on the server culture.
                    DateTime exp = DateTime.MaxValue;
                    toReturn.Expiration = exp.ToString();
                    toReturn.Trial = false;
                    toReturn.UserMessage = string.Empty;
                    toReturn.Message = "Success";
                    return toReturn;
                }

                // The client gets -67 when the server edition lacks the feature. The same text
                // goes into both Message and UserMessage.
                toReturn.ResultCode = -67;
                toReturn.UserMessage = "SmarterMail Professional does not support SmarterMail Sync - Contact your System Administrator";
                toReturn.Message = "SmarterMail Professional does not support SmarterMail Sync - Contact your System Administrator";
                toReturn.Result = false;
                return toReturn;
            }
            // Reached only from the two failed-login branches, because the success branch always
            // returns earlier.
            return toReturn;
        }
        #endregion

        #region Generic Access Methods

        /// <summary>
        /// Returns a count of all addins synchronized items
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a count of each type of item")]
        public CountResult GetItemCount(string AuthUserName, string AuthPassword)
        {
            CountResult result = new CountResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                    //contacts
                    ContactData[] localContacts;
                    ContactGroupData[] localContactGroups;
                    ContactGroupData localParentGroup;

                    // Each count comes from a full fetch: the whole address book, calendar and
                    // task collections are loaded just to read their lengths. There is no try
                    // block here, so an exception from any of these calls ends the request instead
                    // of producing ResultCode -2.
                    RemoteWrapper.GetAddressBook(user, user.EmailAddress, out localContacts, out localContactGroups, out localParentGroup);
                    result.ContactCount = localContacts.Length;

                    //calendar
                    CalendarData clData = RemoteWrapper.GetCalendarEvents(user, user.domain, user.userName, "");
                    // Counts stored calendar entries, not parsed events. A single entry's data can
                    // hold several events, as GetCalendar's loop over EventList shows, so this can
                    // differ from the number of items RequestCalendarList returns.
                    result.CalendarCount = clData.Events.Count;

                    //tasks
                    TaskData tlData = RemoteWrapper.GetTasks(user, user.domain, user.userName, "");
                    result.TaskCount = tlData.Events.Count;


                    result.Message = "Success";
            }

            return result;
        }

        /// <summary>
        /// Deletes a contact from SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the desired contact.</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a contact from smartermail")]
        public GenericResult DeleteContact(string AuthUserName, string AuthPassword, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    // Deletes from the caller's own address book by guid. What the server does
                    // with an unknown guid decides the outcome, and only an exception turns into
                    // ResultCode -2 with its message.
                    RemoteWrapper.DeleteContactFromAddressBook(user, user.EmailAddress, guid);
                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes a contact from SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerUsername">Email address or username of the user whose addresbook to delete the contact from.</param>
        /// <param name="guid">guid of the desired contact.</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a contact from smartermail")]
        public GenericResult DeleteContactEx(string AuthUserName, string AuthPassword, string ownerUsername, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    // The owner check compares only the text before '@', lower-cased. "Name@x" and
                    // "name" therefore count as the same person and skip the share lookup.
                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerUsername.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerUsername.Split(new char[] { '@' })[0], SharingItem.Contact);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        // ownerUsername is passed as given, full address or bare name, while the
                        // share lookup above used only its part before '@'.
                        RemoteWrapper.DeleteContactFromAddressBook(user, ownerUsername, guid);
                    }
                    else
                        throw new Exception("Cannot access a read only folder");

                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Add a contact to the users own addressbook
        /// </summary>
        /// <param name="AuthUserName">The email address or username of the user currently authenticating.</param>
        /// <param name="AuthPassword">The password for authentication.</param>
        /// <param name="item"></param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a contact to SmarterMail")]
        public AddContactResult AddContact(string AuthUserName, string AuthPassword, ExContactItem item)
        {
            AddContactResult result = new AddContactResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {

                    // The request is decoded first. UnExContact turns the Base64 pairs into a
                    // ContactItem, and ConvertContactItemToData maps that onto server field names
                    // and splits categories on commas.
                    ContactItem c = UnExContact(item);
                    ContactData cd = ConvertContactItemToData(c);

                    // Existing category names are keyed by their trimmed, lower-cased text, so a
                    // category counts as new only if no case-insensitive match exists. Example:
                    // existing ["Work"] and incoming "work,Home" adds only "Home". The stored list
                    // is rewritten only when something was added.
                    Hashtable categoryHash = new Hashtable();
                    string[] existingCategories = RemoteWrapper.GetUsersCategories(user, user.EmailAddress);
                    foreach (string s in existingCategories)
                    {
                        categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                    }

                    bool categoriesChanged = false;
                    foreach (string s in cd.categories)
                    {
                        // The length test skips blank entries, such as the single empty entry that
                        // a category string of "" splits into.
                        if (s.Trim().Length >= 1 && !categoryHash.ContainsKey(s.Trim().ToLowerInvariant()))
                        {
                            categoriesChanged = true;
                            categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                        }
                    }

                    if (categoriesChanged)
                    {
                        // Hashtable.Values has no defined order, so the rewritten category list
                        // may come back in a different order than before.
                        ArrayList strList = new ArrayList(categoryHash.Values);
                        RemoteWrapper.SetUsersCategories(user, user.EmailAddress, (string[])strList.ToArray(typeof(string)));
                    }

                    // Categories are saved before the contact. A failure while adding the contact
                    // still leaves any new category names in place.
                    RemoteWrapper.AddContactToAddressBook(user, user.EmailAddress, cd);

                    // The hash is taken from the decoded request item. It equals what
                    // RequestContactList computes only if the round trip through the server leaves
                    // every field as sent.
                    result.Hash = GetHashString(c);
                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Add a contact to the users own addressbook
        /// </summary>
        /// <param name="AuthUserName">The email address or username of the user currently authenticating.</param>
        /// <param name="AuthPassword">The password for authentication.</param>
        /// <param name="ownerUsername">Email address or username of the user whose addresbook to add the contact to.</param>
        /// <param name="item"></param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a contact to SmarterMail")]
        public AddContactResult AddContactEx(string AuthUserName, string AuthPassword, string ownerUsername, ExContactItem item)
        {
            AddContactResult result = new AddContactResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {

                    ContactItem c = UnExContact(item);
                    ContactData cd = ConvertContactItemToData(c);

                    Hashtable categoryHash = new Hashtable();
                    // Categories are read and written for the authenticated user even when the
                    // contact goes into another owner's address book. This happens before the
                    // share check, so a rejected add can still have added category names.
                    string[] existingCategories = RemoteWrapper.GetUsersCategories(user, user.EmailAddress);
                    foreach (string s in existingCategories)
                    {
                        categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                    }

                    bool categoriesChanged = false;
                    foreach (string s in cd.categories)
                    {
                        if (s.Trim().Length >= 1 && !categoryHash.ContainsKey(s.Trim().ToLowerInvariant()))
                        {
                            categoriesChanged = true;
                            categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                        }
                    }

                    if (categoriesChanged)
                    {
                        ArrayList strList = new ArrayList(categoryHash.Values);
                        RemoteWrapper.SetUsersCategories(user, user.EmailAddress, (string[])strList.ToArray(typeof(string)));
                    }

                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerUsername.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerUsername.Split(new char[] { '@' })[0], SharingItem.Contact);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        // Adding to a shared book needs the Delete access level. A share granting
                        // Read, Edit or Write is treated as read-only here.
                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.AddContactToAddressBook(user, ownerUsername, cd);
                    }
                    else
                        throw new Exception("Cannot add to a read only folder");

                    result.Hash = GetHashString(c);
                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a sharing connector object for the given information
        /// </summary>
        /// <param name="user"></param>
        /// <param name="owner"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private ShareConnectorData GetSharedFolder(UserData user, string owner, SharingItem type)
        {
            // The share list is fetched on every call. The method returns the first share of the
            // requested type whose owner matches case-insensitively, so an owner with several
            // matching shares yields only the first. Null means no such share, and callers turn it
            // into the "No Shared Folder" error.
            foreach (ShareConnectorData sd in RemoteWrapper.GetSharesAvailableToUser(user))
            {
                if (sd.ShareType == type && sd.OwnerUsername.ToLowerInvariant() == owner.ToLowerInvariant())
                {
                    return sd;
                }
            }
            return null;
        }

        /// <summary>
        /// Request a list of all contacts that we should sync - meta info includes the hash and guid
        /// </summary>
        /// <param name="ownerUsername">Email address or username of the user whose addresbook to request for.</param>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all contacts")]
        public ContactListRequest RequestContactListEx(string AuthUserName, string AuthPassword, string ownerUsername)
        {
            ContactListRequest clr = new ContactListRequest();
            clr.Message = "";
            clr.ResultCode = 0;
            clr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                clr.ResultCode = -20;
                clr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                clr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                clr.ResultCode = -1;
                clr.Message = "Failed to log in.";
                clr.Result = false;
            }
            else
            {
                try
                {
                    ContactData[] localContacts;
                    ContactGroupData[] localContactGroups;
                    ContactGroupData localParentGroup;

                    // Each hash is computed after the server record is converted back to a
                    // ContactItem. GetContactEx takes the same path, so the list hash and the get
                    // hash for one unchanged contact agree.
                    RemoteWrapper.GetAddressBook(user, ownerUsername, out localContacts, out localContactGroups, out localParentGroup);
                    ArrayList result = new ArrayList();
                    foreach (ContactData c in localContacts)
                    {
                        ContactMetaInfo cmi = new ContactMetaInfo();
                        cmi.Guid = c.guid;
                        cmi.Hash = GetHashString(ConvertContactDataToItem(c));
                        result.Add(cmi);
                    }
                    // ArrayList.ToArray with the element type produces a typed array. An empty
                    // address book yields an empty array, not null.
                    clr.List = (ContactMetaInfo[])result.ToArray(typeof(ContactMetaInfo));

                    clr.Message = "Success";
                }
                catch (Exception e)
                {
                    clr.ResultCode = -2;
                    clr.Message = e.Message;
                    clr.Result = false;
                }
            }

            return clr;
        }

        /// <summary>
        /// Request a list of all contacts that we should sync - meta info includes the hash and guid
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all contacts")]
        public ContactListRequest RequestContactList(string AuthUserName, string AuthPassword)
        {
            ContactListRequest clr = new ContactListRequest();
            clr.Message = "";
            clr.ResultCode = 0;
            clr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                clr.ResultCode = -20;
                clr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                clr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                clr.ResultCode = -1;
                clr.Message = "Failed to log in.";
                clr.Result = false;
            }
            else
            {
                try
                {
                    ContactData[] localContacts;
                    ContactGroupData[] localContactGroups;
                    ContactGroupData localParentGroup;

                    // Same as RequestContactListEx, but fixed to the caller's own address book.
                    RemoteWrapper.GetAddressBook(user, user.EmailAddress, out localContacts, out localContactGroups, out localParentGroup);
                    ArrayList result = new ArrayList();
                    foreach (ContactData c in localContacts)
                    {
                        ContactMetaInfo cmi = new ContactMetaInfo();
                        cmi.Guid = c.guid;
                        cmi.Hash = GetHashString(ConvertContactDataToItem(c));
                        result.Add(cmi);
                    }
                    clr.List = (ContactMetaInfo[])result.ToArray(typeof(ContactMetaInfo));

                    clr.Message = "Success";
                }
                catch (Exception e)
                {
                    clr.ResultCode = -2;
                    clr.Message = e.Message;
                    clr.Result = false;
                }
            }

            return clr;
        }

        /// <summary>
        /// Returns a contact from smartermail based on guid.
        /// </summary>
        /// <param name="AuthUserName">The email address or username of the user currently authenticating.</param>
        /// <param name="AuthPassword">The password for authentication.</param>
        /// <param name="guid">Guid of req. contact</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a contact based on guid")]
        public GetContactResult GetContact(string AuthUserName, string AuthPassword, string guid)
        {
            GetContactResult result = new GetContactResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // The stored record is converted once and used for both the export and the
                    // hash. The export trims each value; the hash uses them untrimmed.
                    ContactData cd = RemoteWrapper.GetContactFromAddressBook(user, user.EmailAddress, guid);
                    ContactItem c = ConvertContactDataToItem(cd);
                    result.ExContact = ExContact(c);
                    result.Hash = GetHashString(c);
                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a contact from smartermail based on guid.
        /// </summary>
        /// <param name="AuthUserName">The email address or username of the user currently authenticating.</param>
        /// <param name="AuthPassword">The password for authentication.</param>
        /// <param name="guid">Guid of req. contact</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a contact based on guid")]
        public GetContactResult GetContactEx(string AuthUserName, string AuthPassword, string ownerUsername, string guid)
        {
            GetContactResult result = new GetContactResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Reads from the address book named by ownerUsername; otherwise this is
                    // identical to GetContact.
                    ContactData cd = RemoteWrapper.GetContactFromAddressBook(user, ownerUsername, guid);
                    ContactItem c = ConvertContactDataToItem(cd);
                    result.ExContact = ExContact(c);
                    result.Hash = GetHashString(c);
                    result.Message = "Success";
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        #endregion
        #region Old Contact Stuff

        #region Exportable Contact Utility Methods
        /// <summary>
        /// Builds the wire form of a contact: a list of key names and a matching list of values in
        /// a fixed order. Each value is null-checked, trimmed and Base64-encoded. Every key string
        /// must match a case in UnExContact, or that field is dropped on the way back.
        /// </summary>
        private ExContactItem ExContact(ContactItem item)
        {
            ArrayList keys = new ArrayList();
            ArrayList vals = new ArrayList();

            keys.Add("displayName"); vals.Add(item.displayName);
            keys.Add("email"); vals.Add(item.email);
            keys.Add("title"); vals.Add(item.title);
            keys.Add("firstName"); vals.Add(item.firstName);
            keys.Add("middleName"); vals.Add(item.middleName);
            keys.Add("lastName"); vals.Add(item.lastName);
            keys.Add("suffix"); vals.Add(item.suffix);
            keys.Add("fullName"); vals.Add(item.fullName);
            keys.Add("jobTitle"); vals.Add(item.jobTitle);
            keys.Add("companyName"); vals.Add(item.companyName);
            keys.Add("companyDepartment"); vals.Add(item.companyDepartment);
            keys.Add("companyOffice"); vals.Add(item.companyOffice);
            keys.Add("companyFax"); vals.Add(item.companyFax);
            keys.Add("companyUrl"); vals.Add(item.companyUrl);
            keys.Add("busStreet"); vals.Add(item.busStreet);
            keys.Add("busZip"); vals.Add(item.busZip);
            keys.Add("busCity"); vals.Add(item.busCity);
            keys.Add("busState"); vals.Add(item.busState);
            keys.Add("busCountry"); vals.Add(item.busCountry);
            keys.Add("busPhone"); vals.Add(item.busPhone);
            keys.Add("busIpPhone"); vals.Add(item.busIpPhone);
            keys.Add("busPager"); vals.Add(item.busPager);
            keys.Add("homeStreet"); vals.Add(item.homeStreet);
            keys.Add("homeZip"); vals.Add(item.homeZip);
            keys.Add("homeCity"); vals.Add(item.homeCity);
            keys.Add("homeState"); vals.Add(item.homeState);
            keys.Add("homeCountry"); vals.Add(item.homeCountry);
            keys.Add("homePhone"); vals.Add(item.homePhone);
            keys.Add("homeFax"); vals.Add(item.homeFax);
            keys.Add("mobilePhone"); vals.Add(item.mobilePhone);
            keys.Add("webPage"); vals.Add(item.webPage);
            keys.Add("instantMessenger"); vals.Add(item.instantMessenger);
            keys.Add("birthDay"); vals.Add(item.birthDay);
            keys.Add("additionalInfo"); vals.Add(item.additionalInfo);
            keys.Add("categories"); vals.Add(item.categories);
            keys.Add("guid"); vals.Add(item.guid);

            // Null becomes an empty string before trimming. A missing server field therefore goes
            // out as the encoding of an empty string instead of throwing.
            for (int i = 0; i < vals.Count; i++)
            {
                string temp = (string)vals[i];
                if (temp == null)
                    temp = string.Empty;
                vals[i] = CommonTextConverter.base64Encode(temp.Trim());
            }

            ExContactItem exw = new ExContactItem();
            exw.key = (string[])keys.ToArray(typeof(string));
            exw.val = (string[])vals.ToArray(typeof(string));

            return exw;
        }

        private ContactItem UnExContact(ExContactItem item)
        {
            ContactItem w = new ContactItem();

            // Walks key and val in step. If the client sends fewer values than keys, the loop
            // stops at the last value, and any extra values are never read.
            for (int i = 0; i < item.key.Length; i++)
            {
                if (item.val.Length <= i)
                {
                    break;
                }

                string key = item.key[i];
                // Values arrive Base64-encoded. How malformed input behaves is up to
                // CommonTextConverter.base64Decode, and any exception it raises reaches the
                // caller's catch as ResultCode -2.
                string val = CommonTextConverter.base64Decode(item.val[i]);

                // An empty decoded value is skipped and the field keeps its empty default, so
                // sending an empty value and omitting the key give the same result.
                if (val == string.Empty)
                    continue;

                // Unknown keys fall through the switch and are ignored. A key sent twice keeps its
                // last non-empty value.
                switch (key)
                {
                    case "displayName":
                        w.displayName = val;
                        break;
                    case "email":
                        w.email = val;
                        break;
                    case "title":
                        w.title = val;
                        break;
                    case "firstName":
                        w.firstName = val;
                        break;
                    case "middleName":
                        w.middleName = val;
                        break;
                    case "lastName":
                        w.lastName = val;
                        break;
                    case "suffix":
                        w.suffix = val;
                        break;
                    case "fullName":
                        w.fullName = val;
                        break;
                    case "jobTitle":
                        w.jobTitle = val;
                        break;
                    case "companyName":
                        w.companyName = val;
                        break;
                    case "companyDepartment":
                        w.companyDepartment = val;
                        break;
                    case "companyOffice":
                        w.companyOffice = val;
                        break;
                    case "companyFax":
                        w.companyFax = val;
                        break;
                    case "companyUrl":
                        w.companyUrl = val;
                        break;
                    case "busStreet":
                        w.busStreet = val;
                        break;
                    case "busZip":
                        w.busZip = val;
                        break;
                    case "busCity":
                        w.busCity = val;
                        break;
                    case "busState":
                        w.busState = val;
                        break;
                    case "busCountry":
                        w.busCountry = val;
                        break;
                    case "busPhone":
                        w.busPhone = val;
                        break;
                    case "busIpPhone":
                        w.busIpPhone = val;
                        break;
                    case "busPager":
                        w.busPager = val;
                        break;
                    case "homeStreet":
                        w.homeStreet = val;
                        break;
                    case "homeZip":
                        w.homeZip = val;
                        break;
                    case "homeCity":
                        w.homeCity = val;
                        break;
                    case "homeState":
                        w.homeState = val;
                        break;
                    case "homeCountry":
                        w.homeCountry = val;
                        break;
                    case "homePhone":
                        w.homePhone = val;
                        break;
                    case "homeFax":
                        w.homeFax = val;
                        break;
                    case "mobilePhone":
                        w.mobilePhone = val;
                        break;
                    case "webPage":
                        w.webPage = val;
                        break;
                    case "instantMessenger":
                        w.instantMessenger = val;
                        break;
                    case "birthDay":
                        w.birthDay = val;
                        break;
                    case "additionalInfo":
                        w.additionalInfo = val;
                        break;
                    case "categories":
                        w.categories = val;
                        break;
                    case "guid":
                        w.guid = val;
                        break;
                }
            }

            return w;
        }
        #endregion

        /// <summary>
        /// Converts ContactItem to ContactData
        /// </summary>
        /// <param name="ci"></param>
        /// <returns></returns>
        private ContactData ConvertContactItemToData(ContactItem ci)
        {
            // Maps internal names onto ContactData's, and some names differ: displayName goes to
            // DisplayAs, companyName to company, homeFax to PersonalFax, instantMessenger to im,
            // and birthDay to birthDate. ConvertContactDataToItem mirrors these pairs, and round
            // trips and hashes depend on the two staying in step.
            ContactData cd = new ContactData();
            cd.guid = ci.guid;
            cd.AdditionalInfo = ci.additionalInfo;
            cd.birthDate = ci.birthDay;
            cd.busCity = ci.busCity;
            cd.busCountry = ci.busCountry;
            cd.BusinessIpPhone = ci.busIpPhone;
            cd.BusinessPager = ci.busPager;
            cd.busPhone = ci.busPhone;
            cd.busState = ci.busState;
            cd.busStreet = ci.busStreet;
            cd.busZip = ci.busZip;
            cd.CompanyDepartment = ci.companyDepartment;
            cd.CompanyFax = ci.companyFax;
            cd.company = ci.companyName;
            cd.CompanyOffice = ci.companyOffice;
            cd.CompanyUrl = ci.companyUrl;
            cd.DisplayAs = ci.displayName;
            cd.email = ci.email;
            cd.FirstName = ci.firstName;
            cd.fullName = ci.fullName;
            cd.homeCity = ci.homeCity;
            cd.homeCountry = ci.homeCountry;
            cd.PersonalFax = ci.homeFax;
            cd.homePhone = ci.homePhone;
            cd.homeState = ci.homeState;
            cd.homeStreet = ci.homeStreet;
            cd.homeZip = ci.homeZip;
            cd.im = ci.instantMessenger;
            cd.jobTitle = ci.jobTitle;
            cd.LastName = ci.lastName;
            cd.MiddleName = ci.middleName;
            cd.mobilePhone = ci.mobilePhone;
            cd.Suffix = ci.suffix;
            cd.Title = ci.title;
            cd.webPage = ci.webPage;
            // Split keeps empty entries and spaces, so "Work, ,Home" gives ["Work"," ","Home"].
            // The category merge in AddContact trims the entries and skips the blank one, but the
            // contact itself stores all three.
            cd.categories = ci.categories.Split(new char[] { ',' });
            return cd;
        }

        /// <summary>
        /// Converts ContactData to ContactItem
        /// </summary>
        /// <param name="cd"></param>
        /// <returns></returns>
        private ContactItem ConvertContactDataToItem(ContactData cd)
        {
            // The reverse of ConvertContactItemToData, field for field. Server values are copied
            // as they are, including any nulls, and ExContact later turns those into empty
            // strings.
            ContactItem ci = new ContactItem();
            ci.guid = cd.guid;
            ci.additionalInfo = cd.AdditionalInfo;
            ci.birthDay = cd.birthDate;
            ci.busCity = cd.busCity;
            ci.busCountry = cd.busCountry;
            ci.busIpPhone = cd.BusinessIpPhone;
            ci.busPager = cd.BusinessPager;
            ci.busPhone = cd.busPhone;
            ci.busState = cd.busState;
            ci.busStreet = cd.busStreet;
            ci.busZip = cd.busZip;
            ci.companyDepartment = cd.CompanyDepartment;
            ci.companyFax = cd.CompanyFax;
            ci.companyName = cd.company;
            ci.companyOffice = cd.CompanyOffice;
            ci.companyUrl = cd.CompanyUrl;
            ci.displayName = cd.DisplayAs;
            ci.email = cd.email;
            ci.firstName = cd.FirstName;
            ci.fullName = cd.fullName;
            ci.homeCity = cd.homeCity;
            ci.homeCountry = cd.homeCountry;
            ci.homeFax = cd.PersonalFax;
            ci.homePhone = cd.homePhone;
            ci.homeState = cd.homeState;
            ci.homeStreet = cd.homeStreet;
            ci.homeZip = cd.homeZip;
            ci.instantMessenger = cd.im;
            ci.jobTitle = cd.jobTitle;
            ci.lastName = cd.LastName;
            ci.middleName = cd.MiddleName;
            ci.mobilePhone = cd.mobilePhone;
            ci.suffix = cd.Suffix;
            ci.title = cd.Title;
            ci.webPage = cd.webPage;
            // Rejoins categories with plain commas, so ["Work","Home"] becomes "Work,Home".
            // string.Join throws if the server returns a null array, and the callers report that
            // as ResultCode -2.
            ci.categories = string.Join(",", cd.categories);
            return ci;
        }

        /// <summary>
        /// Get Hash as as string from a contact item.
        /// </summary>
        /// <param name="ci"></param>
        /// <returns></returns>
        private string GetHashString(ContactItem ci)
        {
            //Create a single string to hash, because the hashing algorithm only takes in one string. Not the best way to do it, but its fast.
            StringBuilder sb = new StringBuilder();
            // The hash input is every content field appended with no separators, in a fixed order,
            // with guid excluded. Changing the set or order of fields changes the hash of every
            // contact, so a client holding older hashes would see all contacts as modified.
            sb.Append(ci.displayName);
            sb.Append(ci.email);
            sb.Append(ci.title);
            sb.Append(ci.firstName);
            sb.Append(ci.middleName);
            sb.Append(ci.lastName);
            sb.Append(ci.suffix);
            sb.Append(ci.fullName);
            sb.Append(ci.jobTitle);
            sb.Append(ci.companyName);
            sb.Append(ci.companyDepartment);
            sb.Append(ci.companyOffice);
            sb.Append(ci.companyFax);
            sb.Append(ci.companyUrl);
            sb.Append(ci.busStreet);
            sb.Append(ci.busZip);
            sb.Append(ci.busCity);
            sb.Append(ci.busState);
            sb.Append(ci.busCountry);
            sb.Append(ci.busPhone);
            sb.Append(ci.busIpPhone);
            sb.Append(ci.busPager);
            sb.Append(ci.homeStreet);
            sb.Append(ci.homeZip);
            sb.Append(ci.homeCity);
            sb.Append(ci.homeState);
            sb.Append(ci.homeCountry);
            sb.Append(ci.homePhone);
            sb.Append(ci.homeFax);
            sb.Append(ci.mobilePhone);
            sb.Append(ci.webPage);
            sb.Append(ci.instantMessenger);
            sb.Append(ci.additionalInfo);
            sb.Append(ci.categories);
            // birthDay is already a string, so ToString adds nothing to the text.
            sb.Append(ci.birthDay.ToString());

            // Only the string form of TextHelper.HashString's result is returned, so hashes are
            // compared as text.
            return TextHelper.HashString(sb.ToString()).ToString();
        }

        #endregion
        #region Old Calendar Stuff

        /// <summary>
        /// Returns a calendar based on guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the event</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a calendar based on guid")]
        public GetCalendarResult GetCalendar(string AuthUserName, string AuthPassword, string guid)
        {
            GetCalendarResult result = new GetCalendarResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Loads every calendar entry for the caller and scans for a matching UID, so
                    // the cost grows with the size of the calendar.
                    CalendarData VCalendarData = RemoteWrapper.GetCalendarEvents(user, user.domain, user.userName, "");
                    foreach (CalendarEventData item in VCalendarData.Events)
                    {
                        if (item.UID == guid)
                        {
                            //now build it.
                            VCalendar VCard = VCalendar.Parse(item.Data);
                            Event vc = null;
                            foreach (Event et in VCard.EventList)
                            {
                                if (et.UID == guid)
                                {
                                    vc = et;
                                    // The user is passed so that EventToCalendarItem can apply
                                    // that user's time zone bias to the start and end.
                                    CalendarItem Item = EventToCalendarItem(VCard, vc, user);
                                    result.ExCalendar = ExCalendar(Item);
                                    result.Hash = HashCalendarItem(Item);
                                    result.Message = "Success";

                                    return result;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                    return result;
                }
            }

            // Reached on a failed login or when no event has the guid. In the second case Result
            // is still true, but Message is empty and ExCalendar and Hash are unset.
            return result;
        }

        /// <summary>
        /// Returns a calendar based on guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the event</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a calendar based on guid")]
        public GetCalendarResult GetCalendarEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GetCalendarResult result = new GetCalendarResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Reads the owner's calendar in the caller's own domain, using only the part
                    // of ownerName before '@'. A null ownerName throws here and returns ResultCode
                    // -2.
                    CalendarData VCalendarData = RemoteWrapper.GetCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    foreach (CalendarEventData item in VCalendarData.Events)
                    {
                        if (item.UID == guid)
                        {
                            //now build it.
                            VCalendar VCard = VCalendar.Parse(item.Data);
                            Event vc = null;
                            foreach (Event et in VCard.EventList)
                            {
                                if (et.UID == guid)
                                {
                                    vc = et;
                                    CalendarItem Item = EventToCalendarItem(VCard, vc, user);
                                    result.ExCalendar = ExCalendar(Item);
                                    result.Hash = HashCalendarItem(Item);
                                    result.Message = "Success";

                                    return result;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Request a list of all calendar items that we should sync - meta info includes the hash and guid
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all calendar events")]
        public CalendarListRequest RequestCalendarList(string AuthUserName, string AuthPassword)
        {
            CalendarListRequest clr = new CalendarListRequest();
            clr.Message = "";
            clr.ResultCode = 0;
            clr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                clr.ResultCode = -20;
                clr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                clr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                clr.ResultCode = -1;
                clr.Message = "Failed to log in.";
                clr.Result = false;
            }
            else
            {
                try
                {
                    CalendarData clData = RemoteWrapper.GetCalendarEvents(user, user.domain, user.userName, "");
                    ArrayList result = new ArrayList();
                    // ParseAllEvents is called before ParsedEvents is read, and the loop then
                    // works on the parsed calendars, one per stored entry.
                    clData.ParseAllEvents();
                    foreach (EvbeDex.Standards.Calendaring.VCalendar vCard in clData.ParsedEvents)
                    {
                        foreach (Event evt in vCard.EventList)
                        {
                            CalendarMetaInfo cmi = new CalendarMetaInfo();
                            // Every event goes through EventToCalendarItem before hashing, the
                            // same conversion that GetCalendar and AddCalendar use. A hash
                            // reported here can therefore be compared with theirs.
                            CalendarItem c = EventToCalendarItem(vCard, evt, user);
                            cmi.Guid = c.guid;
                            cmi.Hash = HashCalendarItem(c);
                            result.Add(cmi);
                        }
                    }
                    clr.List = (CalendarMetaInfo[])result.ToArray(typeof(CalendarMetaInfo));
                    clr.Message = "Success";
                }
                catch (Exception e)
                {
                    clr.ResultCode = -2;
                    clr.Message = e.Message;
                    clr.Result = false;
                }
            }

            return clr;
        }

        /// <summary>
        /// Request a list of all calendar items that we should sync - meta info includes the hash and guid
        /// </summary>
        /// <param name="ownerName"></param>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all calendar events")]
        public CalendarListRequest RequestCalendarListEx(string AuthUserName, string AuthPassword, string ownerName)
        {
            CalendarListRequest clr = new CalendarListRequest();
            clr.Message = "";
            clr.ResultCode = 0;
            clr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                clr.ResultCode = -20;
                clr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                clr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                clr.ResultCode = -1;
                clr.Message = "Failed to log in.";
                clr.Result = false;
            }
            else
            {
                CalendarData clData = null;
                try
                {
                    // A null ownerName becomes empty, so the split below yields a single empty
                    // name instead of throwing.
                    if (ownerName == null)
                        ownerName = string.Empty;
                    clData = RemoteWrapper.GetCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    // A null calendar is turned into an exception so that the failure reaches the
                    // catch with its own message.
                    if (clData == null)
                        throw new Exception("unable to retrieve calendardata");
                    ArrayList result = new ArrayList();
                    clData.ParseAllEvents();
                    foreach (EvbeDex.Standards.Calendaring.VCalendar vCard in clData.ParsedEvents)
                    {
                        // Errors inside one parsed calendar are swallowed, so a bad entry loses
                        // only its remaining events. Events already added from it stay in the
                        // list, and the call still reports success.
                        try
                        {
                            foreach (Event evt in vCard.EventList)
                            {
                                CalendarMetaInfo cmi = new CalendarMetaInfo();
                                CalendarItem c = EventToCalendarItem(vCard, evt, user);
                                cmi.Guid = c.guid;
                                cmi.Hash = HashCalendarItem(c);
                                result.Add(cmi);
                            }
                        }
                        catch
                        {
                        }
                    }
                    clr.List = (CalendarMetaInfo[])result.ToArray(typeof(CalendarMetaInfo));
                    clr.Message = "Success";
                }
                catch (Exception e)
                {
                    clr.ResultCode = -2;
                    clr.Message = e.Message;
                    clr.Result = false;
                }
            }

            return clr;
        }

        /// <summary>
        /// Deletes a calendar item from SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the calendar event</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a calendar from smartermail")]
        public GenericResult DeleteCalendar(string AuthUserName, string AuthPassword, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    CalendarData VCalendarData = RemoteWrapper.GetCalendarEvents(user, user.domain, user.userName, "");
                    // Stays 0 if no entry matches the guid.
                    int version = 0;
                    foreach (CalendarEventData item in VCalendarData.Events)
                    {
                        // Removes only the first entry with the guid and leaves the loop at once,
                        // so enumeration never resumes over the changed collection. The entry's
                        // DataVersion is still read after removal, since the object remains in
                        // hand.
                        if (item.UID == guid)
                        {
                            VCalendarData.Events.Remove(item);
                            version = item.DataVersion;
                            break;
                        }
                    }

                    // The cache key is user@domain--guid, lower-cased, with the domain trimmed.
                    // For example, user "User1", domain " Dom " and guid "AB12" give
                    // "user1@dom--ab12". AddCalendar builds the same key, so a delete followed by
                    // an add of the same guid continues the version: a deleted version 4 is
                    // re-added as 5.
                    string cacheItemID = user.userName.ToLowerInvariant() + "@" + user.domain.Trim().ToLowerInvariant() + "--" + guid.ToLowerInvariant();
                    // The entry lives for 30 seconds. An add that comes later finds no cached
                    // version and leaves DataVersion at its default.
                    UserCache.CacheItem(cacheItemID, version, new TimeSpan(0, 0, 30));
                    // The whole calendar collection, minus the removed entry, is written back. An
                    // unknown guid still caches version 0 and rewrites the calendar unchanged.
                    RemoteWrapper.UpdateCalendarEvents(user, user.domain, user.userName, "", VCalendarData);

                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes a calendar item from SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the calendar event</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a calendar from smartermail")]
        public GenericResult DeleteCalendarEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    // The entry is removed from the loaded copy before the permission check, and
                    // nothing is saved unless that check passes.
                    CalendarData VCalendarData = RemoteWrapper.GetCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    int version = 0;
                    foreach (CalendarEventData item in VCalendarData.Events)
                    {
                        if (item.UID == guid)
                        {
                            VCalendarData.Events.Remove(item);
                            version = item.DataVersion;
                            break;
                        }
                    }

                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Calendar);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        // Only a calendar share with ShareAccess.Delete allows the delete to be
                        // saved.
                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.UpdateCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "", VCalendarData);

                        //added this if someone updates the appointment after this it wont just give 0 as the version
                        string cacheItemID = ownerName.Split(new char[] { '@' })[0].Trim().ToLowerInvariant() + "@" + user.domain.Trim().ToLowerInvariant() + "--" + guid.ToLowerInvariant();
                        UserCache.CacheItem(cacheItemID, version, new TimeSpan(0, 0, 30));
                    }
                    else
                        throw new Exception("Cannot access a read only folder");

                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a calendar item to SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="item">the calendar event item to be added</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a calendar to SmarterMail")]
        public AddCalendarResult AddCalendar(string AuthUserName, string AuthPassword, ExCalendarItem item)
        {
            AddCalendarResult result = new AddCalendarResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Loads the caller's full calendar, because an addition is stored by rewriting
                    // the whole collection.
                    CalendarData calData = RemoteWrapper.GetCalendarEvents(user, user.domain, user.userName, "");

                    // The new event is wrapped in its own VCalendar with method Publish, then
                    // stored as one entry's Data text keyed by the event guid.
                    VCalendar cal = new VCalendar();

                    cal.Method = MethodTypes.Publish;
                    CalendarEventData ced = new CalendarEventData();

                    CalendarItem ci = UnExCalendar(item);

                    // ConvertCalendarItemToData parses the dates and builds the recurrence rule,
                    // the attendees and a display alarm. Start or end dates that cannot be parsed
                    // fall back to the current time.
                    Event evt = ConvertCalendarItemToData(ci, user);
                    cal.EventList.Add(evt);

                    ced.Data = cal.ToString();
                    ced.UID = ci.guid;

                    string cacheItemID = user.userName.ToLowerInvariant() + "@" + user.domain.Trim().ToLowerInvariant() + "--" + ci.guid.ToLowerInvariant();
                    // A version cached by a delete of the same guid within the last 30 seconds is
                    // raised by one. Otherwise DataVersion keeps whatever a new CalendarEventData
                    // starts with.
                    object cachedItem = UserCache.GetCachedItem(cacheItemID);
                    if (cachedItem != null)
                        ced.DataVersion = ((int)cachedItem) + 1;

                    // The entry is appended to the loaded list. UpdateCalendarEvents below writes
                    // the whole list back after categories are merged.
                    calData.Events.Add(ced);

                    //add categories
                    Hashtable categoryHash = new Hashtable();
                    string[] existingCategories = RemoteWrapper.GetUsersCategories(user, user.EmailAddress);
                    foreach (string s in existingCategories)
                    {
                        categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                    }

                    bool categoriesChanged = false;
                    string ciCategories = ci.categories;
                    // Calendar categories are a plain comma string, split here only for the merge;
                    // the event itself keeps the original string.
                    foreach (string s in ciCategories.Split(','))
                    {
                        if (s.Trim().Length >= 1 && !categoryHash.ContainsKey(s.Trim().ToLowerInvariant()))
                        {
                            categoriesChanged = true;
                            categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                        }
                    }

                    if (categoriesChanged)
                    {
                        ArrayList strList = new ArrayList(categoryHash.Values);
                        RemoteWrapper.SetUsersCategories(user, user.EmailAddress, (string[])strList.ToArray(typeof(string)));
                    }

                    RemoteWrapper.UpdateCalendarEvents(user, user.domain, user.userName, "", calData);

                    // The hash comes from converting the built event back with
                    // EventToCalendarItem, not from the request item. It therefore follows the
                    // same path as list and get requests, including the time zone adjustment.
                    result.Hash = HashCalendarItem(EventToCalendarItem(cal, evt, user));
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a calendar item to SmarterMail
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="item">the calendar event item to be added</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a calendar to SmarterMail")]
        public AddCalendarResult AddCalendarEx(string AuthUserName, string AuthPassword, string ownerName, ExCalendarItem item)
        {
            AddCalendarResult result = new AddCalendarResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Loads the owner's calendar from the caller's domain, by the name before '@'.
                    // A null ownerName throws and returns ResultCode -2.
                    CalendarData calData = RemoteWrapper.GetCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");

                    VCalendar cal = new VCalendar();

                    cal.Method = MethodTypes.Publish;
                    CalendarEventData ced = new CalendarEventData();

                    CalendarItem ci = UnExCalendar(item);

                    Event evt = ConvertCalendarItemToData(ci, user);
                    cal.EventList.Add(evt);

                    ced.Data = cal.ToString();
                    ced.UID = ci.guid;

                    // Uses the same key form as DeleteCalendarEx, built from the owner's name
                    // part, so a shared delete and re-add also carry the version forward.
                    string cacheItemID = ownerName.Split(new char[] { '@' })[0].Trim().ToLowerInvariant() + "@" + user.domain.Trim().ToLowerInvariant() + "--" + ci.guid.ToLowerInvariant();
                    object cachedItem = UserCache.GetCachedItem(cacheItemID);
                    if (cachedItem != null)
                        ced.DataVersion = ((int)cachedItem) + 1;

                    // No category merge runs on this path. The owner's calendar is saved only
                    // after the share check passes.
                    calData.Events.Add(ced);

                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Calendar);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.UpdateCalendarEvents(user, user.domain, ownerName.Split(new char[] { '@' })[0], "", calData);
                    }
                    else
                        throw new Exception("Cannot add to a read only folder");

                    result.Hash = HashCalendarItem(EventToCalendarItem(cal, evt, user));
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts an item of type VCalendar.Event to type CalendarItem.
        /// </summary>
        /// <param name="vc">The VCalendar object that the event was found in.</param>
        /// <param name="evt">The event that is to be converted.</param>
        /// <returns>The object of type CalendarItem obtained from converting the data from the Event item.</returns>
        private CalendarItem EventToCalendarItem(VCalendar vc, Event evt, UserData USER)
        {
            // Flattens one parsed event into the CalendarItem shape the client exchanges. Dates
            // become invariant-culture strings, the recurrence rule becomes flags and a weekday
            // bitmask, attendees lose their MAILTO prefix, and the first relative alarm becomes a
            // reminder in minutes. This output feeds both the export and the hash, so any change
            // here changes every calendar hash.
            CalendarItem ci = new CalendarItem();
            ci.description = evt.Description;
            // The bias is looked up for the end date here and separately for the start date below,
            // so each end uses the bias for its own date. Each date is adjusted through the
            // VCalendar with that bias, then the bias is subtracted before formatting.
            TimeSpan bias = UserInformation.GetUserTimeZoneBias(USER, evt.DateEnd.Date);
            ci.endDate = vc.Adjust(evt.DateEnd, bias).Subtract(bias).ToString(CultureInfo.InvariantCulture);
            ci.guid = evt.UID;
            ci.location = evt.Location;
            TimeSpan bias2 = UserInformation.GetUserTimeZoneBias(USER, evt.DateStart.Date);
            ci.startDate = vc.Adjust(evt.DateStart, bias2).Subtract(bias2).ToString(CultureInfo.InvariantCulture);
            ci.subject = evt.Summary;
            ci.categories = evt.Categories;
            // At most one of daily, weekly, monthly and yearly can be true, since each compares
            // the same Frequency. Any other frequency leaves all four false while recurring is
            // still true.
            ci.recurring = ((evt.RRule.Frequency != RecurringRule.FrequencyTypes.None) ? true : false);
            ci.daily = ((evt.RRule.Frequency == RecurringRule.FrequencyTypes.Daily) ? true : false);
            ci.weekly = ((evt.RRule.Frequency == RecurringRule.FrequencyTypes.Weekly) ? true : false);
            ci.monthly = ((evt.RRule.Frequency == RecurringRule.FrequencyTypes.Monthly) ? true : false);
            ci.yearly = ((evt.RRule.Frequency == RecurringRule.FrequencyTypes.Yearly) ? true : false);
            ci.occurrences = evt.RRule.Count;
            // Only the first month day and the first SetPos value are kept; further values in the
            // rule are dropped, and 0 stands for none.
            ci.dayofmonth = ((evt.RRule.MonthDays != null && evt.RRule.MonthDays.Length > 0) ? evt.RRule.MonthDays[0] : 0);
            ci.setpos = ((evt.RRule.SetPos != null && evt.RRule.SetPos.Length > 0) ? evt.RRule.SetPos[0] : 0);
            // Weekday bitmask: Sunday 1, Monday 2, Tuesday 4, Wednesday 8, Thursday 16, Friday 32,
            // Saturday 64. For example, Monday, Wednesday and Friday give 2 | 8 | 32 = 42.
            ci.daysofweek = 0;
            if (evt.RRule.Days != null)
            {
                foreach (System.DayOfWeek day in evt.RRule.Days)
                {
                    switch (day)
                    {
                        case DayOfWeek.Sunday:
                            ci.daysofweek |= 1;
                            break;
                        case DayOfWeek.Monday:
                            ci.daysofweek |= 2;
                            break;
                        case DayOfWeek.Tuesday:
                            ci.daysofweek |= 4;
                            break;
                        case DayOfWeek.Wednesday:
                            ci.daysofweek |= 8;
                            break;
                        case DayOfWeek.Thursday:
                            ci.daysofweek |= 16;
                            break;
                        case DayOfWeek.Friday:
                            ci.daysofweek |= 32;
                            break;
                        case DayOfWeek.Saturday:
                            ci.daysofweek |= 64;
                            break;
                    }
                }
            }
            // XthDays add their weekdays to the same mask. nthday takes each XthDay's Occurence in
            // turn and ends with the last one's. For example, second Tuesday plus second Thursday
            // gives daysofweek 4 | 16 = 20 and nthday 2.
            if (evt.RRule.XthDays != null)
            {
                foreach (XthDay xday in evt.RRule.XthDays)
                {
                    switch (xday.Day)
                    {
                        case DayOfWeek.Sunday:
                            ci.daysofweek |= 1;
                            break;
                        case DayOfWeek.Monday:
                            ci.daysofweek |= 2;
                            break;
                        case DayOfWeek.Tuesday:
                            ci.daysofweek |= 4;
                            break;
                        case DayOfWeek.Wednesday:
                            ci.daysofweek |= 8;
                            break;
                        case DayOfWeek.Thursday:
                            ci.daysofweek |= 16;
                            break;
                        case DayOfWeek.Friday:
                            ci.daysofweek |= 32;
                            break;
                        case DayOfWeek.Saturday:
                            ci.daysofweek |= 64;
                            break;
                    }
                    ci.nthday = xday.Occurence;
                    if (ci.yearly)
                    {
                        // For yearly rules, monthyear is the first month listed in the rule, or 1
                        // when the rule lists none.
                        ci.monthyear = ((evt.RRule.Months != null && evt.RRule.Months.Length > 0) ? evt.RRule.Months[0] : 1);
                    }
                }
            }

            // Excluded dates are formatted from their Date values in invariant culture, with no
            // time zone adjustment.
            ArrayList from = new ArrayList();
            foreach (DateTimeZone dtz in evt.ExcludedDates)
            {
                from.Add(dtz.Date.ToString(CultureInfo.InvariantCulture));
            }
            ci.exludeddates = (string[])from.ToArray(typeof(string));

            // A negative interval becomes 1; zero is passed through unchanged.
            ci.interval = evt.RRule.Interval;
            if (ci.interval < 0)
                ci.interval = 1;
            // until is always filled, even for rules that end by count or never end, so it carries
            // whatever default value Until holds.
            ci.until = evt.RRule.Until.ToString(CultureInfo.InvariantCulture);

            // The array is sized from AttendeeList.Count and filled in enumeration order, so
            // invitee order in the export follows the event's attendee order.
            ci.invities = new string[evt.AttendeeList.Count];
            int i = 0;
            foreach (Attendee attendee in evt.AttendeeList)
            {
                // The MAILTO: prefix is detected case-insensitively and its seven characters are
                // removed, so "mailto:x@y" becomes "x@y". Addresses without the prefix pass
                // through unchanged.
                ci.invities[i++] = ((attendee.Address.ToUpperInvariant().StartsWith("MAILTO:")) ? attendee.Address.Substring(7) : attendee.Address);
            }

            // Only the first alarm is read. A relative trigger before the start is negative, so
            // negating it gives positive minutes: a trigger of minus 15 minutes becomes reminder
            // 15. An absolute trigger leaves 0.
            Alarm al = evt.AlarmList[0];
            ci.reminder = 0;
            if (al != null && !al.Trigger.UseAbsolute)
            {
                ci.reminder = (int)al.Trigger.Relative.Negate().TotalMinutes;
            }
            return ci;
        }

        /// <summary>
        /// Converts an item of type CalendarItem to type VCalendar.Event.
        /// </summary>
        /// <param name="ci">The object of type CalendarItem that contains the data that will be converted.</param>
        /// <returns>An item of type VCalendar.Event containing the data from the CalendarItem.</returns>
        private Event ConvertCalendarItemToData(CalendarItem ci, UserData USER)
        {
            // Works in the opposite direction to EventToCalendarItem. Flags go back to a
            // frequency, the bitmask back to weekdays, minutes back to an alarm trigger, and text
            // dates back to DateTimeZone values.
            Event evt = new Event();

            // Recurrence fields are applied only when recurring is true. A non-recurring item
            // leaves the rule at its defaults, apart from the yearly month set further down.
            if (ci.recurring)
            {
                evt.RRule.WeekStart = System.DayOfWeek.Sunday;
                // until is parsed with the invariant culture first, then with the server culture.
                // If both fail, the rule gets no Until value.
                if (ci.until != null && ci.until.Length > 0)
                {
                    try
                    {
                        evt.RRule.Until = DateTime.Parse(ci.until, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        try
                        {
                            evt.RRule.Until = DateTime.Parse(ci.until);
                        }
                        catch
                        {
                        }
                    }
                }
                evt.RRule.Count = ci.occurrences;
                // A negative interval becomes 1 here too, matching the read side.
                if (ci.interval < 0)
                    ci.interval = 1;
                evt.RRule.Interval = ci.interval;
                // The flags are tested in order, and each true one overwrites Frequency, so when
                // several are set the last one wins: daily and yearly together give Yearly.
                if (ci.daily)
                {
                    evt.RRule.Frequency = RecurringRule.FrequencyTypes.Daily;
                }
                if (ci.weekly)
                {
                    evt.RRule.Frequency = RecurringRule.FrequencyTypes.Weekly;
                }
                if (ci.monthly)
                {
                    evt.RRule.Frequency = RecurringRule.FrequencyTypes.Monthly;
                }
                if (ci.yearly)
                {
                    evt.RRule.Frequency = RecurringRule.FrequencyTypes.Yearly;
                }
                // Month day and SetPos are written only when positive, so the 0 that
                // EventToCalendarItem uses for none means not set.
                if (ci.dayofmonth > 0)
                {
                    evt.RRule.SetMonthDays(new int[] { ci.dayofmonth });
                }
                if (ci.setpos > 0)
                {
                    evt.RRule.SetSetPos(new int[] { ci.setpos });
                }
                // With a non-zero nthday, each weekday bit becomes an XthDay with that occurrence,
                // so daysofweek 4 with nthday 2 gives the second Tuesday. Negative nthday values
                // pass through as well, since only zero is excluded.
                if (ci.nthday != 0)
                {
                    ArrayList arrayList = new ArrayList();
                    if ((ci.daysofweek & 1) == 1)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Sunday, ci.nthday));
                    }
                    if ((ci.daysofweek & 2) == 2)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Monday, ci.nthday));
                    }
                    if ((ci.daysofweek & 4) == 4)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Tuesday, ci.nthday));
                    }
                    if ((ci.daysofweek & 8) == 8)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Wednesday, ci.nthday));
                    }
                    if ((ci.daysofweek & 16) == 16)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Thursday, ci.nthday));
                    }
                    if ((ci.daysofweek & 32) == 32)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Friday, ci.nthday));
                    }
                    if ((ci.daysofweek & 64) == 64)
                    {
                        arrayList.Add(new XthDay(DayOfWeek.Saturday, ci.nthday));
                    }
                    evt.RRule.XthDays = (XthDay[])arrayList.ToArray(typeof(XthDay));
                }
                // The same bits also fill the plain Days list whenever the mask is positive. An
                // nthday rule therefore carries its weekdays in both XthDays and Days.
                if (ci.daysofweek > 0)
                {
                    ArrayList arrayList2 = new ArrayList();
                    if ((ci.daysofweek & 1) == 1)
                    {
                        arrayList2.Add(System.DayOfWeek.Sunday);
                    }
                    if ((ci.daysofweek & 2) == 2)
                    {
                        arrayList2.Add(System.DayOfWeek.Monday);
                    }
                    if ((ci.daysofweek & 4) == 4)
                    {
                        arrayList2.Add(System.DayOfWeek.Tuesday);
                    }
                    if ((ci.daysofweek & 8) == 8)
                    {
                        arrayList2.Add(System.DayOfWeek.Wednesday);
                    }
                    if ((ci.daysofweek & 16) == 16)
                    {
                        arrayList2.Add(System.DayOfWeek.Thursday);
                    }
                    if ((ci.daysofweek & 32) == 32)
                    {
                        arrayList2.Add(System.DayOfWeek.Friday);
                    }
                    if ((ci.daysofweek & 64) == 64)
                    {
                        arrayList2.Add(System.DayOfWeek.Saturday);
                    }
                    evt.RRule.Days = (DayOfWeek[])arrayList2.ToArray(typeof(DayOfWeek));
                }
            }
            // This test sits outside the recurring block, so a yearly flag sets the month list
            // even on a non-recurring item. A monthyear of 0 is passed as it is.
            if (ci.yearly)
            {
                evt.RRule.SetMonths(new int[] { ci.monthyear });
            }
            ArrayList arrayList3 = new ArrayList();
            foreach (string dt in ci.exludeddates)
            {
                // An excluded date that parses in neither culture is stored as DateTime.MaxValue
                // rather than skipped. All excluded dates are tagged UTC.
                DateTime dateTime = DateTime.MaxValue;
                try
                {
                    dateTime = DateTime.Parse(dt, CultureInfo.InvariantCulture);
                }
                catch
                {
                    try
                    {
                        dateTime = DateTime.Parse(dt);
                    }
                    catch
                    {
                    }
                }
                arrayList3.Add(new DateTimeZone(dateTime, "UTC"));
            }
            evt.ExcludedDates = (DateTimeZone[])arrayList3.ToArray(typeof(DateTimeZone));

            evt.Categories = ci.categories;
            evt.Description = ci.description;
            evt.UID = ci.guid;
            evt.Location = ci.location;

            // Start and end each try the invariant culture, then the server culture, then fall
            // back to DateTime.Now. A bad date never throws; it becomes the current time.
            DateTime start;
            try
            {
                start = DateTime.Parse(ci.startDate, CultureInfo.InvariantCulture);
            }
            catch
            {
                try
                {
                    start = DateTime.Parse(ci.startDate);
                }
                catch
                {
                    start = DateTime.Now;
                }
            }
            DateTime end;
            try
            {
                end = DateTime.Parse(ci.endDate, CultureInfo.InvariantCulture);
            }
            catch
            {
                try
                {
                    end = DateTime.Parse(ci.endDate);
                }
                catch
                {
                    end = DateTime.Now;
                }
            }


            //Process allDay Event
            TimeSpan span = end.Subtract(start);
            // An event counts as all-day when the span is within 0.1 hour of 24 hours and the
            // start, shifted by the user's bias, lands within one second of midnight. For example,
            // with a bias of minus five hours, a start of 05:00 lasting 24 hours shifts to 00:00
            // and is stored as a LOCAL all-day event; anything else is stored as UTC.
            if (Math.Abs((span.TotalHours - 24)) < 0.1 && start.Add(UserInformation.GetUserTimeZoneBias(USER, start)).TimeOfDay.TotalSeconds < 1)
            {
                // For all-day events, each end is shifted by the bias looked up for its own moment
                // and tagged LOCAL, so both are stored as local wall-clock times.
                evt.DateStart = new DateTimeZone(start.Add(UserInformation.GetUserTimeZoneBias(USER, start)), "LOCAL");
                evt.DateEnd = new DateTimeZone(end.Add(UserInformation.GetUserTimeZoneBias(USER, end)), "LOCAL");
            }
            else
            {
                // Timed events keep the parsed values unchanged and are tagged UTC, so the times
                // the client sends are stored as UTC.
                evt.DateEnd = new DateTimeZone(end, "UTC");
                evt.DateStart = new DateTimeZone(start, "UTC");
            }

            evt.Summary = ci.subject;

            foreach (string strin in ci.invities)
            {
                // Invitees are added as required participants with an empty name. The prefix check
                // here is case-sensitive: only an exact "MAILTO:" is kept as it is, and anything
                // else gets the prefix added.
                evt.AttendeeList.Add(new Attendee("", RoleTypes.RequiredParticipant, ((strin.StartsWith("MAILTO:")) ? strin : "MAILTO:" + strin)));

            }
            Alarm al = new Alarm();
            // The constructor takes days, hours, minutes, seconds and milliseconds, with the
            // reminder negated in the minutes slot. Reminder 15 gives a trigger 15 minutes before
            // the start, which EventToCalendarItem reads back as 15. An alarm is added even when
            // the reminder is 0.
            al.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, 0, -ci.reminder, 0, 0), false);
            al.Action = "DISPLAY";
            al.Summary = ci.subject;
            al.Description = ci.subject;

            evt.AlarmList.Add(al);

            return evt;
        }

        /// <summary>
        /// Generates hash from the properties of a CalendarItem.
        /// </summary>
        /// <param name="ci">The CalendarItem that is to be hashed.</param>
        /// <returns>A hashvalue as a string.</returns>
        private string HashCalendarItem(CalendarItem ci)
        {
            //Create a single string to hash, because the hashing algorithm only takes in one string. Not the best way to do it, but its fast.
            StringBuilder sb = new StringBuilder();
            // The hash input concatenates content and recurrence fields, with bools as "True" or
            // "False" and numbers in default formatting. guid, until, occurrences and excluded
            // dates are not part of it, so changes to those alone leave the hash unchanged.
            sb.Append(ci.description);
            sb.Append(ci.endDate);
            sb.Append(ci.location);
            sb.Append(ci.reminder);
            sb.Append(ci.startDate);
            sb.Append(ci.subject);
            sb.Append(ci.daily);
            sb.Append(ci.dayofmonth);
            sb.Append(ci.daysofweek);
            sb.Append(ci.interval);
            sb.Append(ci.monthly);
            sb.Append(ci.monthyear);
            sb.Append(ci.nthday);
            sb.Append(ci.recurring);
            sb.Append(ci.setpos);
            sb.Append(ci.weekly);
            sb.Append(ci.yearly);
            sb.Append(ci.categories);
            // Invitees are joined with semicolons, so their order affects the hash. String.Join
            // throws on a null array, but EventToCalendarItem and UnExCalendar always create one.
            sb.Append(String.Join(";", ci.invities));

            return TextHelper.HashString(sb.ToString()).ToString();
        }

        /// <summary>
        /// Converts an item of type CalendarItem to type ExCalendarItem for exporting.
        /// </summary>
        /// <param name="item">The item that is to be converted.</param>
        /// <returns>An item of type ExCalendarItem containing the data from the CalendarItem.</returns>
        private ExCalendarItem ExCalendar(CalendarItem item)
        {
            // Writes the fixed text fields, then one key per invitee and per excluded date, then
            // the recurrence numbers and flags as text. UnExCalendar parses these back, so bools
            // stay in bool.ToString form and numbers in plain integer form.
            ArrayList key = new ArrayList();
            ArrayList val = new ArrayList();

            key.Add("subject"); val.Add(item.subject);
            key.Add("location"); val.Add(item.location);
            key.Add("description"); val.Add(item.description);
            key.Add("startDate"); val.Add(item.startDate);
            key.Add("endDate"); val.Add(item.endDate);
            // Repeated keys carry list values; an event with two attendees produces two "invities"
            // entries in a row.
            foreach (string str in item.invities)
            {
                key.Add("invities"); val.Add(str);
            }
            foreach (string str in item.exludeddates)
            {
                key.Add("exludeddates"); val.Add(str);
            }
            // Numbers and flags go out as text, such as reminder 15 as "15" and recurring as
            // "True", before the shared Base64 step.
            key.Add("reminder"); val.Add(item.reminder.ToString());
            key.Add("guid"); val.Add(item.guid);
            key.Add("recurring"); val.Add(item.recurring.ToString());
            key.Add("daily"); val.Add(item.daily.ToString());
            key.Add("weekly"); val.Add(item.weekly.ToString());
            key.Add("monthly"); val.Add(item.monthly.ToString());
            key.Add("yearly"); val.Add(item.yearly.ToString());
            key.Add("monthyear"); val.Add(item.monthyear.ToString());
            key.Add("interval"); val.Add(item.interval.ToString());
            key.Add("occurrences"); val.Add(item.occurrences.ToString());
            key.Add("dayofmonth"); val.Add(item.dayofmonth.ToString());
            key.Add("daysofweek"); val.Add(item.daysofweek.ToString());
            key.Add("nthday"); val.Add(item.nthday.ToString());
            key.Add("setpos"); val.Add(item.setpos.ToString());
            key.Add("until"); val.Add(item.until);
            key.Add("categories"); val.Add(item.categories);

            // Values are trimmed before encoding. Leading or trailing spaces in a subject or
            // description therefore do not reach the client, while HashCalendarItem hashes the
            // untrimmed values.
            for (int i = 0; i < val.Count; i++)
            {
                string temp = (string)val[i];
                if (temp == null)
                    temp = string.Empty;
                val[i] = CommonTextConverter.base64Encode(temp.Trim());
            }

            ExCalendarItem exw = new ExCalendarItem();
            exw.key = (string[])key.ToArray(typeof(string));
            exw.val = (string[])val.ToArray(typeof(string));

            return exw;
        }

        /// <summary>
        /// Converts an item of type ExCalendarItem to type CalendarItem.
        /// </summary>
        /// <param name="item">The item that is to be converted.</param>
        /// <returns>An item of type CalendarItem containing the data from the ExCalendarItem.</returns>
        private CalendarItem UnExCalendar(ExCalendarItem item)
        {
            CalendarItem w = new CalendarItem();
            // Repeated list keys are gathered here and turned into arrays at the end, so their
            // order follows the order in the request.
            ArrayList eD = new ArrayList();
            ArrayList i = new ArrayList();

            for (int loop = 0; loop < item.key.Length; loop++)
            {
                if (item.val.Length <= loop)
                {
                    break;
                }

                string key = item.key[loop];
                string val = CommonTextConverter.base64Decode(item.val[loop]);

                // Empty values are skipped, so numeric fields sent empty keep 0 and flags keep
                // false.
                if (val == string.Empty)
                    continue;

                switch (key)
                {
                    case "subject":
                        w.subject = val;
                        break;
                    case "location":
                        w.location = val;
                        break;
                    case "description":
                        w.description = val;
                        break;
                    case "startDate":
                        w.startDate = val;
                        break;
                    case "endDate":
                        w.endDate = val;
                        break;
                    case "invities":
                        i.Add(val);
                        break;
                    case "exludeddates":
                        eD.Add(val);
                        break;
                    case "reminder":
                        // int.Parse and bool.Parse throw on malformed text such as "15 min" or
                        // "yes". The exception ends the conversion, and the calling add method
                        // reports ResultCode -2. bool.Parse accepts "True" or "false" in any
                        // letter case.
                        w.reminder = int.Parse(val);
                        break;
                    case "guid":
                        w.guid = val;
                        break;
                    case "recurring":
                        w.recurring = bool.Parse(val);
                        break;
                    case "daily":
                        w.daily = bool.Parse(val);
                        break;
                    case "weekly":
                        w.weekly = bool.Parse(val);
                        break;
                    case "monthly":
                        w.monthly = bool.Parse(val);
                        break;
                    case "yearly":
                        w.yearly = bool.Parse(val);
                        break;
                    case "until":
                        w.until = val;
                        break;
                    case "monthyear":
                        w.monthyear = int.Parse(val);
                        break;
                    case "interval":
                        w.interval = int.Parse(val);
                        break;
                    case "occurrences":
                        w.occurrences = int.Parse(val);
                        break;
                    case "dayofmonth":
                        w.dayofmonth = int.Parse(val);
                        break;
                    case "daysofweek":
                        w.daysofweek = int.Parse(val);
                        break;
                    case "nthday":
                        w.nthday = int.Parse(val);
                        break;
                    case "setpos":
                        w.setpos = int.Parse(val);
                        break;
                    case "categories":
                        w.categories = val;
                        break;
                }
            }
            // Both arrays are always created, even when empty, so later loops over them and
            // String.Join never receive null.
            w.invities = (string[])i.ToArray(typeof(string));
            w.exludeddates = (string[])eD.ToArray(typeof(string));
            return w;
        }
        #endregion
        #region old task stuff

        /// <summary>
        /// Deletes a task from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the event</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a task from smartermail")]
        public GenericResult DeleteTask(string AuthUserName, string AuthPassword, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    // Loads the whole task collection, drops the first entry with the guid and
                    // writes the collection back. An unknown guid writes it back unchanged.
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, user.userName, "");
                    foreach (TaskEventData item in TaskData.Events)
                    {
                        if (item.UID == guid)
                        {
                            TaskData.Events.Remove(item);
                            break;
                        }
                    }

                    // On success Message is left empty rather than set to "Success"; Result being
                    // true marks the success.
                    RemoteWrapper.UpdateTasks(user, user.domain, user.userName, "", TaskData);

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes a task from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the task owner</param>
        /// <param name="guid">guid of the event</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a task from smartermail")]
        public GenericResult DeleteTaskEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {

                try
                {
                    // The owner's tasks are loaded from the caller's domain by the name before
                    // '@'. The entry is removed in memory first and saved only after the share
                    // check.
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    foreach (TaskEventData item in TaskData.Events)
                    {
                        if (item.UID == guid)
                        {
                            TaskData.Events.Remove(item);
                            break;
                        }
                    }


                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Task);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        // Only a task share with Delete access permits the save.
                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.UpdateTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "", TaskData);
                    }
                    else
                        throw new Exception("Cannot access a read only folder");

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a task to SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="item">The task item that is to be added.</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a task to SmarterMail")]
        public AddTaskResult AddTask(string AuthUserName, string AuthPassword, ExTaskItem item)
        {
            AddTaskResult result = new AddTaskResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, user.userName, "");

                    // As with calendar adds, the task is wrapped in its own Publish VCalendar,
                    // serialized into one entry's Data and keyed by its guid.
                    VCalendar cal = new VCalendar();
                    cal.Method = MethodTypes.Publish;
                    TaskEventData ted = new TaskEventData();

                    TaskItem TaskItem = UnExTask(item);
                    // ConvertTaskItemToData parses priority and percent complete with int.Parse. A
                    // request that omits either leaves it empty, which throws and returns
                    // ResultCode -2.
                    Todo todo = ConvertTaskItemToData(TaskItem);
                    cal.TodoList.Add(todo);

                    ted.Data = cal.ToString();
                    ted.UID = TaskItem.guid;
                    TaskData.Events.Add(ted);

                    // The request is decoded a second time only to read its categories for the
                    // merge; the result matches the first decode.
                    TaskItem t = UnExTask(item);
                    Hashtable categoryHash = new Hashtable();
                    string[] existingCategories = RemoteWrapper.GetUsersCategories(user, user.EmailAddress);
                    foreach (string s in existingCategories)
                    {
                        categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                    }

                    bool categoriesChanged = false;
                    string itemCategories = t.categories;
                    foreach (string s in itemCategories.Split(','))
                    {
                        if (s.Trim().Length >= 1 && !categoryHash.ContainsKey(s.Trim().ToLowerInvariant()))
                        {
                            categoriesChanged = true;
                            categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                        }
                    }

                    if (categoriesChanged)
                    {
                        ArrayList strList = new ArrayList(categoryHash.Values);
                        RemoteWrapper.SetUsersCategories(user, user.EmailAddress, (string[])strList.ToArray(typeof(string)));
                    }

                    RemoteWrapper.UpdateTasks(user, user.domain, user.userName, "", TaskData);

                    result.Hash = GetHashString(TaskItem);
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a task to SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the task owner</param>
        /// <param name="item">The task item that is to be added.</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a task to SmarterMail")]
        public AddTaskResult AddTaskEx(string AuthUserName, string AuthPassword, string ownerName, ExTaskItem item)
        {
            AddTaskResult result = new AddTaskResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // No category merge runs on this path. Only the owner's task collection
                    // changes, and only after the share check.
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");

                    VCalendar cal = new VCalendar();
                    cal.Method = MethodTypes.Publish;
                    TaskEventData ted = new TaskEventData();

                    TaskItem TaskItem = UnExTask(item);
                    Todo todo = ConvertTaskItemToData(TaskItem);
                    cal.TodoList.Add(todo);

                    ted.Data = cal.ToString();
                    ted.UID = TaskItem.guid;
                    TaskData.Events.Add(ted);

                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Task);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.UpdateTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "", TaskData);
                    }
                    else
                        throw new Exception("Cannot add to a read only folder");

                    result.Hash = GetHashString(TaskItem);
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Request a list of all tasks that we should sync - meta info includes the hash and guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all tasks")]
        public TaskListRequest RequestTaskList(string AuthUserName, string AuthPassword)
        {
            TaskListRequest tlr = new TaskListRequest();
            tlr.Message = "";
            tlr.ResultCode = 0;
            tlr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                tlr.ResultCode = -20;
                tlr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                tlr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                tlr.ResultCode = -1;
                tlr.Message = "Failed to log in.";
                tlr.Result = false;
            }
            else
            {
                try
                {
                    ArrayList result = new ArrayList();
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, user.userName, "");
                    TaskData.ParseAllEvents();
                    foreach (VCalendar VCard in TaskData.ParsedEvents)
                    {
                        foreach (Todo tod in VCard.TodoList)
                        {
                            TaskMetaInfo tmi = new TaskMetaInfo();
                            tmi.Guid = tod.UID;
                            tmi.Hash = GetHashString(ConvertTaskDataToItem(tod));
                            result.Add(tmi);
                        }
                    }
                    tlr.List = (TaskMetaInfo[])result.ToArray(typeof(TaskMetaInfo));
                    tlr.Message = "Success";
                }
                catch (Exception e)
                {
                    tlr.ResultCode = -2;
                    tlr.Message = e.Message;
                    tlr.Result = false;
                }
            }

            return tlr;
        }

        /// <summary>
        /// Request a list of all tasks that we should sync - meta info includes the hash and guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the task owner</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all tasks")]
        public TaskListRequest RequestTaskListEx(string AuthUserName, string AuthPassword, string ownerName)
        {
            TaskListRequest tlr = new TaskListRequest();
            tlr.Message = "";
            tlr.ResultCode = 0;
            tlr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                tlr.ResultCode = -20;
                tlr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                tlr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                tlr.ResultCode = -1;
                tlr.Message = "Failed to log in.";
                tlr.Result = false;
            }
            else
            {
                try
                {
                    // A null ownerName is rejected with its own message before any split, giving
                    // ResultCode -2.
                    if (ownerName == null)
                        throw new Exception("Blank owner name");
                    ArrayList result = new ArrayList();
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    TaskData.ParseAllEvents();
                    foreach (VCalendar VCard in TaskData.ParsedEvents)
                    {
                        foreach (Todo tod in VCard.TodoList)
                        {
                            TaskMetaInfo tmi = new TaskMetaInfo();
                            tmi.Guid = tod.UID;
                            tmi.Hash = GetHashString(ConvertTaskDataToItem(tod));
                            result.Add(tmi);
                        }
                    }
                    tlr.List = (TaskMetaInfo[])result.ToArray(typeof(TaskMetaInfo));
                    tlr.Message = "Success";
                }
                catch (Exception e)
                {
                    tlr.ResultCode = -2;
                    tlr.Message = e.Message;
                    tlr.Result = false;
                }
            }

            return tlr;
        }

        /// <summary>
        /// Gets a task from the SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the task event</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a task based on guid")]
        public GetTaskResult GetTask(string AuthUserName, string AuthPassword, string guid)
        {
            GetTaskResult result = new GetTaskResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, user.userName, "");
                    TaskData.ParseAllEvents();
                    foreach (VCalendar VCard in TaskData.ParsedEvents)
                    {
                        foreach (Todo tod in VCard.TodoList)
                        {
                            if (tod.UID == guid)
                            {
                                TaskItem ti = ConvertTaskDataToItem(tod);
                                result.ExTask = ExTask(ti);
                                result.Hash = GetHashString(ti);
                                result.Message = "Success";

                                return result;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a task from the SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the task owner</param>
        /// <param name="guid">guid of the task event</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a task based on guid")]
        public GetTaskResult GetTaskEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GetTaskResult result = new GetTaskResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Reads the owner's tasks by name part in the caller's domain; otherwise this
                    // is identical to GetTask.
                    TaskData TaskData = RemoteWrapper.GetTasks(user, user.domain, ownerName.Split(new char[] { '@' })[0], "");
                    TaskData.ParseAllEvents();
                    foreach (VCalendar VCard in TaskData.ParsedEvents)
                    {
                        foreach (Todo tod in VCard.TodoList)
                        {
                            if (tod.UID == guid)
                            {
                                TaskItem ti = ConvertTaskDataToItem(tod);
                                result.ExTask = ExTask(ti);
                                result.Hash = GetHashString(ti);
                                result.Message = "Success";

                                return result;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }


        /// <summary>
        /// Converts an item of type TaskItem to type VCalendar.Todo.
        /// </summary>
        /// <param name="ti">The item that is to be converted.</param>
        /// <returns>An item of type Todo with the data obtained from TaskItem.</returns>
        private Todo ConvertTaskItemToData(TaskItem ti)
        {
            Todo todo = new Todo();
            todo.UID = ti.guid;
            todo.Summary = ti.subject;
            // An empty date is stored as DateTime.MinValue tagged LOCAL, which
            // ConvertTaskDataToItem turns back into an empty string. A parsed date is tagged UTC.
            // A date that parses in neither the invariant nor the server culture also becomes the
            // MinValue marker.
            if (ti.startDate == string.Empty)
            {
                todo.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
            }
            else
            {
                try
                {
                    todo.DateStart = new DateTimeZone(DateTime.Parse(ti.startDate, CultureInfo.InvariantCulture), "UTC");
                }
                catch
                {
                    try
                    {
                        todo.DateStart = new DateTimeZone(DateTime.Parse(ti.startDate), "UTC");
                    }
                    catch
                    {
                        todo.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
                    }
                }
            }
            if (ti.dueDate == string.Empty)
            {
                todo.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
            }
            else
            {
                try
                {
                    todo.Due = new DateTimeZone(DateTime.Parse(ti.dueDate, CultureInfo.InvariantCulture), "UTC");
                }
                catch
                {
                    try
                    {
                        todo.Due = new DateTimeZone(DateTime.Parse(ti.dueDate), "UTC");
                    }
                    catch
                    {
                        todo.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
                    }
                }
            }
            // TimeSpan.Parse reads the reminder in its [-][d.]hh:mm:ss form, so "-00:15:00" means
            // 15 minutes before. This is the form ConvertTaskDataToItem produces. Malformed text
            // throws and fails the add.
            if (ti.reminder != string.Empty)
            {
                Alarm alarm = new Alarm();
                alarm.Action = "DISPLAY";
                alarm.Summary = ti.subject;
                alarm.Description = ti.subject;
                alarm.Trigger = new Alarm.AlarmTrigger(TimeSpan.Parse(ti.reminder), false);
                todo.AlarmList.Add(alarm);
            }
            // Status names match the EventStatus.ToString output from ConvertTaskDataToItem. An
            // unknown or empty status becomes NeedsAction.
            switch (ti.status)
            {
                case "NeedsAction":
                    todo.Status = EventStatus.NeedsAction;
                    break;
                case "InProcess":
                    todo.Status = EventStatus.InProcess;
                    break;
                case "Completed":
                    todo.Status = EventStatus.Completed;
                    break;
                default:
                    todo.Status = EventStatus.NeedsAction;
                    break;
            }
            // Both values must be integer text; int.Parse throws on an empty string, which is what
            // an omitted value leaves here.
            todo.Priority = int.Parse(ti.priority);
            todo.PercentComplete = int.Parse(ti.percentComplete);
            todo.Description = ti.description;
            todo.Categories = ti.categories;
            return todo;
        }

        /// <summary>
        /// Converts an item of type VCalendar.Todo to type TaskItem.
        /// </summary>
        /// <param name="todo">The item that is to be converted.</param>
        /// <returns>An item of type TaskItem with the data obtained from the Todo.</returns>
        private TaskItem ConvertTaskDataToItem(Todo todo)
        {
            TaskItem ti = new TaskItem();
            ti.subject = todo.Summary;
            // MinValue is the no-date marker and is shown to the client as an empty string. Other
            // dates use invariant-culture formatting.
            if (todo.DateStart.Date == DateTime.MinValue)
            {
                ti.startDate = "";
            }
            else
            {
                ti.startDate = todo.DateStart.Date.ToString(CultureInfo.InvariantCulture);
            }
            if (todo.Due.Date == DateTime.MinValue)
            {
                ti.dueDate = "";
            }
            else
            {
                ti.dueDate = todo.Due.Date.ToString(CultureInfo.InvariantCulture);
            }
            if (todo.AlarmList.Count > 0)
            {
                // Only the first alarm's relative trigger is kept, as TimeSpan text such as
                // "-00:15:00". A task with no alarm sends an empty reminder.
                ti.reminder = todo.AlarmList[0].Trigger.Relative.ToString();
            }
            else
            {
                ti.reminder = "";
            }
            // Enum names such as "NeedsAction" or "Completed" are sent as status, matching the
            // switch in ConvertTaskItemToData.
            ti.status = todo.Status.ToString();
            ti.priority = todo.Priority.ToString();
            ti.percentComplete = todo.PercentComplete.ToString();
            ti.description = todo.Description;
            ti.guid = todo.UID;
            ti.categories = todo.Categories;

            return ti;
        }

        /// <summary>
        /// Generates a hash of a TaskItem to be passed when requesting a list.
        /// </summary>
        /// <param name="ti">The item that is to be hashed.</param>
        /// <returns>The hash value in string format.</returns>
        private string GetHashString(TaskItem ti)
        {
            //Create a single string to hash, because the hashing algorithm only takes in one string. Not the best way to do it, but its fast.
            StringBuilder sb = new StringBuilder();
            // Hashes the task's content fields in a fixed order with no separators. guid is left
            // out, so the hash tracks content only.
            sb.Append(ti.subject);
            sb.Append(ti.startDate);
            sb.Append(ti.dueDate);
            sb.Append(ti.reminder);
            sb.Append(ti.status);
            sb.Append(ti.priority);
            sb.Append(ti.percentComplete);
            sb.Append(ti.description);
            sb.Append(ti.categories);
            return TextHelper.HashString(sb.ToString()).ToString();
        }

        /// <summary>
        /// Get hash string of TaskItem.
        /// </summary>
        /// <param name="ti"></param>
        /// <returns></returns>
        private string GetTaskHashString(TaskItem ti)
        {
            // Builds the same input in the same order as GetHashString(TaskItem), so both give the
            // same hash for a given task.
            StringBuilder sb = new StringBuilder();
            sb.Append(ti.subject);
            sb.Append(ti.startDate);
            sb.Append(ti.dueDate);
            sb.Append(ti.reminder);
            sb.Append(ti.status);
            sb.Append(ti.priority);
            sb.Append(ti.percentComplete);
            sb.Append(ti.description);
            sb.Append(ti.categories);
            return TextHelper.HashString(sb.ToString()).ToString();
        }

        /// <summary>
        /// Converts a TaskItem to an exportable TaskItem
        /// </summary>
        /// <param name="item">TaskItem to convert.</param>
        /// <returns>ExTaskItem obtained from conversion.</returns>
        private ExTaskItem ExTask(TaskItem item)
        {
            // Task wire form: ten fixed keys, with values null-checked, trimmed and
            // Base64-encoded. The key names must match the cases in UnExTask.
            ArrayList keys = new ArrayList();
            ArrayList vals = new ArrayList();

            keys.Add("subject"); vals.Add(item.subject);
            keys.Add("startDate"); vals.Add(item.startDate);
            keys.Add("dueDate"); vals.Add(item.dueDate);
            keys.Add("reminder"); vals.Add(item.reminder);
            keys.Add("status"); vals.Add(item.status);
            keys.Add("priority"); vals.Add(item.priority);
            keys.Add("percentComplete"); vals.Add(item.percentComplete);
            keys.Add("description"); vals.Add(item.description);
            keys.Add("guid"); vals.Add(item.guid);
            keys.Add("categories"); vals.Add(item.categories);

            for (int i = 0; i < vals.Count; i++)
            {
                string temp = (string)vals[i];
                if (temp == null)
                    temp = string.Empty;
                vals[i] = CommonTextConverter.base64Encode(temp.Trim());
            }

            ExTaskItem exw = new ExTaskItem();
            exw.key = (string[])keys.ToArray(typeof(string));
            exw.val = (string[])vals.ToArray(typeof(string));

            return exw;
        }

        /// <summary>
        /// Converts an exported TaskItem to normal TaskItem.
        /// </summary>
        /// <param name="item">ExTaskItem to be converted.</param>
        /// <returns>TaskItem obtained from conversion.</returns>
        private TaskItem UnExTask(ExTaskItem item)
        {
            TaskItem w = new TaskItem();
            // Follows the same decoding rules as the other Un helpers: stop at the shorter array,
            // skip empty values, ignore unknown keys. Unset fields stay empty, which matters later
            // for priority and percentComplete.
            for (int i = 0; i < item.key.Length; i++)
            {

                if (item.val.Length <= i)
                {
                    break;
                }

                string key = item.key[i];
                string val = CommonTextConverter.base64Decode(item.val[i]);

                if (val == string.Empty)
                    continue;

                switch (key)
                {
                    case "subject":
                        w.subject = val;
                        break;
                    case "startDate":
                        w.startDate = val;
                        break;
                    case "dueDate":
                        w.dueDate = val;
                        break;
                    case "reminder":
                        w.reminder = val;
                        break;
                    case "status":
                        w.status = val;
                        break;
                    case "priority":
                        w.priority = val;
                        break;
                    case "percentComplete":
                        w.percentComplete = val;
                        break;
                    case "description":
                        w.description = val;
                        break;
                    case "guid":
                        w.guid = val;
                        break;
                    case "categories":
                        w.categories = val;
                        break;
                }
            }

            return w;
        }
        #endregion
        #region old note stuff

        /// <summary>
        /// Delete note from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the note.</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a note from smartermail")]
        public GenericResult DeleteNote(string AuthUserName, string AuthPassword, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Removes a note by guid from the caller's own notes, passing the caller's
                    // address as the owner.
                    RemoteWrapper.RemoveNote(user, user.EmailAddress, guid);
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Delete note from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the note's owner</param>
        /// <param name="guid">guid of the note.</param>
        /// <returns></returns>
        [WebMethod(Description = "Deletes a note from smartermail")]
        public GenericResult DeleteNoteEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {

                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Note);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        // Only a note share with Delete access lets the removal go ahead.
                        // ownerName is passed to RemoveNote as given.
                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.RemoveNote(user, ownerName, guid);
                    }
                    else
                        throw new Exception("Cannot access a read only folder");

                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Add a note to SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="item">The data for the note to be added.</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a note to SmarterMail")]
        public AddNoteResult AddNote(string AuthUserName, string AuthPassword, ExNoteItem item)
        {
            AddNoteResult result = new AddNoteResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // The decoded note is used for the category merge. Its categories are already
                    // an array, because UnExNote splits them on commas.
                    NoteData ni = UnExNote(item);

                    Hashtable categoryHash = new Hashtable();
                    string[] existingCategories = RemoteWrapper.GetUsersCategories(user, user.EmailAddress);
                    foreach (string s in existingCategories)
                    {
                        categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                    }

                    bool categoriesChanged = false;
                    foreach (string s in ni.categories)
                    {
                        if (s.Trim().Length >= 1 && !categoryHash.ContainsKey(s.Trim().ToLowerInvariant()))
                        {
                            categoriesChanged = true;
                            categoryHash[s.Trim().ToLowerInvariant()] = s.Trim();
                        }
                    }

                    if (categoriesChanged)
                    {
                        ArrayList strList = new ArrayList(categoryHash.Values);
                        RemoteWrapper.SetUsersCategories(user, user.EmailAddress, (string[])strList.ToArray(typeof(string)));
                    }

                    // The request is decoded again for the add and once more for the hash, so each
                    // call works on a fresh NoteData built from the same input.
                    RemoteWrapper.AddNote(user, user.EmailAddress, UnExNote(item));
                    result.Hash = GetHashString(UnExNote(item));
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Add a note to SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">username or email address of the note's owner.</param>
        /// <param name="item">The data for the note to be added.</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a note to SmarterMail")]
        public AddNoteResult AddNoteEx(string AuthUserName, string AuthPassword, string ownerName, ExNoteItem item)
        {
            AddNoteResult result = new AddNoteResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // No category merge runs here. The note is added to the owner's notes only
                    // when the caller is that owner or holds a Delete-level note share.
                    bool right = true;
                    var userName = AuthUserName.Split(new char[] { '@' })[0].ToLowerInvariant();
                    if (userName != ownerName.Split(new char[] { '@' })[0].ToLowerInvariant())
                    {
                        //its not the person himself, so we need to check the share accounts
                        ShareConnectorData sd = GetSharedFolder(user, ownerName.Split(new char[] { '@' })[0], SharingItem.Note);
                        if (sd == null)
                            throw new Exception("No Shared Folder");

                        right = (sd.Access == ShareAccess.Delete);
                    }

                    if (right)
                    {
                        RemoteWrapper.AddNote(user, ownerName, UnExNote(item));
                    }
                    else
                        throw new Exception("Cannot add to a read only folder");

                    result.Hash = GetHashString(UnExNote(item));
                    result.Message = "Success";

                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Request a list of all notes that we should sync - meta info includes the hash and guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all notes")]
        public NoteListRequest RequestNoteList(string AuthUserName, string AuthPassword)
        {
            NoteListRequest nlr = new NoteListRequest();
            nlr.Message = "";
            nlr.ResultCode = 0;
            nlr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                nlr.ResultCode = -20;
                nlr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                nlr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                nlr.ResultCode = -1;
                nlr.Message = "Failed to log in.";
                nlr.Result = false;
            }
            else
            {
                try
                {
                    // Notes arrive as NoteData directly, with no intermediate item class, and each
                    // hash is taken from the stored note itself.
                    NoteData[] notes = RemoteWrapper.GetNotes(user, user.EmailAddress);
                    ArrayList result = new ArrayList();
                    foreach (NoteData ni in notes)
                    {
                        NoteMetaInfo cmi = new NoteMetaInfo();
                        cmi.Guid = ni.guid;
                        cmi.Hash = GetHashString(ni);
                        result.Add(cmi);
                    }
                    nlr.List = (NoteMetaInfo[])result.ToArray(typeof(NoteMetaInfo));
                    nlr.Message = "Success";
                }
                catch (Exception e)
                {
                    nlr.ResultCode = -2;
                    nlr.Message = e.Message;
                    nlr.Result = false;
                }
            }

            return nlr;
        }

        /// <summary>
        /// Request a list of all notes that we should sync - meta info includes the hash and guid.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the note's owner</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a list of guids and their hashes corresponding to all notes")]
        public NoteListRequest RequestNoteListEx(string AuthUserName, string AuthPassword, string ownerName)
        {
            NoteListRequest nlr = new NoteListRequest();
            nlr.Message = "";
            nlr.ResultCode = 0;
            nlr.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                nlr.ResultCode = -20;
                nlr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                nlr.Result = false;
            }
            else if (user == UserData.Empty)
            {
                nlr.ResultCode = -1;
                nlr.Message = "Failed to log in.";
                nlr.Result = false;
            }
            else
            {
                try
                {
                    // ownerName goes to GetNotes as given; otherwise this is identical to
                    // RequestNoteList.
                    NoteData[] notes = RemoteWrapper.GetNotes(user, ownerName);
                    ArrayList result = new ArrayList();
                    foreach (NoteData ni in notes)
                    {
                        NoteMetaInfo cmi = new NoteMetaInfo();
                        cmi.Guid = ni.guid;
                        cmi.Hash = GetHashString(ni);
                        result.Add(cmi);
                    }
                    nlr.List = (NoteMetaInfo[])result.ToArray(typeof(NoteMetaInfo));
                    nlr.Message = "Success";
                }
                catch (Exception e)
                {
                    nlr.ResultCode = -2;
                    nlr.Message = e.Message;
                    nlr.Result = false;
                }
            }

            return nlr;
        }

        /// <summary>
        /// Gets a note from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="guid">guid of the note.</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a note based on guid")]
        public GetNoteResult GetNote(string AuthUserName, string AuthPassword, string guid)
        {
            GetNoteResult result = new GetNoteResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Scans all of the caller's notes in order. The first guid match is exported
                    // and hashed, and no match leaves Result true with an empty Message.
                    NoteData[] notes = RemoteWrapper.GetNotes(user, user.EmailAddress);
                    foreach (NoteData ni in notes)
                    {
                        if (ni.guid == guid)
                        {
                            result.ExNote = ExNote(ni);
                            result.Hash = GetHashString(ni);
                            result.Message = "Success";
                            return result;
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a note from SmarterMail.
        /// </summary>
        /// <param name="AuthUserName">Email Address</param>
        /// <param name="AuthPassword">Password</param>
        /// <param name="ownerName">Email address or username of the note's owner</param>
        /// <param name="guid">guid of the note.</param>
        /// <returns></returns>
        [WebMethod(Description = "Returns a note based on guid")]
        public GetNoteResult GetNoteEx(string AuthUserName, string AuthPassword, string ownerName, string guid)
        {
            GetNoteResult result = new GetNoteResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                try
                {
                    NoteData[] notes = RemoteWrapper.GetNotes(user, ownerName);
                    foreach (NoteData ni in notes)
                    {
                        if (ni.guid == guid)
                        {
                            result.ExNote = ExNote(ni);
                            result.Hash = GetHashString(ni);
                            result.Message = "Success";
                            return result;
                        }
                    }
                }
                catch (Exception e)
                {
                    result.ResultCode = -2;
                    result.Message = e.Message;
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a NoteData object to an ExNoteItem.
        /// </summary>
        /// <param name="item">Object to be converted.</param>
        /// <returns></returns>
        private ExNoteItem ExNote(NoteData item)
        {
            // Exports four keys only. The text goes out under "body", and the category array is
            // joined with commas before the shared Base64 step.
            ArrayList keys = new ArrayList();
            ArrayList vals = new ArrayList();

            keys.Add("guid"); vals.Add(item.guid);
            keys.Add("color"); vals.Add(item.color);
            keys.Add("body"); vals.Add(item.text);
            // string.Join throws on a null categories array, and that exception surfaces as
            // ResultCode -2 in the calling get method.
            keys.Add("categories"); vals.Add(string.Join(",", item.categories));

            for (int i = 0; i < vals.Count; i++)
            {
                string temp = (string)vals[i];
                if (temp == null)
                    temp = string.Empty;
                vals[i] = CommonTextConverter.base64Encode(temp.Trim());
            }

            ExNoteItem exw = new ExNoteItem();
            exw.key = (string[])keys.ToArray(typeof(string));
            exw.val = (string[])vals.ToArray(typeof(string));

            return exw;
        }

        /// <summary>
        /// Gets back the hash of a NoteData object.
        /// </summary>
        /// <param name="ni">NoteData object to be hashed.</param>
        /// <returns></returns>
        private string GetHashString(NoteData ni)
        {
            // Hashes color, text and categories in that order; guid is left out.
            StringBuilder sb = new StringBuilder();
            sb.Append(ni.color);
            sb.Append(ni.text);
            sb.Append(ni.categories);

            return TextHelper.HashString(sb.ToString()).ToString();
        }

        /// <summary>
        /// Converts an ExNoteItem to A NoteData object.
        /// </summary>
        /// <param name="item">The object to be converted.</param>
        /// <returns></returns>
        private NoteData UnExNote(ExNoteItem item)
        {
            NoteData w = new NoteData();

            // Decodes the four note keys, mapping "body" to text and splitting categories on
            // commas, so "a,b" becomes ["a","b"]. Unset fields keep whatever a new NoteData holds.
            for (int i = 0; i < item.key.Length; i++)
            {
                if (item.val.Length <= i)
                {
                    break;
                }

                string key = item.key[i];
                string val = CommonTextConverter.base64Decode(item.val[i]);

                if (val == string.Empty)
                    continue;

                switch (key)
                {
                    case "guid":
                        w.guid = val;
                        break;
                    case "color":
                        w.color = val;
                        break;
                    case "body":
                        w.text = val;
                        break;
                    case "categories":
                        w.categories = val.Split(new char[] { ',' });
                        break;
                }
            }

            return w;
        }
        #endregion
        #region Old shared folder stuff

        /// <summary>
        /// Get a list of appointment folders that are exchanged
        /// </summary>
        /// <returns>list of folders</returns>
        [WebMethod()]
        public Folder[] GetUserFolders(string AuthUserName, string AuthPassword)
        {
            // Both failed-login cases return an empty array. A successful call always includes the
            // caller's four own folders, so an empty result means the login failed.
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (user == null)
            {
                return new Folder[0];
            }
            else if (user == UserData.Empty)
            {
                return new Folder[0];
            }

            ArrayList toreturn = new ArrayList();

            // The caller's own four folders always come first and are writable. Three of their
            // names come from global resources, while the notes folder uses a fixed English name.
            Folder f = new Folder();
            f.Name = ResourceManager.GetGlobalResourceString("@MyCalendar");
            f.OwnerName = AuthUserName;
            f.ItemType = FolderItemType.Appointment;
            f.ReadOnly = false;
            toreturn.Add(f);

            Folder f3 = new Folder();
            f3.Name = ResourceManager.GetGlobalResourceString("@MyContacts");
            f3.OwnerName = AuthUserName;
            f3.ItemType = FolderItemType.Contact;
            f3.ReadOnly = false;
            toreturn.Add(f3);

            Folder f5 = new Folder();
            f5.Name = "My Notes";
            f5.OwnerName = AuthUserName;
            f5.ItemType = FolderItemType.Note;
            f5.ReadOnly = false;
            toreturn.Add(f5);

            Folder f7 = new Folder();
            f7.Name = ResourceManager.GetGlobalResourceString("@MyTasks");
            f7.OwnerName = AuthUserName;
            f7.ItemType = FolderItemType.Task;
            f7.ReadOnly = false;
            toreturn.Add(f7);

            // Share connectors add folders only for the four synced types; mail, settings and any
            // other share type are skipped.
            ShareConnectorData[] SharedConnectors = RemoteWrapper.GetUsersShareConnectors(user);
            foreach (ShareConnectorData sd in SharedConnectors)
            {
                bool add = false;
                Folder folder = new Folder();
                switch (sd.ShareType)
                {
                    case SharingItem.Contact:
                        folder.ItemType = FolderItemType.Contact;
                        add = true;
                        break;
                    case SharingItem.Mail:
                        add = false;
                        break;
                    case SharingItem.Note:
                        folder.ItemType = FolderItemType.Note;
                        add = true;
                        break;
                    case SharingItem.Settings:
                        add = false;
                        break;
                    case SharingItem.Task:
                        folder.ItemType = FolderItemType.Task;
                        add = true;
                        break;
                    case SharingItem.Calendar:
                        folder.ItemType = FolderItemType.Appointment;
                        add = true;
                        break;
                    default:
                        add = false;
                        break;
                }

                if (add)
                {
                    bool addacess = false;
                    // Access decides whether a share appears: Delete gives a writable folder and
                    // Read gives a read-only one. Every other level, including Edit and Write,
                    // leaves the share out of the list.
                    switch (sd.Access)
                    {
                        case ShareAccess.Delete:
                            folder.ReadOnly = false;
                            addacess = true;
                            break;
                        case ShareAccess.Edit:
                            addacess = false;
                            break;
                        case ShareAccess.Read:
                            folder.ReadOnly = true;
                            addacess = true;
                            break;
                        case ShareAccess.Survey:
                            addacess = false;
                            break;
                        case ShareAccess.Write:
                            break;
                        case ShareAccess.None:
                            addacess = false;
                            break;
                        default:
                            break;
                    }

                    if (addacess)
                    {
                        folder.Name = sd.FriendlyName;
                        // The owner name is built from the share's username and the caller's own
                        // domain.
                        folder.OwnerName = sd.OwnerUsername + "@" + user.domain;
                        toreturn.Add(folder);
                    }
                }
            }

            return (Folder[])toreturn.ToArray(typeof(Folder));
        }

        /// <summary>
        /// Returns array of begin, end, begin , end times of busy periods.  See C# time converter.
        /// </summary>
        /// <returns>array of datetimes</returns>
        [WebMethod()]
        public DateTime[] FreeBusy(string[] username, string[] password, string lookup)
        {
            // Tries each username and password pair in turn, by index, until one logs in and can
            // see the looked-up calendar. The password array needs at least as many entries as the
            // username array, since a shorter one throws and the outer catch then returns an empty
            // array.
            ArrayList times = new ArrayList();

            try
            {
                bool found = false;
                UserData user = null;

                for (int i = 0; i < username.Length; i++)
                {
                    user = RemoteWrapper.Login(username[i], password[i], Context);

                    // A throttled login returns null and a rejected one returns UserData.Empty; in
                    // both cases the loop moves on to the next pair.
                    if (user != null && user != UserData.Empty)
                    {
                        DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(user, user.domain);
                        // Public availability for the whole domain is enough on its own. Otherwise
                        // the caller needs a calendar share from the looked-up owner with any
                        // access other than None, and the owner comparison is case-sensitive.
                        if (dsd.publicAvailability)
                        {
                            found = true;
                            break; //found a way to get in
                        }
                        else
                        {
                            ShareConnectorData[] scd = RemoteWrapper.GetSharesAvailableToUser(user);
                            foreach (ShareConnectorData sd in scd)
                            {
                                if (sd.OwnerUsername == lookup && sd.ShareType == SharingItem.Calendar && sd.Access != ShareAccess.None)
                                {
                                    found = true;
                                }
                            }
                            if (found)
                            {
                                break; //found a way to get in
                            }
                        }
                    }
                }

                // If no pair qualifies, or any step throws, the result is an empty array.
                if (found)
                {  // get date range

                    // The window runs from one month before today to three months after that start
                    // plus one day. If today is the 10th, it runs from the 10th of last month to
                    // the 11th of the month two months ahead.
                    DateTime StartTime = DateTime.Today.AddMonths(-1);
                    DateTime EndTime = StartTime.AddMonths(3).AddDays(1.0);

                    // user here is the account that broke out of the loop, so its domain is used
                    // to load the looked-up calendar.
                    CalendarData cd = RemoteWrapper.GetCalendarEvents(user, user.domain, lookup, "");
                    cd.ParseAllEvents();
                    ArrayList VCalendarData = cd.ParsedEvents;

                    SortedList sl = GetBusyBlocks(VCalendarData, StartTime, EndTime);
                    // Each busy block becomes two consecutive elements, start then end, in
                    // ascending start order because SortedList keeps its keys sorted. For example,
                    // blocks 09:00-10:00 and 13:00-14:30 give [09:00, 10:00, 13:00, 14:30].
                    foreach (DictionaryEntry de in sl)
                    {
                        times.Add(de.Key);
                        times.Add(de.Value);
                    }
                }
            }
            catch (Exception)
            {
            }

            return (DateTime[])times.ToArray(typeof(DateTime));
        }

        /// <summary>
        /// Returns busy periods between the two dates in a sorted list.
        /// </summary>
        /// <returns>SortedList</returns>
        private SortedList GetBusyBlocks(ArrayList VCalList, DateTime StartTime, DateTime EndTime)
        {

            // Keys are occurrence starts and values are start plus the event's Duration.
            // Overlapping blocks with different starts are kept separately, not merged.
            SortedList sl = new SortedList();

            foreach (VCalendar vc in VCalList)
            {
                foreach (Event evt in vc.EventList)
                {
                    // DatesInRange is asked for occurrence starts between the two bounds with a
                    // zero offset, so a recurring event contributes each of its occurrences in the
                    // window.
                    DateTime[] arEvent = evt.DatesInRange(StartTime, EndTime, vc, new TimeSpan(0));

                    /* Loop through each occurrence date of the event */
                    foreach (DateTime date in arEvent)
                    {
                        try
                        {
                            // SortedList.Add throws ArgumentException on a duplicate key. When two
                            // occurrences start at the same instant, only the first one seen, with
                            // its duration, is kept.
                            sl.Add(date, date.Add(evt.Duration));
                        }
                        catch (ArgumentException)
                        {
                            //event already exists
                        }
                    }
                }
            }

            return sl;
        }
        #endregion
        #endregion
    }
}
