namespace EvbeDex.Web
{
	public enum ValidationFailureType
	{
		Empty,
		MissingField,
		Integer,
		LessThanMin
	}
}
