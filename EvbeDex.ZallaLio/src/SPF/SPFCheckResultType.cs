using System;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// The outcome of an SPF check (RFC 4408 results).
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
