<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmEnableDisableEvents" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:DropDownList ID="ddCategories" runat="server" />
<div id="TableContainer" runat="server"></div>
</asp:Content>
