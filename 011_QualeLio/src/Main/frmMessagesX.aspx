<%@ Page Language="C#" Inherits="QualeLio.Main.frmMessagesX" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<rad:RadMenu ID="MoveMenu" runat="server" />
<uc:SkinTextImageButton ID="btnShowHideSearchBar" runat="server" />
<asp:Literal ID="UsageGraphLiteral" runat="server" />
<uc:SkinTextImageButton ID="RefreshImageButton" runat="server" />
<asp:Label ID="MessageCounterLabel" runat="server" />
<asp:Image ID="LoadingImage" runat="server" />
<evb:GlobalizedLabel ID="GL1" runat="server" />
<span id="trSearchBar" runat="server"></span>
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<asp:DropDownList ID="ddCrit" runat="server" />
<asp:DropDownList ID="ddFolder" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedCheckbox ID="chkNewOnly" runat="server" />
<asp:Literal ID="decrementLiteral" runat="server" />
<span id="trShareInfo" runat="server"></span>
<asp:Literal ID="ShareLiteral" runat="server" />
<rad:RadGrid ID="Grid" runat="server" />
<asp:Literal ID="BodyPlainTextLiteral" runat="server" />
<uc:Spacer ID="Spacer1" runat="server" />
</asp:Content>
