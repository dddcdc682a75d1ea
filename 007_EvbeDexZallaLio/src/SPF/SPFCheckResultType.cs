namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// The outcome of an SPF check (the RFC 4408 results, and Unknown).
	/// </summary>
	public enum SPFCheckResultType
	{
		None,
		Neutral,
		Pass,
		Fail,
		SoftFail,
		TempError,
		PermError,
		Unknown
	}
}
