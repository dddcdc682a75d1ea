namespace QualeLio.HelperClasses
{
	/// <summary>
	/// A system notification of the service, as RemoteWrapper.GetNotifications hands it to the web interface.
	/// </summary>
	public class NotificationsData
	{
		public string ID = "";
		public string Title = "";
		public string Body = "";
		public string HelpLink = "";
		public Notification.WarningLevel Level = Notification.WarningLevel.None;
	}
}
