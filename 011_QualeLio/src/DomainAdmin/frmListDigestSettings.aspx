<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmListDigestSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="SendNowImageButton" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<asp:Label ID="lblListName" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<asp:CheckBox ID="chkStripAttachments" runat="server" />
<asp:CheckBox ID="chkUseHeader" runat="server" />
<asp:TextBox ID="txtHeader" runat="server" TextMode="MultiLine" />
<asp:CheckBox ID="chkUseSeparator" runat="server" />
<asp:TextBox ID="txtSeparator" runat="server" TextMode="MultiLine" />
<asp:CheckBox ID="chkUseFooter" runat="server" />
<asp:TextBox ID="txtFooter" runat="server" TextMode="MultiLine" />
</asp:Content>
