<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyInfo" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ContactInfo" Src="~/UserControls/ContactInfo.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<ascx:ContactInfo ID="wucContactInfo" runat="server" />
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
