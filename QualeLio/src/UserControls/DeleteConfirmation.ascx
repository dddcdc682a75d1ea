<%@ Control Language="C#" Inherits="QualeLio.UserControls.DeleteConfirmation" %>
<div id="DeleteConfirmation" style="display:none">
	<h3><asp:Literal ID="HeaderText" runat="server" /></h3>
	<asp:Literal ID="ConfirmDeleteText" runat="server" />
	<asp:Literal ID="ConfirmDeleteAll" runat="server" />
	<asp:Literal ID="ConfirmPurgeAll" runat="server" />
	<div id="Button" runat="server">
		<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@OK" />
		<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ClientSideScriptOnClick="document.getElementById('DeleteConfirmation').style.display = 'none';" />
	</div>
</div>
