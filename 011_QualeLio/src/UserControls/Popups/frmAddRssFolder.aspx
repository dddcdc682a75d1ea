<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmAddRssFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" />
<evb:ButtonBarIcon ID="SaveButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:DropDownList ID="ddFolders" runat="server" />
<table><tr id="trOldName" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:Label ID="lblOldFolderName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:HyperTextBox ID="txtFolderName" runat="server" />
</asp:Content>
