<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.Popups.frmAddFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<p><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDPage="Explanation" /></p>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@FolderName" /></td><td><evb:HyperTextBox ID="txtFolderName" runat="server" /></td></tr>
</table>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from), ReloadLeftBar reloads the page that opened it
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
function ReloadLeftBar() { if (window.opener) window.opener.location.reload(); else if (top != window) top.location.reload(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
