<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactsListInner" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="email" DataFormatString="&lt;input type=&quot;checkbox&quot; name=&quot;chk&quot; value=&quot;{0}&quot; /&gt;" />
<asp:BoundColumn DataField="fullName" SortExpression="fullName" />
<asp:BoundColumn DataField="email" SortExpression="email" />
</Columns></evb:HoverGrid>
<asp:LinkButton ID="btnSubmit" runat="server" />
<script type="text/javascript">
// the heading's check box checks or clears every row
function SetChecked(on) { var boxes = document.getElementsByName('chk'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = on; }
</script>
</asp:Content>
