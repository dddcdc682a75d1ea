<%@ Page Language="C#" Inherits="QualeLio.Main.frmMessagesX" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<rad:RadMenu ID="MoveMenu" runat="server"><Items>
<rad:RadMenuItem ID="RadMenuItem1" />
<rad:RadMenuItem ID="RadMenuItem2" />
<rad:RadMenuItem ID="RadMenuItem3" />
<rad:RadMenuItem ID="RadMenuItem4" />
<rad:RadMenuItem ID="RadMenuItem5" />
<rad:RadMenuItem ID="RadMenuItem6" />
<rad:RadMenuItem ID="RadMenuItem7" />
<rad:RadMenuItem ID="RadMenuItem8" />
<rad:RadMenuItem ID="RadMenuItem9" />
</Items></rad:RadMenu>
<uc:SkinTextImageButton ID="btnShowHideSearchBar" runat="server" />
<asp:Literal ID="UsageGraphLiteral" runat="server" />
<uc:SkinTextImageButton ID="RefreshImageButton" runat="server" />
<asp:Label ID="MessageCounterLabel" runat="server" />
<asp:Image ID="LoadingImage" runat="server" />
<evb:GlobalizedLabel ID="GL1" runat="server" />
<span id="trSearchBar" runat="server"></span>
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<asp:DropDownList ID="ddCrit" runat="server" />
<asp:DropDownList ID="ddFolder" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedCheckbox ID="chkNewOnly" runat="server" />
<asp:Literal ID="decrementLiteral" runat="server" />
<span id="trShareInfo" runat="server"></span>
<asp:Literal ID="ShareLiteral" runat="server" />
<rad:RadGrid ID="Grid" runat="server" OnItemCreated="Grid_ItemCreated" OnItemDataBound="Grid_ItemDataBound" OnItemCommand="Grid_ItemCommand" OnPageIndexChanged="Grid_PageIndexChanged" OnSortCommand="Grid_SortCommand" OnDataBound="Grid_DataBound">
	<MasterTableView>
		<Columns>
			<rad:GridBoundColumn UniqueName="chk" DataField="id" DataFormatString="&lt;input type=&quot;checkbox&quot; name=&quot;chk&quot; value=&quot;{0}&quot; /&gt;" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="blank" DataField="NewIcon" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="Attachment" DataField="Attachment" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="HasBeenRead" DataField="HasBeenRead" Display="false" />
			<rad:GridBoundColumn UniqueName="deleted" DataField="Deleted" Display="false" />
			<rad:GridBoundColumn UniqueName="from" DataField="From" SortExpression="From" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="to" DataField="To" SortExpression="To" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="subject" DataField="Subject" SortExpression="Subject" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="dateSent" DataField="DateSentFriendly" SortExpression="DateSentFriendly" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="size" DataField="SizeFriendlyString" SortExpression="SizeFriendlyString" HtmlEncode="false" />
			<rad:GridBoundColumn UniqueName="DeleteLink" DataField="deleteLink" HtmlEncode="false" />
		</Columns>
		<PagerTemplate>
			<asp:LinkButton ID="lnkFirst" runat="server" /> <asp:LinkButton ID="lnkPrevGroup" runat="server" /> <asp:LinkButton ID="lnkPrev" runat="server" />
			<div id="divPages" runat="server"></div>
			<asp:LinkButton ID="lnkNext" runat="server" /> <asp:LinkButton ID="lnkNextGroup" runat="server" /> <asp:LinkButton ID="lnkLast" runat="server" />
			<asp:Literal ID="litOf" runat="server" /> <asp:TextBox ID="tbPageNumber" runat="server" />
		</PagerTemplate>
	</MasterTableView>
</rad:RadGrid>
<asp:Literal ID="BodyPlainTextLiteral" runat="server" />
<uc:Spacer ID="Spacer1" runat="server" />
</asp:Content>
