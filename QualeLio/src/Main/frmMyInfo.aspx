<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyInfo" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<%-- the contact control shows all its fields on one page: it has no page views for these tabs to switch --%>
<rad:RadTabStrip ID="TabStrip" runat="server" Visible="false">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@General" />
		<rad:Tab ID="Tab2" Text="@Personal" />
		<rad:Tab ID="Tab3" Text="@Home" />
		<rad:Tab ID="Tab5" Text="@Business" />
		<rad:Tab ID="Tab4" Text="@Notes" />
	</Tabs>
</rad:RadTabStrip>
<ascx:ContactInfo ID="wucContactInfo" runat="server" />
</asp:Content>
