using System.Security.Principal;

using Nevron.GraphicsCore;
using Nevron.Chart;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Standards;
using EvbeDex.Common.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using EvbeDex.Common.Graphics;

using Nevron.Utility;

namespace QualeLio.HelperClasses.ChartRendering
{
	/// <summary> 
	/// ChartArea - Exposes common functionality to a area chart rendering object
	/// </summary>
	public class ChartArea : ChartBase
	{
		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="is3D"></param>
		public ChartArea(bool is3D) : base(is3D)
		{
		}
		#endregion
	}
}
