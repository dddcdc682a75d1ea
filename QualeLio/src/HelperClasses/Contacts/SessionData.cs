/*
 * Keeps the state of a contact import in the ASP.NET session of the current request under four
 * fixed keys: a queue of conflicts, an address book, a current group and the uploaded contacts.
 * Every member reads HttpContext.Current, so a live request with session state is needed.
 * Conflicts are worked front-first: CurrentConflict reads element 0 and DismissCurrentConflict
 * removes it.
 */
using System.Web;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;


namespace QualeLio.HelperClasses.Contacts
{
    internal class SessionData
    {

        public enum Owner
        {
            User,
            Domain
        }

        /// <summary>
        /// Sets all four entries to null; afterwards the two array getters return empty arrays and
        /// the other two return null.
        /// </summary>
        public static void ResetSession()
        {
            Conflicts = null;
            AddressBook = null;
            CurrentGroup = null;
            UploadedContacts = null;
        }

        public static ImportContactConflict[] Conflicts
        {
            get
            {
                // A missing entry reads as an empty array, so callers can take Length without a
                // null check; an object of another type stored under the key still yields null
                // through the as cast.
                if (HttpContext.Current.Session["--ImportContacts_ConflictContacts--"] == null)
                    return new ImportContactConflict[0];
                else
                    return HttpContext.Current.Session["--ImportContacts_ConflictContacts--"] as ImportContactConflict[];
            }
            set
            {
                HttpContext.Current.Session["--ImportContacts_ConflictContacts--"] = value;
            }
        }

        public static ImportContactConflict CurrentConflict
        {
            get
            {
                // This getter has a side effect: when no conflict is left it calls ResetSession,
                // wiping the address book, group and uploaded contacts as well.
                if (Conflicts != null && Conflicts.Length > 0)
                    return Conflicts[0];

                ResetSession();
                return null;
            }
        }
        public static void DismissCurrentConflict()
        {
            // If the queue is already empty, this read of CurrentConflict resets the whole import
            // state and nothing is removed.
            if (CurrentConflict != null)
            {
                // Arrays are fixed-size, so the queue is shortened by copying into an ArrayList,
                // removing index 0 and writing a new typed array back, e.g. [A, B, C] becomes [B,
                // C].
                ArrayList array = new ArrayList(Conflicts);
                array.RemoveAt(0);
                Conflicts = (array.ToArray(typeof (ImportContactConflict)) as ImportContactConflict[]);
            }
        }

        public static AddressBook AddressBook
        {
            get
            {
                return HttpContext.Current.Session["--ImportContacts_AddressBook--"] as AddressBook;
            }
            set
            {
                HttpContext.Current.Session["--ImportContacts_AddressBook--"] = value;
            }
        }

        public static ContactGroupData CurrentGroup
        {
            get
            {
                return HttpContext.Current.Session["--ImportContacts_CurrentGroup--"] as ContactGroupData;
            }
            set
            {
                HttpContext.Current.Session["--ImportContacts_CurrentGroup--"] = value;
            }
        }

        public static ContactData[] UploadedContacts
        {
            get
            {
                if (HttpContext.Current.Session["--ImportContacts_UploadedContacts--"] == null)
                    return new ContactData[0];
                else
                    return HttpContext.Current.Session["--ImportContacts_UploadedContacts--"] as ContactData[];
            }
            set
            {
                HttpContext.Current.Session["--ImportContacts_UploadedContacts--"] = value;
            }
        }
    }
}
