<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmEmailConfirm" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="ConfirmButton" runat="server" ResourceIDGlobal="@Send" ImageFile="Icons/Send.png" />
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<p><asp:Label ID="lblConfirm" runat="server" /></p>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from), ReloadLeftBar reloads the page that opened it
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
function ReloadLeftBar() { if (window.opener) window.opener.location.reload(); else if (top != window) top.location.reload(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
