<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmSpamLists" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<asp:Label ID="lblCheck" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:TextBox ID="txtLookup" runat="server" />
<evb:GlobalizedCheckbox ID="chkFiltering" runat="server" />
<evb:GlobalizedCheckbox ID="chkBlocking" runat="server" />
<evb:GlobalizedCheckbox ID="chkOutgoing" runat="server" />
<asp:Table ID="tblWeights" runat="server" />
<asp:HyperLink ID="lnkAddHeader" runat="server" NavigateUrl="frmCustomHeader.aspx" />
<asp:Table ID="tblHeaders" runat="server" />
</asp:Content>
