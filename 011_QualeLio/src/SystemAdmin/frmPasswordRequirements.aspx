<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmPasswordRequirements" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" />
<evb:ValidatedTextBox ID="txtPassLength" runat="server" />
<evb:GlobalizedCheckbox ID="chkPassLength" runat="server" />
<evb:GlobalizedCheckbox ID="chkNumber" runat="server" />
<evb:GlobalizedCheckbox ID="chkCapital" runat="server" />
<evb:GlobalizedCheckbox ID="chkLower" runat="server" />
<evb:GlobalizedCheckbox ID="chkSymbol" runat="server" />
<evb:GlobalizedCheckbox ID="chkSameAsUsername" runat="server" />
<evb:GlobalizedCheckbox ID="chkPasswordRequirements" runat="server" />
</asp:Content>
