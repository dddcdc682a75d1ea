<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupUserList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="OKImageButton" runat="server" />
<asp:HiddenField ID="txtContents" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:LinkButton ID="btnSubmit" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
