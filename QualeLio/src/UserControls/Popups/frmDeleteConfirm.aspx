<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmDeleteConfirm" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="DeleteButton" runat="server" ResourceIDGlobal="@Delete" ImageFile="Icons/Delete.png" />
<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@OK" ImageFile="Icons/OK.png" ClientSideScriptOnClick="ClosePopup();" />
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<p><asp:Label ID="lblConfirm" runat="server" /></p>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from), ReloadLeftBar reloads the page that opened it
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
function ReloadLeftBar() { if (window.opener) window.opener.location.reload(); else if (top != window) top.location.reload(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
