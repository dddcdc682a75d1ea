namespace EvbeDex.Events
{
	/// <summary>
	/// Event numbers as constants, for calls that pass them without a cast.
	/// </summary>
	public static class EventType
	{
		public const int MailServerSettingsUpdated = (int)EventTypes.MailServerSettingsUpdated;
	}
}
