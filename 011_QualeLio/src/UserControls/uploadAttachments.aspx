<%@ Page Language="C#" Inherits="QualeLio.UserControls.UploadAttachments" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">

</asp:Content>
