<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmViewLogs" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSearch" runat="server" />
<evb:ButtonBarIcon ID="btnDownload" runat="server" />
<table id="tblSelect" runat="server"><tr><td></td></tr></table>
<rad:RadDatePicker ID="dtDate" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:DropDownList ID="ddType" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<evb:GlobalizedCheckbox ID="chkRelated" runat="server" />
<table id="tblResults" runat="server"><tr><td></td></tr></table>
<asp:TextBox ID="txtResults" runat="server" />
</asp:Content>
