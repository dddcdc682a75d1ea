<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmAddFavoriteReport" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<script type="text/javascript">
// called once the favorite is saved: the opening page's report tree reloads and the window closes
function ReloadLeftBar() { try { if (window.opener && window.opener.parent && window.opener.parent.UpdateSection) window.opener.parent.UpdateSection('reload'); } catch (e) { } window.close(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
<div>
	<evb:ButtonBarIcon ID="AddFavoriteButton" runat="server" ResourceIDGlobal="@AddToFavorites" ImageFile="Favorites.png" OnClick="OKButton_Click" />
	<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="window.close();" />
</div>
<asp:Label ID="lblResult" runat="server" />
<asp:Label ID="lblID" runat="server" Visible="false" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblReportItem" runat="server" ResourceIDGlobal="@ReportItem" /></td><td><asp:Label ID="lblReportItemCont" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblName" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblDateRange" runat="server" ResourceIDGlobal="@DefaultDateRange" /></td><td><asp:DropDownList ID="drpDateRange" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblRows" runat="server" ResourceIDGlobal="@Rows" Visible="false" /></td><td><asp:DropDownList ID="drpRows" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblSortBy" runat="server" ResourceIDGlobal="@SortBy" Visible="false" /></td><td><asp:DropDownList ID="drpSortBy" runat="server" Visible="false" /> <asp:DropDownList ID="drpSortOrder" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:AutoLabel ID="lblChart" runat="server" Text="@Chart" Visible="false" /></td><td><asp:DropDownList ID="drpChart" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:AutoLabel ID="lblValue1" runat="server" Text="@Value1" Visible="false" /></td><td><asp:DropDownList ID="drpValue1" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:AutoLabel ID="lblValue2" runat="server" Text="@Value2" Visible="false" /></td><td><asp:DropDownList ID="drpValue2" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:AutoLabel ID="lblGroupBy" runat="server" Text="@GroupBy" Visible="false" /></td><td><asp:DropDownList ID="drpGroupBy" runat="server" Visible="false" /></td></tr>
</table>
</form></body></html>
