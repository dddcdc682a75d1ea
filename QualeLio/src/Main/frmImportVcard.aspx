<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmUploadContacts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="FileUploader" Src="~/UserControls/FileUploader.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnOK" runat="server" ResourceIDGlobal="@Import" ImageFile="Import.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@File" /></td><td><ascx:FileUploader ID="Uploader" runat="server" /></td></tr>
</table>
</asp:Content>
