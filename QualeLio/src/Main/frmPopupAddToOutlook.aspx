<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupAddToOutlook" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" ImageFile="Icons/OK.png" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<p><evb:GlobalizedLabel ID="Globalizedlabel38" runat="server" ResourceIDGlobal="@AddToOutlookExplanation" /></p>
<script type="text/javascript">
// the popup window's script calls: ClosePopup closes it (or returns to the page it came from)
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
</script>
</asp:Content>
