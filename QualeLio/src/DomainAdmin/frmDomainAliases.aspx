<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainAliases" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddAliasImageButton" runat="server" ResourceIDGlobal="@AddDomainAlias" ImageFile="Add.png" NavigateURL="frmDomainAliases.aspx?add=true" />
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmDomainAliases.aspx" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@DomainAliasName" /></td><td><evb:ValidatedTextBox ID="EditAliasName" runat="server" /></td></tr>
	<tr id="AddIPAddressRow" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@PointsTo" /></td><td><asp:Label ID="PointsToLabel" runat="server" /></td></tr>
	<tr id="TrVerifyRecordRow" runat="server"><td></td><td><evb:GlobalizedCheckbox ID="EditCheckMx" runat="server" ResourceIDGlobal="@VerifyMxRecord" /></td></tr>
</table>
</asp:Content>
