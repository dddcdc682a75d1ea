<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpBlockedSenders" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddIcon" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" OnClick="AddIcon_Click" />
<evb:ButtonBarEditIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" NavigateTarget="doubleclick" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
</asp:Content>
