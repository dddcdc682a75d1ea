<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmPopupAvailability" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="OKImageButton" runat="server" ResourceIDGlobal="@OK" ImageFile="OK.png" ClientSideScriptOnClick="window.close();" />
	<evb:ButtonBarIcon ID="PreviousDate" runat="server" ResourceIDGlobal="@Previous" ImageFile="Previous.png" />
	<evb:ButtonBarIcon ID="NextDate" runat="server" ResourceIDGlobal="@Next" ImageFile="Next.png" />
</div>
<h3><asp:Literal ID="DateLiteral" runat="server" /></h3>
<asp:Literal ID="ImageLiteral" runat="server" />
</asp:Content>
