<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmBlackList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddBlackIPImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmBlackListAdd.aspx?add=blacklist" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" NavigateTarget="doubleclick" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
