using System;
using System.Web.UI;
using EvbeDex.Web.Controls;

namespace QualeLio.UserControls
{
	/// <summary>Links the page to the skin's favicon (the pages' own name for FavIconControl).</summary>
	public class FavIcon : FavIconControl
	{
	}
}
