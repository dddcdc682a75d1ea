/*
 * Server control that renders a sidebar search box for domain administration as raw HTML and
 * script. Render skips child controls and writes the ShowControls string. That string reads the
 * last search text from session and the skin path from the hosting CustomPage. The rendered script
 * sends the browser to the domain list or the domain alias report, with the typed text as the
 * search parameter. Pressing Enter in the box does the same.
 */
namespace QualeLio.UserControls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Text;
    using System.Security.Permissions;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web.UI.Design;

    using ArrayList = System.Collections.ArrayList;
    using HttpContext = System.Web.HttpContext;
    using WebPath = EvbeDex.Web.WebPath;
    using TextHelper = EvbeDex.Common.TextHelper;
    using UserData = EvbeDex.ZallaLio.Remoting.UserData;
    using DomainData = EvbeDex.ZallaLio.Remoting.DomainData;


    #region SearchBar Control

    [ToolboxData("<{0}:SearchBar runat=server />")]
    [global::System.ComponentModel.Designer(typeof(SearchBarDesigner))]
    [global::System.ComponentModel.DefaultProperty("Text")]
    public class SearchBar : UserControl {
        protected override void OnInit(EventArgs e) {

            base.OnInit(e);


        }



        /// <summary>
        /// Climbs the Parent chain to the nearest CustomPage ancestor and returns null when there
        /// is none.
        /// </summary>
        public HelperClasses.CustomPage ParentPage {
            get {
                HelperClasses.CustomPage p = null;
                Control c = this;

                while (!(c is HelperClasses.CustomPage) && c != null) {
                    c = c.Parent;
                    if (c is HelperClasses.CustomPage) {
                        p = (HelperClasses.CustomPage)c;
                    }
                }

                return p;
            }
        }

        /// <summary>
        /// Keys are prefixed with Skins._controls.SearchBar_, so ID Title reads the resource
        /// Skins._controls.SearchBar_Title.
        /// </summary>
        protected string PageString(string ID) {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Skins._controls.SearchBar_" + ID);
        }



        protected string GlobalString (string ID)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(ID);
        }

        /// <summary>
        /// Default rendering is replaced entirely: only the ShowControls string is written.
        /// </summary>
        protected override void Render(HtmlTextWriter output) {
            output.Write(ShowControls());
        }

        public string ShowControls() {
            // Inserted as {6} into the text input tag, making the box full width.
            string disabled = "style=\"width: 100%\"";

            StringBuilder sb = new StringBuilder();

            
            HelperClasses.CustomPage p = ParentPage;

            StringBuilder strScript = new StringBuilder();

            string searchstr = "";
            // The previous search text from session is HTML-encoded before going into the input's
            // value attribute; without a session value the box starts empty.
            if (Session["LastDomainSearchString"] != null)
            {
                searchstr = Server.HtmlEncode(Session["LastDomainSearchString"].ToString());
            }
            

            // Doubled braces are literal braces for AppendFormat. The placeholders are: {0} app
            // path, {1} domain option label, {2} and {3} search label, {4} icon, {5} previous text
            // and {7} alias option label. Option value 1 routes to the alias report page, and any
            // other value routes to frmDomains.
            sb.AppendFormat(@"
	<table cellpadding=0 cellspacing=0 class=lbgroup>
		<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{3}</th><th class=lbgroupr>&nbsp;</th></tr>
		<tr><td class=lbgroup colspan=3>
			<table class=lbitem cellpadding=2 cellspacing=0> 
				<tr>
					<td colspan=2 class=lbitem>
						<input {6} type=text class=sbsearchtext name=sbsearchtext232 id=sbsearchtext232 value=""{5}"">
						</td>
				</tr>
				<tr>
					<td class=lbitem>
						<select name=sbsearchfield232 class=sbsearchfield id=sbsearchfield232>
							<option selected=""selected"" value=""0"">{1}</option>
							<option value=""1"">{7}</option>
						</select>
					</td>
					<td class=lbitem align=right nowrap>
						<script language=javascript>
							function DoSidebarSearchAdmin()
							{{
								var type = document.getElementById(""sbsearchfield232"").value;
								var page = 'systemadmin/frmDomains.aspx';
								if(type == 1) page = 'systemadmin/reports/frmDomainAliasReport.aspx';
								
								window.location = '{0}' + page + '?search=' + document.getElementsByName(""sbsearchtext232"").item(0).value;
							}}
						</script>
						<a href=""javascript:DoSidebarSearchAdmin()"" class=ButtonBarImageButton>
								<img align=absmiddle border=0 src=""{4}""> {2}</a>
						 </td>
				</tr>
			</table> 
		</td></tr>
	</table>",
                WebPath.VirtualAppPath,
                GlobalString("@Domain"),
                GlobalString("@Search"),
                GlobalString("@Search"),
                (this.Page as HelperClasses.CustomPage).SkinPath + "Images/Icons/Search.gif",
                searchstr,
                disabled,
                GlobalString("@DomainAlias"));


            // keyHandler runs the search only when key code 13, Enter, is pressed inside the
            // sbsearchtext232 box; assigning document.onkeypress replaces any handler set there
            // before.
            strScript.Append(@"<script language=""JavaScript"">");   
                strScript.Append(@"function keyHandler(e){");
                    strScript.Append("var pressedKey;");
                    strScript.Append("if(document.all) e = window.event;");        // For IE's segregated event handler.
                    strScript.Append("if(document.layers) pressedKey = e.which;"); // Netscape
                    strScript.Append("if(document.all) pressedKey = e.keyCode;");  // IE
                    strScript.Append("if(e != null && e.srcElement != null && e.srcElement.name == 'sbsearchtext232' && pressedKey == 13) DoSidebarSearchAdmin();"); // test if enter key to fire search method 
             strScript.Append(@"} document.onkeypress = keyHandler;");
            
            strScript.Append(@"</script>");


            // The key script is emitted ahead of the table markup in the returned string.
            return strScript.ToString() + sb.ToString();
        }

    }
    #endregion 
}
