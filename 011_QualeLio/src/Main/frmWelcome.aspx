<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmWelcome" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<span id="divNormalPage" runat="server"></span>
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="NextTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="BackTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="lblWelcomeMessage" runat="server" />
<asp:Label ID="lblProgress" runat="server" />
<evb:GlobalizedLabel ID="gl0" runat="server" />
<table id="tblPage1" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" />
<asp:DropDownList ID="ddTimeZone" runat="server" />
<asp:TextBox ID="txtPageNumber" runat="server" />
</asp:Content>
