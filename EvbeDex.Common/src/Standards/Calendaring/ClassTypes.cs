namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// The iCalendar CLASS (access classification) of a component.
	/// </summary>
	public enum ClassTypes
	{
		Public,
		Private,
		Confidential
	}
}
