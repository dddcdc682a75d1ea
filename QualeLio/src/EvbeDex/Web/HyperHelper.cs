using System;
using EvbeDex.HyperControls;

namespace EvbeDex.Web
{
	/// <summary>Sets up the HyperControls of a page the same way everywhere.</summary>
	public static class HyperHelper
	{
		public static void Setup(HyperPager pager)
		{
			if (string.IsNullOrEmpty(pager.CssClass))
				pager.CssClass = "HyperPager";
		}
	}
}
