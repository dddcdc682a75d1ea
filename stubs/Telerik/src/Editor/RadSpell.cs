// Stand-in for Telerik RadControls: the spell checker's settings (no checking is done in plain HTML).
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadSpell : RadSkinnedControl
	{
		public string DictionaryLanguage { get; set; }
		public string DictionaryPath { get; set; }
	}
}
