<%@ Page Language="C#" Inherits="QualeLio.Main.frmSyncMLList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@AddDevice" ImageFile="Icons/Add.png" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="EditChecked();" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// Edit opens the checked row: the first link of its row leads to the row's edit page
function EditChecked() {
	var boxes = document.getElementsByTagName('input');
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].type == 'checkbox' && boxes[i].checked && /\$check$/.test(boxes[i].name)) {
			var links = boxes[i].parentNode.parentNode.getElementsByTagName('a');
			if (links.length > 0) { location.href = links[0].href; return; }
		}
}
</script>
</asp:Content>
