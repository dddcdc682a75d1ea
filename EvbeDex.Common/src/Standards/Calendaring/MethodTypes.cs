namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// The iCalendar METHOD of a calendar object.
	/// </summary>
	public enum MethodTypes
	{
		None,
		Publish,
		REQUEST,
		REPLY,
		ADD,
		CANCEL,
		REFRESH,
		COUNTER,
		DECLINECOUNTER
	}
}
