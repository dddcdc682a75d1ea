<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSpoolDetails" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmSpool.aspx" />
<asp:Label ID="lblStuff" runat="server" />
</asp:Content>
