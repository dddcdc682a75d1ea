<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSharingPermissions" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnAddUser" runat="server" ResourceIDGlobal="@AddUser" ImageFile="AddUser.png" />
	<evb:ButtonBarIcon ID="btnAddGroup" runat="server" ResourceIDGlobal="@AddGroup" ImageFile="AddGroup.png" />
	<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmMySharedResources.aspx" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
</asp:Content>
