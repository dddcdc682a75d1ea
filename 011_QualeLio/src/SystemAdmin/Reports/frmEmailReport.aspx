<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmEmailReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="SaveImageButton" runat="server" />
<uc:SkinTextImageButton ID="CancelImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:TextBox ID="txtReportName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtMailFrom" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtMailTo" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:Literal ID="reportList" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:DropDownList ID="ddFrequency" runat="server" />
</asp:Content>
