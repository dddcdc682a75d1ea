using System;

namespace EvbeDex.Web.Controls
{
	/// <summary>The gauge manager of the older dashboard (same work as FlashGaugeManager).</summary>
	public class FlashGaugeManagerOLD : FlashGaugeManager
	{
	}
}
