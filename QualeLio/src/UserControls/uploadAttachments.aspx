<%@ Page Language="C#" Inherits="QualeLio.UserControls.UploadAttachments" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="Attachments" Src="~/UserControls/PanelBarTemplates/Attachments.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<ascx:Attachments ID="Attachments" runat="server" />
</asp:Content>
