// Stand-in for Telerik RadControls: where the editor's spell check runs.
namespace Telerik.WebControls.RadEditorUtils
{
	public enum SpellCheckProvider
	{
		Default,
		Client,
		Telerik,
		Microsoft
	}
}
