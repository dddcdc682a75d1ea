<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSharingPeople" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSaveSharing" runat="server" />
<evb:ButtonBarIcon ID="btnCancelSharing" runat="server" />
<table><tr id="trAddMode" runat="server"><td></td></tr></table>
<asp:RadioButton ID="radUser" runat="server" />
<asp:Label ID="lblUsers" runat="server" />
<asp:RadioButton ID="radGroup" runat="server" />
<asp:Label ID="lblDomainGroups" runat="server" />
<asp:ListBox ID="listUsers" runat="server" />
<asp:ListBox ID="listGroups" runat="server" />
<table><tr id="trEditMode" runat="server"><td></td></tr></table>
<asp:Label ID="lblSharedWithTitle" runat="server" />
<asp:Label ID="lblSharedWithValue" runat="server" />
<asp:Label ID="lblPermissions" runat="server" />
<asp:DropDownList ID="ddPermissions" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
