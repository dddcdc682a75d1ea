<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmFolderAutoCleanAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" />
<asp:DropDownList ID="ddFolder" runat="server" />
<evb:GlobalizedCheckbox ID="chkEnable" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="drpType" runat="server" />
<table><tr id="trDate" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtDays" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<table><tr id="trSize1" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtBefore" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" />
<table><tr id="trSize2" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtAfter" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
</asp:Content>
