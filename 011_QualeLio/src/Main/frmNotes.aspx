<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmNotes" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAddNote" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" />
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<asp:DropDownList ID="lstColors" runat="server" />
<asp:DropDownList ID="lstCategories" runat="server" />
<evb:ButtonBarIcon ID="btnGo" runat="server" />
<evb:ButtonBarIcon ID="btnClear" runat="server" />
<asp:Literal ID="ShareLiteral" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
