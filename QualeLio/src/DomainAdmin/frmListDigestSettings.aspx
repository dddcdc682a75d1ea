<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmListDigestSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="SendNowImageButton" runat="server" ResourceIDGlobal="@SendNow" ImageFile="Send.png" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MailingList" /></td><td><asp:Label ID="lblListName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="chkStripAttachments" runat="server" /><evb:GlobalizedLabel runat="server" AssociatedControlID="chkStripAttachments" ResourceIDGlobal="@StripNonTextAttachments" /></td></tr>
	<tr><td><asp:CheckBox ID="chkUseHeader" runat="server" /></td><td><asp:TextBox ID="txtHeader" runat="server" TextMode="MultiLine" Rows="4" /></td></tr>
	<tr><td><asp:CheckBox ID="chkUseSeparator" runat="server" /><evb:GlobalizedLabel runat="server" AssociatedControlID="chkUseSeparator" ResourceIDGlobal="@Separator" /></td><td><asp:TextBox ID="txtSeparator" runat="server" TextMode="MultiLine" Rows="4" /></td></tr>
	<tr><td><asp:CheckBox ID="chkUseFooter" runat="server" /></td><td><asp:TextBox ID="txtFooter" runat="server" TextMode="MultiLine" Rows="4" /></td></tr>
</table>
</asp:Content>
