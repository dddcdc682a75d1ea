<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmRenameDomain" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:Label ID="lblOldName" runat="server" />
<asp:TextBox ID="txtNewDomainName" runat="server" />
</asp:Content>
