<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmReadMail_Attachment" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">

</asp:Content>
