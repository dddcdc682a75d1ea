<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Alerts.frmAlertAction" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Action" /></td><td><asp:DropDownList ID="ddActionType" runat="server" /></td></tr>
</table>
<asp:Table ID="InputsTable" EnableViewState="false" runat="server" />
</asp:Content>
