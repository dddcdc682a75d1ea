using System;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// The qualifier of an SPF mechanism: "+" (the default), "-", "~" or "?".
	/// </summary>
	public enum MechanismPrefix
	{
		Pass,
		Fail,
		SoftFail,
		Neutral
	}
}
