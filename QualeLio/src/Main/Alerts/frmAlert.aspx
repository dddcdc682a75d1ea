<%@ Page Language="C#" Inherits="QualeLio.Main.Alerts.frmAlert" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="OptionsTab" Text="@Options" />
		<rad:Tab ID="Tab2" PageViewID="ActionsTab" Text="@Actions" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table id="Table1" runat="server">
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtHookName" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@EventGroup" /></td><td><asp:DropDownList ID="ddEventGroup" runat="server" /></td></tr>
			<tr id="trCategory" runat="server"><td><evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" ResourceIDGlobal="@Category" /></td><td><asp:DropDownList ID="ddEventCategory" runat="server" /></td></tr>
			<tr id="trType" runat="server"><td><evb:GlobalizedLabel ID="GlobalizedLabel4" runat="server" ResourceIDGlobal="@EventType" /></td><td><asp:UpdatePanel ID="EventTypeUpdate" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel><asp:DropDownList ID="ddEventType" runat="server" AutoPostBack="true" /></td></tr>
			<tr id="trEventTypeLabel" runat="server" visible="false"><td><evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" ResourceIDGlobal="@EventType" /></td><td><asp:Label ID="lblEventType" runat="server" /></td></tr>
		</table>
		<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<asp:Table ID="OptionsTable" runat="server" />
		<asp:Table ID="ConditionsTable" runat="server" />
		<table>
			<tr><td><evb:GlobalizedCheckbox ID="enabled_timeofday" runat="server" ResourceIDGlobal="@TimeOfDay" /></td><td><asp:DropDownList ID="conditiontype_timeofday" runat="server" /> <rad:RadTimePicker ID="condition_timeofday" runat="server" /> <evb:GlobalizedLabel ID="GlobalizedLabel7" runat="server" ResourceIDGlobal="@And" /> <rad:RadTimePicker ID="condition2_timeofday" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="ActionsTab" runat="server">
		<span id="GridButtons" runat="server">
			<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@AddAction" ImageFile="Add.png" />
			<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
			<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
		</span>
		<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGrid1" runat="server" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
