<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSharingPeople" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSaveSharing" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnCancelSharing" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr id="trAddMode" runat="server">
		<td colspan="2">
			<table>
				<tr><td><asp:RadioButton ID="radUser" runat="server" GroupName="ShareWith" Checked="true" /><asp:Label ID="lblUsers" runat="server" AssociatedControlID="radUser" /></td><td><asp:ListBox ID="listUsers" runat="server" SelectionMode="Multiple" /></td></tr>
				<tr><td><asp:RadioButton ID="radGroup" runat="server" GroupName="ShareWith" /><asp:Label ID="lblDomainGroups" runat="server" AssociatedControlID="radGroup" /></td><td><asp:ListBox ID="listGroups" runat="server" SelectionMode="Multiple" /></td></tr>
			</table>
		</td>
	</tr>
	<tr id="trEditMode" runat="server"><td><asp:Label ID="lblSharedWithTitle" runat="server" /></td><td><asp:Label ID="lblSharedWithValue" runat="server" /></td></tr>
	<tr><td><asp:Label ID="lblPermissions" runat="server" AssociatedControlID="ddPermissions" /></td><td><asp:DropDownList ID="ddPermissions" runat="server" /></td></tr>
</table>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
