<%@ Page Language="C#" Inherits="QualeLio.HelperClasses.CustomPage" MasterPageFile="~/MasterPages/Horizon/Root.master" %>
<asp:Content ContentPlaceHolderID="PH" runat="server" />
