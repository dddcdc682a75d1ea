using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// One alert waiting to pop up in the web interface for its owner.
	/// </summary>
	[Serializable]
	public class PopupAlertItem
	{
		public string Guid = System.Guid.NewGuid().ToString("N");
		public string Subject = "";
		public string Text = "";
		public DateTime TimeOccuredUTC = DateTime.UtcNow;
		/// <summary>
		/// The alert stays hidden until this time; MinValue shows it at once.
		/// </summary>
		public DateTime SnoozeTimeUTC = DateTime.MinValue;
		public bool IsNew = true;

		public PopupAlertItem()
		{
		}

		public PopupAlertItem(string subject, string text, DateTime timeOccuredUTC)
		{
			Subject = subject;
			Text = text;
			TimeOccuredUTC = timeOccuredUTC;
		}
	}
}
