<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDeclude" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Label ID="SplashLabel" runat="server" />
<evb:GlobalizedLabel ID="gl1" runat="server" />
<asp:Label ID="InstructionLabel1" runat="server" />
<asp:Label ID="InstructionLabel2" runat="server" />
<asp:Label ID="InstructionLabel3" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
</asp:Content>
