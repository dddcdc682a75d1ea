<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmHelp" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="CancelButton" runat="server" />
<asp:Label ID="InjectScript" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:Literal ID="HelpForThisPage" runat="server" />
<asp:Literal ID="HelpContents" runat="server" />
<asp:Literal ID="HelpSearch" runat="server" />
<asp:Literal ID="ProductName" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<a id="STLink" runat="server"></a>
</asp:Content>
