<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupContactsListInner" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false" AllowSorting="true"><Columns>
<asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="chkSelect" runat="server" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="fullName" SortExpression="fullName" />
<asp:BoundColumn DataField="email" SortExpression="email" />
</Columns></evb:HoverGrid>
<asp:LinkButton ID="btnSubmit" runat="server" />
</asp:Content>
