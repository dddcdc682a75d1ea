using System;
using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// The columns of a HyperGrid, in order. A page builds them before it binds the grid; columns added once the
	/// grid was bound make a new set (a page that builds its columns again for another bind shows each once).
	/// </summary>
	public class HGColumnCollection : List<HGColumn>
	{
		/// <summary>Set when the grid was bound with these columns.</summary>
		internal bool Bound;

		public new void Add(HGColumn column)
		{
			if (Bound)
				Clear();
			base.Add(column);
		}

		public new void Clear()
		{
			Bound = false;
			base.Clear();
		}
	}
}
