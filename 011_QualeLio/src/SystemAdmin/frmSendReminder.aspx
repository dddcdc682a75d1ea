<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSendReminder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSend" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:DropDownList ID="ddTo" runat="server" />
<table><tr id="trTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GL4" runat="server" />
<asp:TextBox ID="txtTo" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtSubject" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtBody" runat="server" />
</asp:Content>
