<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">

</asp:Content>
