<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmEnableDisableEvents" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@Category" /></td><td><asp:DropDownList ID="ddCategories" runat="server" onchange="for (var i = 0; i != this.options.length; i++) { var t = document.getElementById(this.options[i].value); if (t) t.style.display = i == this.selectedIndex ? '' : 'none'; }" /></td></tr>
</table>
<div id="TableContainer" runat="server"></div>
</asp:Content>
