using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	public class HGDataColumn : HGColumn
	{
	}
}
