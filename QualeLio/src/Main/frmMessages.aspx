<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMessagesX" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="RefreshImageButton" runat="server" ResourceIDGlobal="@Refresh" ImageFile="Icons/Refresh.png" ClientSideScriptOnClick="PostCommand('Refresh'); return false;" />
<uc:SkinTextImageButton ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="@Search" ImageFile="Icons/Search.png" ClientSideScriptOnClick="ToggleSearch(); return false;" />
<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@Delete" ImageFile="Icons/Delete.png" ClientSideScriptOnClick="PostCommand('DeleteChecked ' + Selected());" />
<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@MarkAsRead" ClientSideScriptOnClick="PostCommand('MarkRead ' + Selected());" />
<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@MarkAsUnread" ClientSideScriptOnClick="PostCommand('UnmarkRead ' + Selected());" />
<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@Purge" ClientSideScriptOnClick="PostCommand('Purge');" />
<rad:RadMenu ID="MoveMenu" runat="server"><Items><rad:RadMenuItem Text="@CopyToFolder" /><rad:RadMenuItem Text="@MoveToFolder" /></Items></rad:RadMenu>
<span style="display:none"><asp:Image ID="LoadingImage" runat="server" /><evb:GlobalizedLabel ID="GL1" runat="server" ResourceIDGlobal="@Loading" /></span>
<p><asp:Label ID="MessageCounterLabel" runat="server" /></p>
<asp:Literal ID="UsageGraphLiteral" runat="server" />
<div id="trSearchBar" runat="server">
	<table>
		<tr><td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@SearchFor" /></td><td><asp:TextBox ID="txtSearchString" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@SearchIn" /></td><td><asp:DropDownList ID="ddCrit" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Folder" /></td><td><asp:DropDownList ID="ddFolder" runat="server" /></td></tr>
		<tr><td></td><td><evb:GlobalizedCheckbox ID="chkNewOnly" runat="server" ResourceIDGlobal="@NewMessagesOnly" /></td></tr>
		<tr><td></td><td><evb:ButtonBarIcon runat="server" ResourceIDGlobal="@Search" ImageFile="Icons/Search.png" ClientSideScriptOnClick="Search();" /></td></tr>
	</table>
</div>
<asp:Literal ID="decrementLiteral" runat="server" />
<p id="trShareInfo" runat="server"><asp:Literal ID="ShareLiteral" runat="server" /></p>
<rad:RadGrid ID="Grid" runat="server" OnItemCreated="Grid_ItemCreated" OnItemDataBound="Grid_ItemDataBound" OnItemCommand="Grid_ItemCommand" OnPageIndexChanged="Grid_PageIndexChanged" OnSortCommand="Grid_SortCommand" OnDataBound="Grid_DataBound">
	<MasterTableView>
		<Columns>
			<rad:GridBoundColumn UniqueName="chk" DataField="id" DataFormatString="&lt;input type=&quot;checkbox&quot; name=&quot;chk&quot; value=&quot;{0}&quot; onclick=&quot;cb(event);&quot; /&gt;" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="blank" DataField="NewIcon" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="Attachment" DataField="Attachment" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="HasBeenRead" DataField="HasBeenRead" Display="false" />
			<rad:GridBoundColumn UniqueName="deleted" DataField="Deleted" Display="false" />
			<rad:GridBoundColumn UniqueName="from" DataField="From" SortExpression="From" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="to" DataField="To" SortExpression="To" HtmlEncode="false" />
			<rad:GridTemplateColumn UniqueName="subject" SortExpression="Subject">
				<ItemTemplate><a href='<%# Eval("url").ToString().Replace("frmReadMail_body.aspx", "frmReadMail.aspx") %>'><%# Eval("Subject") %></a></ItemTemplate>
			</rad:GridTemplateColumn>
			<rad:GridBoundColumn UniqueName="dateSent" DataField="DateSentFriendly" SortExpression="DateSentFriendly" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="size" DataField="SizeFriendlyString" SortExpression="SizeFriendlyString" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="DeleteLink" DataField="deleteLink" HtmlEncode="false" />
		</Columns>
		<PagerTemplate>
			<asp:LinkButton ID="lnkFirst" runat="server" /> <asp:LinkButton ID="lnkPrevGroup" runat="server" /> <asp:LinkButton ID="lnkPrev" runat="server" />
			<span id="divPages" runat="server"></span>
			<asp:LinkButton ID="lnkNext" runat="server" /> <asp:LinkButton ID="lnkNextGroup" runat="server" /> <asp:LinkButton ID="lnkLast" runat="server" />
			<asp:Literal ID="litOf" runat="server" /> <asp:TextBox ID="tbPageNumber" runat="server" Columns="3" /> <asp:LinkButton runat="server" CommandName="CustomChangePage" Text="&gt;" />
		</PagerTemplate>
	</MasterTableView>
</rad:RadGrid>
<asp:Literal ID="BodyPlainTextLiteral" runat="server" />
<uc:Spacer ID="Spacer1" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// the commands the code takes as post-back arguments: Refresh, Search, Move, Delete, DeleteChecked, MarkRead, UnmarkRead, Purge
function PostCommand(arg) { __doPostBack('<%= RefreshImageButton.UniqueID %>', arg); }
// checked messages as id*folder*owner| (the argument of each row's delete link)
function Selected() {
	var list = '', boxes = document.getElementsByName('chk');
	for (var i = 0; i < boxes.length; i++) {
		if (!boxes[i].checked) continue;
		var links = boxes[i].parentNode.parentNode.getElementsByTagName('a');
		for (var j = 0; j < links.length; j++) { var m = /DM\('([^']*)'\)/.exec(links[j].getAttribute('href')); if (m) list += m[1] + '|'; }
	}
	return list;
}
function MoveMenu(folder) { PostCommand('Move "' + folder + '" ' + Selected()); }
function DM(item) { PostCommand('Delete ' + item); }
// the row's cells cancel clicks (the code's onclick: return false); the check boxes and delete links keep theirs
function cb(e) { if (e.stopPropagation) e.stopPropagation(); e.cancelBubble = true; }
function ToggleSearch() { var bar = document.getElementById('<%= trSearchBar.ClientID %>'); bar.style.display = bar.style.display == 'none' ? '' : 'none'; }
function Search() {
	PostCommand('Search ' + document.getElementById('<%= chkNewOnly.ClientID %>').checked + ' ' + document.getElementById('<%= ddCrit.ClientID %>').value + ' '
		+ encodeURIComponent(document.getElementById('<%= ddFolder.ClientID %>').value) + ' ' + document.getElementById('<%= txtSearchString.ClientID %>').value);
}
function SetupAutoCallback(ms) { if (ms > 0) setTimeout(function () { if (Selected() == '') PostCommand('Refresh'); }, ms); }
</script>
</asp:Content>
