using System;
using System.Web.UI;
using EvbeDex.Common;

namespace EvbeDex.Web.Controls
{
	/// <summary>
	/// Looks up the text of a resource ID for a control: a global ID as it is, a page ID under the
	/// name of the page's code-behind class (without the application's root namespace).
	/// </summary>
	internal static class Localizer
	{
		public static string Global(string id)
		{
			return ResourceManager.GetGlobalResourceString(id);
		}

		public static string PageString(Control control, string id)
		{
			Page page = control.Page;
			if (page == null)
				return id;
			string typeName = page.GetType().BaseType.ToString();
			if (!string.IsNullOrEmpty(ButtonBarIcon.BaseNamespace) && typeName.StartsWith(ButtonBarIcon.BaseNamespace))
				typeName = typeName.Substring(ButtonBarIcon.BaseNamespace.Length);
			return ResourceManager.GetGlobalResourceString(typeName + "_" + id, typeName + "_");
		}

		/// <summary>The text of whichever ID is set (the global one first), or null.</summary>
		public static string Text(Control control, string globalId, string pageId)
		{
			if (!string.IsNullOrEmpty(globalId))
				return Global(globalId);
			if (!string.IsNullOrEmpty(pageId))
				return PageString(control, pageId);
			return null;
		}
	}
}
