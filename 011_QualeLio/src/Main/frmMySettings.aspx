<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMySettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnShowPassword" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="Tab1" />
		<rad:Tab ID="Tab3" />
		<rad:Tab ID="Tab4" />
		<rad:Tab ID="Tab2" />
		<rad:Tab ID="Tab5" />
		<rad:Tab ID="Tab6" />
		<rad:Tab ID="Tab7" />
	</Tabs>
</rad:RadTabStrip>
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
