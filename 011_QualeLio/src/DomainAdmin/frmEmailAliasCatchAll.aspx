<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmEmailAliasCatchAll" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="CatchAllDropDown" runat="server" />
</asp:Content>
