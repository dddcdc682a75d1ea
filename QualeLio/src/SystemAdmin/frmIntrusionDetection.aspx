<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmIntrusionDetection" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server">
	<evb:ButtonBarIcon ID="btnAddAbuseDetectionItem" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" OnClick="btnAddAbuseDetectionItem_Click" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" NavigateTarget="doubleclick" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<div id="divAdd" runat="server">
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="btnSave_Click" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmIntrusionDetection.aspx" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL36" runat="server" ResourceIDPage="AbuseDetectType" /></td><td><asp:DropDownList ID="ddAbuseDetectionTypes" runat="server" /></td></tr>
	<tr id="trServiceType" runat="server"><td><evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" ResourceIDGlobal="@Service" /></td><td><asp:DropDownList ID="ddServiceType" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDPage="TimeFrame" /></td><td><asp:TextBox ID="txtTimeFrame" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
	<tr><td><asp:Label ID="lblConnDos" runat="server" /><asp:Label ID="lblConnInt" runat="server" /><asp:Label ID="lblConnHarv" runat="server" /></td><td><asp:TextBox ID="txtTriggerItemCount" runat="server" /> <asp:Label ID="lblIdenticalMessages" runat="server" /></td></tr>
	<tr id="trBlockTime" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel32" runat="server" ResourceIDPage="BlockTime" /></td><td><asp:TextBox ID="txtBlockTime" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel33" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
	<tr id="trNotifyEmail" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel37" runat="server" ResourceIDGlobal="@NotifyEmail" /></td><td><asp:TextBox ID="txtNotifyEmail" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
</table>
<asp:Label ID="lblHiddenID" runat="server" Visible="false" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>
