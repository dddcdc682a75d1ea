<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactCategories" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" ImageFile="Icons/OK.png" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Categories" /></td><td><asp:TextBox ID="txtCategories" runat="server" TextMode="MultiLine" /></td></tr>
</table>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from)
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
</script>
<asp:Label ID="lblScript" runat="server" />
</asp:Content>
