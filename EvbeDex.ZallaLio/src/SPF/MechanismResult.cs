using System;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// Whether an SPF mechanism matched the sender's address, or could not be evaluated.
	/// </summary>
	public enum MechanismResult
	{
		NotMatch,
		Match,
		Exception
	}
}
