// Stand-in for Telerik RadControls: the text part of a date picker (its skin only).
namespace Telerik.WebControls
{
	public class RadDateInput
	{
		public string Skin { get; set; }
		public string SkinsPath { get; set; }
	}
}
