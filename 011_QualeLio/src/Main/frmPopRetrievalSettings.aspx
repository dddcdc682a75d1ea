<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopRetrievalSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<table id="tblPopRetrievalSettings" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtServerAddress" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtPort" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="txtUserName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtPassword" runat="server" />
<asp:CheckBox ID="chkApopAuthentication" runat="server" />
<asp:CheckBox ID="chkLeaveMessageOnServer" runat="server" />
<evb:GlobalizedCheckbox ID="chkUseSSL" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" />
<asp:DropDownList ID="lstFolders" runat="server" />
</asp:Content>
