/*
 * Keeps a per-session set of notifications keyed by ID, in a Hashtable stored in the ASP.NET
 * session. GetAll first merges the notifications that RemoteWrapper returns for the current user
 * into that set. It then returns them sorted from most to least severe. Add, Remove and Clear
 * change the set under a lock on its SyncRoot.
 */
using System;
using System.Collections;
using System.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// A notification shown to the user, kept per session.
	/// </summary>
	public class Notification : IComparable
	{
		private const string SESSIONVARIABLE = "NotificationList_29487";

		public string ID;
		public string Title;
		public string Body;
		public string HelpLink;
		public WarningLevel Level;

	    public int CompareTo(object obj)
	    {
	        try
	        {
	            Notification other = (Notification)obj;
	            // Negated so that sorting puts Error before Warning, Information and None. An
	            // argument that is not a Notification falls into the catch and compares equal.
	            return -1 * Level.CompareTo(other.Level);
	        }
	        catch
	        {
	            
	        }
	        return 0;
	    }

		private static Hashtable GetHT()
		{
			HttpContext context = HttpContext.Current;
			object ht_o = null;
			if (context != null)
			{
				ht_o = context.Session[SESSIONVARIABLE];
				if (ht_o == null)
				{
					ht_o = new Hashtable();
					context.Session[SESSIONVARIABLE] = ht_o;
				}
			}

			// Without an HttpContext a fresh table is returned and never stored, so changes made
			// outside a request do not persist.
			if (ht_o == null)
				return new Hashtable();
			return (Hashtable)ht_o;

		}


		public static Notification[] GetAll()
		{
			NotificationsData[] result = RemoteWrapper.GetNotifications(Global.CurrentUser);
			foreach (NotificationsData r in result)
			{
				Add(r.ID, r.Title, r.Body, r.HelpLink, r.Level);
			}


			ArrayList list = new ArrayList();
			Hashtable ht = GetHT();
			lock (ht.SyncRoot)
			{
				foreach (Notification val in ht.Values)
				{
					list.Add(val);
				}
			}
            list.Sort();
			return (Notification[])list.ToArray(typeof(Notification));
		}

		public static void Add(string notificationID, string title, string body, string helpLink, WarningLevel level)
		{
			Hashtable ht = GetHT();
			Notification note;
			object n;
			lock (ht.SyncRoot)
			{
				// An existing entry with the same ID is updated in place rather than added again,
				// so an ID never appears twice.
				n = ht[notificationID];
				if (n == null)
				{
					note = new Notification();
				}
				else
				{
					note = (Notification)n;
				}
				note.ID = notificationID;
				note.Title = title;
				note.Body = body;
				note.HelpLink = helpLink;
				note.Level = level;
				ht[notificationID] = note;
			}
		}

		public static void Clear()
		{
			Hashtable ht = GetHT();
			lock (ht.SyncRoot)
			{
				ht.Clear();
			}
		}

		public static void Remove(string notificationID)
		{
			Hashtable ht = GetHT();
			lock (ht.SyncRoot)
			{
				ht.Remove(notificationID);
			}
		}

		public enum WarningLevel
		{
			None = 0,
			Information = 1,
			Warning = 2,
			Error = 3
		}
	}
}
