namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// The iCalendar ROLE of an attendee.
	/// </summary>
	public enum RoleTypes
	{
		RequiredParticipant,
		OptionalParticipant,
		NonParticipant,
		Chair
	}
}
