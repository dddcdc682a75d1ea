<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolderAutoClean" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveButton" runat="server" />
<span id="GridButtons" runat="server"></span>
<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" PageViewID="SetupTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="SetupTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<asp:UpdatePanel ID="UPStripContent" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table><tr id="trSettingsLabel" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="SettingsLockedLabel" runat="server" />
<asp:RadioButton ID="OverrideOffRadio" runat="server" />
<asp:RadioButton ID="OverrideOnRadio" runat="server" />
<asp:CheckBox ID="chkAllowUserOverride" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
</asp:Content>
