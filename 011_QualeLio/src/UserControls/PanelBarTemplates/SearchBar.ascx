<%@ Control AutoEventWireup="false" Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.SearchBar" %>
<asp:TextBox ID="txtSearch" runat="server" />
<asp:DropDownList ID="ddType" runat="server" />
<uc:SkinTextImageButton ID="SearchButton" runat="server" />
