<%@ Page Language="C#" Inherits="QualeLio.Main.Alerts.frmAlert" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<span id="GridButtons" runat="server"></span>
<evb:ButtonBarIcon ID="btnAdd" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" PageViewID="ActionsTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server"></rad:PageView>
	<rad:PageView ID="ActionsTab" runat="server"></rad:PageView>
</rad:RadMultiPage>
<table id="Table1" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:TextBox ID="txtHookName" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<asp:DropDownList ID="ddEventGroup" runat="server" />
<table><tr id="trCategory" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" />
<asp:DropDownList ID="ddEventCategory" runat="server" />
<table><tr id="trType" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel4" runat="server" />
<asp:UpdatePanel ID="EventTypeUpdate" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:DropDownList ID="ddEventType" runat="server" />
<table><tr id="trEventTypeLabel" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" />
<asp:Label ID="lblEventType" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Table ID="OptionsTable" runat="server" />
<asp:Table ID="ConditionsTable" runat="server" />
<evb:GlobalizedCheckbox ID="enabled_timeofday" runat="server" />
<asp:DropDownList ID="conditiontype_timeofday" runat="server" />
<rad:RadTimePicker ID="condition_timeofday" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel7" runat="server" />
<rad:RadTimePicker ID="condition2_timeofday" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
