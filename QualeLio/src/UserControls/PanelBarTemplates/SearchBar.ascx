<%@ Control AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.SearchBar" %>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SearchFor" /></td><td><asp:TextBox ID="txtSearch" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SearchIn" /></td><td><asp:DropDownList ID="ddType" runat="server" /></td></tr>
	<tr><td></td><td><uc:SkinTextImageButton ID="SearchButton" runat="server" ResourceIDGlobal="@Search" ImageFile="Icons/Search.png" /></td></tr>
</table>
