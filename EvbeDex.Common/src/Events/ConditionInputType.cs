namespace EvbeDex.Events
{
	/// <summary>
	/// How the web interface asks for a condition's value.
	/// </summary>
	public enum ConditionInputType
	{
		INPUTTYPE_TEXT,
		INPUTTYPE_TEXTAREA,
		INPUTTYPE_LIST
	}
}
