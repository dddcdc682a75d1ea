/*
 * Builds small JavaScript snippets as strings for pages to emit. BuildFunction wraps a body in a
 * named function inside a script tag with HTML comment guards. The other method returns inline
 * code that sets matching checkboxes to the checked state of the clicked element.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using System.Web.Caching;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Builds javascript in whatever manner is needed
	/// </summary>
	class JsBuilder
	{
		public static string BuildFunction(string content, string name, params string[] parameters)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script language=\"javascript\">");
			sb.AppendLine("<!-- ");
			sb.AppendFormat("function {0}", name);
			// Parameter names are joined with commas and no spaces, so ("a","b") gives "(a,b)" and
			// no parameters give "()".
			sb.Append("(" + string.Join(",", parameters) + ")");
			sb.Append("{" + content + "}");
			sb.Append("// -->");
			sb.Append("</script>");

			return sb.ToString();
		}

		public static string BuildScript_DataGridToggleCheckboxes_Inline(string idSubstring, string formID)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("var elements = document.forms['{0}'].elements;", "aspnetForm");
			// Matching is case-insensitive because both the element id and idSubstring are
			// lowercased. "this.checked" is the checkbox whose inline handler runs this code.
			sb.Append(
					  "for(n = 0; n < elements.length; n++)" +
					  "{" +
					  "if(elements[n].type.toLowerCase() == 'checkbox' && elements[n].id.toLowerCase().indexOf('" + idSubstring.ToLowerInvariant() + "') >= 0)" +
					  "elements[n].checked = this.checked;" +
					  "}"
					 );

			return sb.ToString();
		}
	}
}
