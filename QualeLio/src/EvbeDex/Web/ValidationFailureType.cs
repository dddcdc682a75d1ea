namespace EvbeDex.Web
{
	/// <summary>Why a form field was refused; names the message shown for it.</summary>
	public enum ValidationFailureType
	{
		Empty,
		MissingField,
		Integer,
		LessThanMin,
		FieldInvalid
	}
}
