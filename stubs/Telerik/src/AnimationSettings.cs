// Stand-in for Telerik RadControls: how a menu group opens or closes.
namespace Telerik.WebControls
{
	public class AnimationSettings
	{
		public AnimationType Type { get; set; }
	}
}
