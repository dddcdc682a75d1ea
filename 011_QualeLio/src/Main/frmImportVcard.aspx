<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmUploadContacts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="FileUploader" Src="~/UserControls/FileUploader.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnOK" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<ascx:FileUploader ID="Uploader" runat="server" />
</asp:Content>
