<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSendEmail" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSend" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:TextBox ID="txtFrom" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="ddTo" runat="server" />
<table><tr id="trTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GL4" runat="server" />
<asp:TextBox ID="txtTo" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtToHeader" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtBody" runat="server" />
<rad:RadEditor ID="editorBody" runat="server" />
</asp:Content>
