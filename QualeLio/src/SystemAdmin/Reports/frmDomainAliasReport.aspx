<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmDomainAliasReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@Refresh" />
<evb:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false"><Columns>
	<asp:TemplateColumn><ItemTemplate><img src='<%# Eval("img") %>' alt="" /></ItemTemplate></asp:TemplateColumn>
	<asp:HyperLinkColumn DataTextField="name" DataNavigateUrlField="editURL" />
	<asp:BoundColumn DataField="domainname" />
	<asp:HyperLinkColumn DataNavigateUrlField="deleteURL" Text="X" />
</Columns></evb:HoverGrid>
</asp:Content>
