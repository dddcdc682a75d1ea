<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContact" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnSavePopup" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" Visible="false" />
	<evb:ButtonBarIcon ID="btnDownloadVCard" runat="server" ResourceIDGlobal="@DownloadVCard" ImageFile="Download.png" />
	<evb:ButtonBarIcon ID="btnManageCategories" runat="server" ResourceIDGlobal="@ManageCategories" ImageFile="Categories.png" NavigateURL="frmPopupContactCategories.aspx" NavigateTarget="_blank" />
	<evb:ButtonBarIcon ID="btnDelete" runat="server" ResourceIDGlobal="@Delete" ImageFile="Delete.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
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
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="GenericWindow" runat="server" />
</asp:Content>
