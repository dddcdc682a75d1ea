<%@ Page Language="C#" Inherits="QualeLio.Main.frmSyncML" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<%-- nothing in the code runs a full synchronization from here --%>
<evb:ButtonBarIcon ID="btnFullSync" runat="server" ResourceIDGlobal="@FullSync" Visible="false" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmSyncMLList.aspx" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Type" /></td><td><asp:TextBox ID="txtType" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@DeviceID" /></td><td><asp:Label ID="lblDeviceID" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@LastSync" /></td><td><asp:Label ID="lblLastSync" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@SMSAddress" /></td><td><asp:TextBox ID="txtSMSAddress" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSMSEnabled" runat="server" ResourceIDGlobal="@SMSEnabled" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@ConflictResolution" /></td><td><evb:GlobalizedRadioButton ID="optServer" runat="server" GroupName="Conflict" ResourceIDGlobal="@ServerWins" /><br /><evb:GlobalizedRadioButton ID="optClient" runat="server" GroupName="Conflict" ResourceIDGlobal="@ClientWins" /></td></tr>
</table>
</asp:Content>
