using System;
using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
	/// <summary>The columns of a HyperGrid, in order.</summary>
	public class HGColumnCollection : List<HGColumn>
	{
	}
}
