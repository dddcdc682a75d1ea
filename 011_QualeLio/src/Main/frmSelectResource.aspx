<%@ Page Language="C#" Inherits="QualeLio.Main.frmSelectResource" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" OnClick="btnSave_Click" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<table><tr><td id="tdContacts" runat="server"></td></tr></table>
<evb:GlobalizedRadioButton ID="radContacts" runat="server" />
<table><tr><td id="tdCalendars" runat="server"></td></tr></table>
<evb:GlobalizedRadioButton ID="radCals" runat="server" />
<table><tr><td id="tdTasks" runat="server"></td></tr></table>
<evb:GlobalizedRadioButton ID="radTasks" runat="server" />
<table><tr><td id="tdNotes" runat="server"></td></tr></table>
<evb:GlobalizedRadioButton ID="radNotes" runat="server" />
<table><tr><td id="tdFolders" runat="server"></td></tr></table>
<evb:GlobalizedRadioButton ID="radFolders" runat="server" />
<asp:DropDownList ID="ddFolders" runat="server" />
</asp:Content>
