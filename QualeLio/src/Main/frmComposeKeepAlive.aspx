<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmComposeKeepAlive" %>
<asp:Label ID="lblContent" runat="server" />
