/*
 * Gives the sidebar search control its design-time HTML: a two-row skinned table with a text box
 * across both columns, then a field selector beside a search link. The embedded script reads the
 * selector and navigates to the domains page, or to the domain alias report when the value is 1,
 * passing the box text as the search query. The element ids ending in 232 must match between the
 * script and the markup.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.Design.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio.UserControls
{
    /// <summary>
    /// Design time html for the sidebar search control
    /// </summary>
    public class SearchBarDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            string script = 
                @"<script language=javascript>
							function DoSidebarSearchAdmin()
							{
								var type = document.getElementById(""sbsearchfield232"").value;
								var page = 'systemadmin/frmDomains.aspx';
								if(type == 1) page = 'systemadmin/reports/frmDomainAliasReport.aspx';
								
								window.location = '' + page + '?search=' + document.getElementsByName(""sbsearchtext232"").item(0).value;
							}
							</script>";

            HelperClasses.SidebarSkin skin = new HelperClasses.SidebarSkin("Search");
            skin.StartRow();
            skin.AddColumn(@"<input style=""width: 100%"" type=""text"" class=""sbsearchtext"" id=""sbsearchtext232"" name=""sbsearchtext232"" value="""">", 2);
            skin.NewRow();
            // Option values 0 and 1 are the values the script compares to choose the target page.
            skin.AddColumn(@"<select class=""sbsearchfield"" name=""sbsearchfield232"" id=""sbsearchfield232"">
								<option selected=""selected"" value=""0"">Domain</option>
								<option value=""1"">Domain Alias</option>
							</select>");
            // The script is placed in the same cell as the link that calls it, and that cell is
            // right-aligned and kept from wrapping.
            skin.AddColumn(script + 
                       @"<a href=""javascript:DoSidebarSearchAdmin()"" class=""ButtonBarImageButton"">
								<img align=absmiddle border=0 src=""file:///c:/inetpub/wwwroot/qualelio/app_themes/default/Images/Icons/Search.gif""> Search</a>", @"align=""right"" nowrap");
            skin.EndRow();

            return skin.GenerateHTML();
            
        }
    }
}
