<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmUserGroups" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddUserGroupButton" runat="server" ResourceIDGlobal="@AddUserGroup" ImageFile="Add.png" NavigateURL="frmUserGroup.aspx" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
