<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmReadMail" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="BackImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
<uc:SkinTextImageButton ID="ReplyImageButton" runat="server" ResourceIDGlobal="@Reply" ImageFile="Icons/Reply.png" />
<uc:SkinTextImageButton ID="ReplyAllImageButton" runat="server" ResourceIDGlobal="@ReplyAll" ImageFile="Icons/ReplyAll.png" />
<uc:SkinTextImageButton ID="ForwardImageButton" runat="server" ResourceIDGlobal="@Forward" ImageFile="Icons/Forward.png" />
<uc:SkinTextImageButton ID="DeleteImageButton" runat="server" ResourceIDGlobal="@Delete" ImageFile="Icons/Delete.png" />
<uc:SkinTextImageButton ID="SpamImageButton" runat="server" />
<uc:SkinTextImageButton ID="PrintImageButton" runat="server" ResourceIDGlobal="@Print" ImageFile="Icons/Print.png" NavigateURL="javascript:window.frames['contentframe'].print();" />
<rad:RadMenu ID="MoveMenu" OnItemClick="MoveMenu_ItemClick" runat="server"><Items><rad:RadMenuItem ID="MoveTo" runat="server" Text="@MoveToFolder" /></Items></rad:RadMenu>
<asp:Literal ID="BodyPlainTextLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// the links the code writes: reply/forward open the compose page; delete, spam, move and previous/next load the body page with the action
function reply(url) { window.location.href = url; }
function Move(url) { document.getElementById('contentframe').src = decodeURIComponent(url.replace(/\+/g, ' ')); }
function Next(url, id) { Move(url); }
function DoNothing() { }
// the body frame takes the width of the page and the height of the message it shows (it does not scroll)
function FitFrame() { var f = document.getElementById('contentframe'); f.style.width = '100%'; try { f.style.height = (f.contentWindow.document.documentElement.scrollHeight + 20) + 'px'; } catch (e) { } }
document.getElementById('contentframe').onload = FitFrame;
FitFrame();
function SetID(id) { if (!new RegExp('[?&]messageid=' + id + '&', 'i').test(location.search)) location.href = location.href.replace(/([?&]messageid=)[0-9]+/i, '$1' + id); }
</script>
</asp:Content>
