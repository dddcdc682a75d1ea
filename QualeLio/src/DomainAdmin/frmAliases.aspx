<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmAliases" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
<table>
	<tr>
		<td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" /></td>
		<td><asp:TextBox ID="txtSearchString" runat="server" /></td>
		<td><asp:DropDownList ID="ddSearchType" runat="server" /></td>
		<td><evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Go" ImageFile="Search.png" /></td>
		<td><evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td>
	</tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddAliasImageButton" runat="server" ResourceIDGlobal="@AddAlias" ImageFile="Add.png" NavigateURL="frmUserAlias.aspx" />
	<evb:ButtonBarIcon ID="SetCatchAllImageButton" runat="server" ResourceIDGlobal="@SetCatchAll" ImageFile="CatchAll.png" NavigateURL="frmEmailAliasCatchAll.aspx" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
	<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" ClientSideScriptOnClick="var r=document.getElementById('ctl00_SearchRow');r.style.display=r.style.display=='none'?'':'none';" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
