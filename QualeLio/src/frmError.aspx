<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.frmError" MasterPageFile="~/MasterPages/Horizon/Error.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<p><asp:Label ID="lblMessage" runat="server" /></p>
<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" ClientSideScriptOnClick="history.back();" />
</asp:Content>
