<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmHelp" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Close" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<p><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@HelpTopics" /></p>
<ul>
	<li><asp:Literal ID="HelpForThisPage" runat="server" /></li>
	<li><asp:Literal ID="HelpContents" runat="server" /></li>
	<li><asp:Literal ID="HelpSearch" runat="server" /></li>
</ul>
<table>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@Version" /></td><td><asp:Literal ID="ProductName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Support" /></td><td><a id="STLink" runat="server" href="~/About/frmAbout.aspx" target="_blank"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@About" /></a></td></tr>
</table>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from), ReloadLeftBar reloads the page that opened it
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
function ReloadLeftBar() { if (window.opener) window.opener.location.reload(); else if (top != window) top.location.reload(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
