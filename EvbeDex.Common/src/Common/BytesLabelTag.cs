namespace EvbeDex.Common
{
	/// <summary>
	/// The unit a byte count is shown in.
	/// </summary>
	public enum BytesLabelTag
	{
		B,
		KB,
		MB,
		GB
	}
}
