<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContactMapping" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnContinue" runat="server" ResourceIDGlobal="@Continue" ImageFile="Next.png" />
</div>
<table>
	<tr><th><evb:GlobalizedLabel runat="server" ResourceIDPage="YourFields" /></th><th><evb:GlobalizedLabel runat="server" ResourceIDPage="OurFields" /></th></tr>
</table>
<span id="tdMapFieldsContainer" runat="server"></span>
</asp:Content>
