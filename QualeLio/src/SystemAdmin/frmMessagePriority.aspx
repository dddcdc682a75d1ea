<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmMessagePriority" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmMessagePriorityOverride.aspx" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnSearch" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" Visible="false" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" /></td><td><asp:TextBox ID="txtSearchString" runat="server" /> <asp:DropDownList ID="ddSearchType" runat="server" /> <evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Go" ImageFile="Search.png" /> <evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td></tr>
</table>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
