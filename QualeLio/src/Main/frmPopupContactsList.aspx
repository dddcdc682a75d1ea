<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactsList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" ImageFile="Icons/OK.png" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ContactList" /></td><td><asp:DropDownList ID="cmboContactLists" runat="server" AutoPostBack="true" /></td></tr>
</table>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
</asp:Content>
