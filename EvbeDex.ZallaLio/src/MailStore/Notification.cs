using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
    /// A class used to represent system-level notifications from ZallaLio to the admin
	/// </summary>
	public class Notification : IComparable
    {
        /// <summary>
        /// Warning levels of the notifications
        /// </summary>
        public enum WarningLevel
        {
            /// <summary>
            /// There is no warning, all systems are normal
            /// </summary>
            None = 0, 
            /// <summary>
            /// This is an information warning
            /// </summary>
            Information = 1, 
            /// <summary>
            /// This is a warning level warning
            /// </summary>
            Warning = 2, 
            /// <summary>
            /// This is an error level warning
            /// </summary>
            Error = 3
        }


		#region Private members
        /// <summary>
        /// Filled on first use by the mailman property and shared by every notification call.
        /// </summary>
        private static Mailman _mailman;
		#endregion


		#region Public members
        /// <summary>
        /// A case-insensitive ID that can be used to track this notification in the future. This is used for removal and updates
        /// </summary>
		public string ID;
        /// <summary>
        /// The title or main warning for this notification. This is the name that is displayed in the admin panel
        /// </summary>
        public string Title;
        /// <summary>
        /// A more detailed description of the notification
        /// </summary>
        public string Body;
        /// <summary>
        /// A URI pointing to helpful information about how to solve this notification - KB Article, etc...
        /// </summary>
        public string HelpLink;
        /// <summary>
        /// The warning level for this notification
        /// </summary>
        public WarningLevel Level;
		#endregion


		#region Constructors
        private static Mailman mailman
        {
            get
            {
                // Mailman.Get() is called again only while the cached value is null. After that,
                // the same instance is reused.
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }
		#endregion


        #region Methods
        /// <summary>
        /// Compares two Notification objects
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>-1 if less, 1 if greater than, 0 if equal</returns>
        public int CompareTo(object obj)
        {
            try
            {
                Notification item = (Notification)obj;
                // The comparison is negated so that higher levels sort first: Error (3), then
                // Warning (2), Information and None. A null or non-Notification argument makes the
                // cast or member access throw, which is caught and reported as equal (0).
                return -1 * this.Level.CompareTo(item.Level);
            }
            catch { }
            return 0;
        }
		#region Private Static

        private static Hashtable GetHT()
        {
            // Notifications live in the mailman settings table, keyed by ID. Every static member
            // below works on that table and locks its SyncRoot.
            return mailman.settings.Notifications;
        }
		#endregion
		#region Public Static
        /// <summary>
        /// Gets all the notifications that are currently in the system
        /// </summary>
        /// <returns>An array of the currently used notification objects</returns>
        public static Notification[] GetAll()
        {
            System.Collections.ArrayList arr = new System.Collections.ArrayList();
            Hashtable ht = GetHT();
            lock (ht.SyncRoot)
            {
                foreach (Notification tmp in ht.Values)
                {
                    arr.Add(tmp);
                }
                // Reading empties the table, so each notification is returned by only one GetAll call
                // until it is added again.
                ht.Clear();
            }
            // Sorting uses CompareTo, so the array runs from Error down to None.
            arr.Sort();

            return (Notification[])arr.ToArray(typeof(Notification));
        }

        /// <summary>
        /// Adds or updates a notification 
        /// </summary>
        /// <param name="notificationID">A case-insensitive ID that can be used to track this notification in the future. This is used for removal and updates</param>
        /// <param name="title">The title or main warning for this notification. This is the name that is displayed in the admin panel</param>
        /// <param name="body">A more detailed description of the notification</param>
        /// <param name="helpLink">A URI pointing to helpful information about how to solve this notification - KB Article, etc...</param>
        /// <param name="level">the warning level of the notification (none, information, warning, error)</param>
        public static void Add(string notificationID, string title, string body, string helpLink, Notification.WarningLevel level)
        {
            Hashtable ht = GetHT();
            lock (ht.SyncRoot)
            {
                // An existing entry is updated in place, so anyone holding that object sees the
                // new values. Hashtable throws ArgumentNullException for a null ID.
                object obj = ht[notificationID];
                Notification tmp;
                if (obj == null)
                {
                    tmp = new Notification();
                }
                else
                {
                    tmp = (Notification)obj;
                }

                tmp.ID = notificationID;
                tmp.Title = title;
                tmp.Body = body;
                tmp.HelpLink = helpLink;
                tmp.Level = level;

                ht[notificationID] = tmp;
            }
        }

        /// <summary>
        /// Clears all the current notifications --Use with caution--
        /// </summary>
        public static void Clear()
        {
            Hashtable ht = GetHT();
            lock (ht.SyncRoot)
            {
                ht.Clear();
            }
        }

        /// <summary>
        /// Removes the notification with the given ID
        /// </summary>
        /// <param name="notificationID">The ID of the notification</param>
        public static void Remove(string notificationID)
        {
            Hashtable ht = GetHT();
            lock (ht.SyncRoot)
            {
                // Removing an ID that is not present does nothing.
                ht.Remove(notificationID);
            }
        }
		#endregion
		#endregion
    }
}
