<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolderRename" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmFolders.aspx" />
<p><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDPage="Explanation" /></p>
<p><evb:GlobalizedLabel ID="lblRenameSharedWarning" runat="server" ResourceIDPage="RenameSharedWarning" /></p>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@CurrentName" /></td><td><asp:Label ID="lblOldFolderName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@NewName" /></td><td><evb:HyperTextBox ID="txtFolderName" runat="server" /></td></tr>
</table>
<script type="text/javascript">
// after saving, the script the code writes (the frame page's ChangeFoldersIfNeccesary, ReloadLeftBar, ClosePopup) leads back to the folder list
function ClosePopup() { location.href = 'frmFolders.aspx'; }
function ReloadLeftBar() { location.href = 'frmFolders.aspx'; }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
