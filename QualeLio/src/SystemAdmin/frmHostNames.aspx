<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmHostNames" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmHostnameAdd.aspx" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
