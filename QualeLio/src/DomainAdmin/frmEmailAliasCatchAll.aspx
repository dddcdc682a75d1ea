<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmEmailAliasCatchAll" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@CatchAll" /></td><td><asp:DropDownList ID="CatchAllDropDown" runat="server" /></td></tr>
</table>
</asp:Content>
