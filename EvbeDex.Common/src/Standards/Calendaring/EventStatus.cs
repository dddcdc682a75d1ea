namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// The iCalendar STATUS of an event or to-do.
	/// </summary>
	public enum EventStatus
	{
		None,
		NeedsAction,
		InProcess,
		Completed,
		Canceled,
		Tentative,
		Confirmed
	}
}
