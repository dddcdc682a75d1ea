<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmListSubscribers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="SPH" runat="server">
<table>
	<tr>
		<td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@Search" /></td>
		<td><asp:TextBox ID="txtSearchString" runat="server" /></td>
		<td><evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Go" ImageFile="Search.png" /></td>
		<td><evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td>
	</tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="btnView" runat="server">
	<evb:ButtonBarIcon ID="AddImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
	<evb:ButtonBarIcon ID="DeleteAllIcon" runat="server" ResourceIDGlobal="@DeleteAll" ImageFile="Delete.png" />
	<evb:ButtonBarIcon ID="UploadIcon" runat="server" ResourceIDGlobal="@Upload" ImageFile="Upload.png" />
	<evb:ButtonBarIcon ID="DownloadIcon" runat="server" ResourceIDGlobal="@Download" ImageFile="Download.png" />
	<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" ClientSideScriptOnClick="var r=document.getElementById('ctl00_SearchRow');r.style.display=r.style.display=='none'?'':'none';" />
</div>
<div id="btnAdd" runat="server">
	<evb:ButtonBarIcon ID="AddOkImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
</div>
<div id="btnUpload" runat="server">
	<evb:ButtonBarIcon ID="AttachOKImageButton" runat="server" ResourceIDGlobal="@Upload" ImageFile="Upload.png" />
</div>
<div id="cnlView" runat="server">
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" OnClick="CancelTextImageButton_Click" />
</div>
<div id="cnlAdd" runat="server">
	<evb:ButtonBarIcon ID="AddCancelImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<div id="cnlUpload" runat="server">
	<evb:ButtonBarIcon ID="AttachCancelImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:Literal ID="DeleteLiteral" runat="server" />
<div id="tblView" runat="server">
	<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
	<hyper:HyperGrid ID="HyperGrid1" runat="server" />
	<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
	<hyper:HyperPager ID="HyperPager1" runat="server" />
	<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
	<asp:Label ID="CounterLabel" runat="server" />
</div>
<div id="tblAdd" runat="server">
	<table>
		<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@AddSubscribersHelp" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@EmailAddresses" /></td><td><asp:TextBox ID="EntriesToAdd" runat="server" TextMode="MultiLine" Rows="10" /></td></tr>
	</table>
</div>
<div id="tblUpload" runat="server">
	<table>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@UploadMode" /></td><td><asp:RadioButton ID="rbAppend" runat="server" GroupName="UploadMode" Checked="true" /> <asp:RadioButton ID="rbReplace" runat="server" GroupName="UploadMode" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@File" /></td><td><input type="file" id="fiUpload" runat="server" /></td></tr>
		<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@UploadSubscribersHelp" /></td></tr>
	</table>
</div>
</asp:Content>
