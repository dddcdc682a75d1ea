using System;
using System.Web.UI;
using EvbeDex.Common;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Base of the web interface's user controls: global resource strings, and the control's own
	/// strings under the name of its code-behind class (without "QualeLio.").
	/// </summary>
	public class WebUserControlBase : UserControl
	{
		public string GlobalString(string ID)
		{
			return ResourceManager.GetGlobalResourceString(ID);
		}

		public string PageString(string ID)
		{
			// a control made from markup is a generated subclass of its code-behind class
			Type type = GetType().Assembly == typeof(WebUserControlBase).Assembly ? GetType() : GetType().BaseType;
			string typeName = type.ToString();
			if (typeName.StartsWith("QualeLio."))
				typeName = typeName.Substring("QualeLio.".Length);
			return ResourceManager.GetGlobalResourceString(typeName + "_" + ID, typeName + "_");
		}
	}
}
