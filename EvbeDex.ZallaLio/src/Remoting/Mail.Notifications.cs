using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
	public partial class Mail
	{
		/// <summary>
		/// Hands the store's system notifications to the web interface, which keeps them for the session.
		/// </summary>
		public ServerNotificationData[] GetNotifications(string sessionStr)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();

			List<ServerNotificationData> results = new List<ServerNotificationData>();
			foreach (Notification note in Notification.GetAll())
			{
				ServerNotificationData data = new ServerNotificationData();
				data.ID = note.ID;
				data.Title = note.Title;
				data.Body = note.Body;
				data.HelpLink = note.HelpLink;
				data.Level = (int)note.Level;
				results.Add(data);
			}
			return results.ToArray();
		}
	}
}
