<%@ Page Language="C#" Inherits="QualeLio.Main.frmSelectResource" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSave" OnClick="btnSave_Click" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmMySharedResources.aspx" />
</div>
<table>
	<tr><td id="tdContacts" runat="server"><evb:GlobalizedRadioButton ID="radContacts" runat="server" GroupName="Resource" ResourceIDGlobal="@MyContacts" /></td></tr>
	<tr><td id="tdCalendars" runat="server"><evb:GlobalizedRadioButton ID="radCals" runat="server" GroupName="Resource" ResourceIDGlobal="@MyCalendar" /></td></tr>
	<tr><td id="tdTasks" runat="server"><evb:GlobalizedRadioButton ID="radTasks" runat="server" GroupName="Resource" ResourceIDGlobal="@MyTasks" /></td></tr>
	<tr><td id="tdNotes" runat="server"><evb:GlobalizedRadioButton ID="radNotes" runat="server" GroupName="Resource" ResourceIDGlobal="@MyNotes" /></td></tr>
	<tr><td id="tdFolders" runat="server"><evb:GlobalizedRadioButton ID="radFolders" runat="server" GroupName="Resource" ResourceIDGlobal="@Folder" /> <asp:DropDownList ID="ddFolders" runat="server" /></td></tr>
</table>
</asp:Content>
