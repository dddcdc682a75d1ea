<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupUserList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" ImageFile="Icons/OK.png" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" ClientSideScriptOnClick="ClosePopup();" />
<asp:HiddenField ID="txtContents" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:LinkButton ID="btnSubmit" runat="server" />
<script type="text/javascript">
// the script the code writes on load (LoadContents) and after OK (ClosePopup)
function LoadContents() { }
function ClosePopup() { if (window.opener) window.close(); else history.back(); }
</script>
<asp:Label ID="InjectScript" runat="server" />
</asp:Content>
