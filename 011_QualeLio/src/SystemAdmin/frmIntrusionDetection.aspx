<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmIntrusionDetection" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server"></div>
<evb:ButtonBarIcon ID="btnAddAbuseDetectionItem" runat="server" OnClick="btnAddAbuseDetectionItem_Click" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<div id="divAdd" runat="server"></div>
<evb:ButtonBarIcon ID="btnSave" runat="server" OnClick="btnSave_Click" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL36" runat="server" />
<asp:DropDownList ID="ddAbuseDetectionTypes" runat="server" />
<table><tr id="trServiceType" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="GLOBALIZEDLABEL2" runat="server" />
<asp:DropDownList ID="ddServiceType" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtTimeFrame" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" />
<asp:Label ID="lblConnDos" runat="server" />
<asp:Label ID="lblConnInt" runat="server" />
<asp:Label ID="lblConnHarv" runat="server" />
<asp:TextBox ID="txtTriggerItemCount" runat="server" />
<asp:Label ID="lblIdenticalMessages" runat="server" />
<table><tr id="trBlockTime" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel32" runat="server" />
<asp:TextBox ID="txtBlockTime" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel33" runat="server" />
<table><tr id="trNotifyEmail" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel37" runat="server" />
<asp:TextBox ID="txtNotifyEmail" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Label ID="lblHiddenID" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>
