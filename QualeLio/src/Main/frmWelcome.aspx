<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmWelcome" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<span id="divNormalPage" runat="server">
	<evb:ButtonBarIcon ID="BackTextImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
	<evb:ButtonBarIcon ID="NextTextImageButton" runat="server" ResourceIDGlobal="@Next" ImageFile="Next.png" />
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Finish" ImageFile="Save.png" />
</span>
<p><evb:GlobalizedLabel ID="lblWelcomeMessage" runat="server" /></p>
<p><asp:Label ID="lblProgress" runat="server" /></p>
<table id="tblPage1" runat="server">
	<tr><td colspan="2"><evb:GlobalizedLabel ID="gl0" runat="server" ResourceIDGlobal="@TimeZoneExplanation" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" ResourceIDGlobal="@TimeZone" /></td><td><asp:DropDownList ID="ddTimeZone" runat="server" /></td></tr>
</table>
<asp:TextBox ID="txtPageNumber" runat="server" style="display:none" />
</asp:Content>
