<%@ Page Language="C#" Inherits="QualeLio.Main.frmReadMail" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="ReplyImageButton" runat="server" />
<uc:SkinTextImageButton ID="ReplyAllImageButton" runat="server" />
<uc:SkinTextImageButton ID="ForwardImageButton" runat="server" />
<uc:SkinTextImageButton ID="SpamImageButton" runat="server" />
<uc:SkinTextImageButton ID="DeleteImageButton" runat="server" />
<uc:SkinTextImageButton ID="PrintImageButton" runat="server" />
<rad:RadMenu ID="MoveMenu" OnItemClick="MoveMenu_ItemClick" runat="server"><Items><rad:RadMenuItem ID="MoveTo" /></Items></rad:RadMenu>
<uc:SkinTextImageButton ID="BackImageButton" runat="server" />
<asp:Literal ID="BodyPlainTextLiteral" runat="server" />
</asp:Content>
