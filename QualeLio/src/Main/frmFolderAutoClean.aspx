<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolderAutoClean" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@Folders" PageViewID="SetupTab" />
	</Tabs>
</rad:RadTabStrip>
<asp:UpdatePanel ID="UPStripContent" runat="server"><ContentTemplate>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr id="trSettingsLabel" runat="server"><td><evb:GlobalizedLabel ID="SettingsLockedLabel" runat="server" ResourceIDPage="SettingsLocked" /></td></tr>
			<tr><td><asp:RadioButton ID="OverrideOffRadio" runat="server" GroupName="Override" AutoPostBack="true" /></td></tr>
			<tr><td><asp:RadioButton ID="OverrideOnRadio" runat="server" GroupName="Override" AutoPostBack="true" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAllowUserOverride" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="SetupTab" runat="server">
		<span id="GridButtons" runat="server">
			<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Icons/Add.png" />
			<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" />
			<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
		</span>
		<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
		<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate>
		<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
		</ContentTemplate></asp:UpdatePanel>
	</rad:PageView>
</rad:RadMultiPage>
</ContentTemplate></asp:UpdatePanel>
</asp:Content>
