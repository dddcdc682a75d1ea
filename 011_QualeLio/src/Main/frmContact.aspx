<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContact" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnDownloadVCard" runat="server" />
<evb:ButtonBarIcon ID="btnManageCategories" runat="server" />
<evb:ButtonBarIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:ButtonBarIcon ID="btnSavePopup" runat="server" />
<ascx:ContactInfo ID="wucContactInfo" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab2" />
		<rad:Tab ID="Tab3" />
		<rad:Tab ID="Tab5" />
		<rad:Tab ID="Tab4" />
	</Tabs>
</rad:RadTabStrip>
</asp:Content>
