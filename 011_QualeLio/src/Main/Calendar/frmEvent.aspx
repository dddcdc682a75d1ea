<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Calendar.frmEvent" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="DeleteImageButton" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<asp:TextBox ID="SubjectBox" runat="server" />
<asp:TextBox ID="LocationBox" runat="server" />
<rad:RadDateTimePicker ID="StartDatePicker" runat="server" />
<rad:RadDateTimePicker ID="EndDatePicker" runat="server" />
<evb:ValidatedTextBox ID="DescriptionBox" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
</asp:Content>
