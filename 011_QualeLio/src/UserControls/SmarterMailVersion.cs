using System;
using System.Web.UI;
using EvbeDex.Web.Controls;

namespace QualeLio.UserControls
{
	/// <summary>Shows the product's name and version (the pages' own name for ProductNameAndVersion).</summary>
	public class SmarterMailVersion : ProductNameAndVersion
	{
	}
}
