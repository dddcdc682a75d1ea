<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmNotes" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
<table>
	<tr>
		<td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" /></td>
		<td><asp:TextBox ID="txtSearchString" runat="server" /></td>
		<td><asp:DropDownList ID="lstColors" runat="server" /></td>
		<td><asp:DropDownList ID="lstCategories" runat="server" /></td>
		<td><evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Go" ImageFile="Search.png" /></td>
		<td><evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td>
	</tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="ShPH" runat="server">
<asp:Literal ID="ShareLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnAddNote" runat="server" ResourceIDGlobal="@NewNote" ImageFile="Add.png" />
	<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){DoubleClick(c[i].parentNode.parentNode.getElementsByTagName('a')[0].href);break;}" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
	<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" ClientSideScriptOnClick="var r=document.getElementById('ctl00_SearchRow');r.style.display=r.style.display=='none'?'':'none';void 0;" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// the functions the code's buttons and grid call (Scripts/Common.js has the search box's EnterHandler): an item opens in a popup (the user's default), which calls UpdateGrid here once it saved
function OpenNewMessage(url, width, height) { window.open(url, '_blank', 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes'); }
function UpdateGrid() { window.location.href = window.location.href; }
function DoubleClick(url) { if (/[?&]inpopup=true/i.test(url)) OpenNewMessage(url, 600, 500); else window.location.href = url; }
// a row's link to an item meant for a popup opens as one
document.getElementById('<%= HyperGrid1.ClientID %>').onclick = function (e) {
	var a = e.target.closest ? e.target.closest('a[href]') : null;
	if (a && /[?&]inpopup=true/i.test(a.getAttribute('href'))) { e.preventDefault(); DoubleClick(a.href); }
};
</script>
</asp:Content>
