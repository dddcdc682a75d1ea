<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmListSubscribers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="btnView" runat="server"></div>
<evb:ButtonBarIcon ID="AddImageButton" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" />
<evb:ButtonBarIcon ID="DeleteAllIcon" runat="server" />
<evb:ButtonBarIcon ID="UploadIcon" runat="server" />
<evb:ButtonBarIcon ID="DownloadIcon" runat="server" />
<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" />
<div id="btnAdd" runat="server"></div>
<evb:ButtonBarIcon ID="AddOkImageButton" runat="server" />
<div id="btnUpload" runat="server"></div>
<evb:ButtonBarIcon ID="AttachOKImageButton" runat="server" />
<div id="cnlView" runat="server"></div>
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" OnClick="CancelTextImageButton_Click" />
<div id="cnlAdd" runat="server"></div>
<evb:ButtonBarIcon ID="AddCancelImageButton" runat="server" />
<div id="cnlUpload" runat="server"></div>
<evb:ButtonBarIcon ID="AttachCancelImageButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<evb:ButtonBarIcon ID="btnGo" runat="server" />
<evb:ButtonBarIcon ID="btnClear" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:Literal ID="DeleteLiteral" runat="server" />
<div id="tblView" runat="server"></div>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<div id="tblAdd" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="EntriesToAdd" runat="server" />
<div id="tblUpload" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:RadioButton ID="rbAppend" runat="server" />
<asp:RadioButton ID="rbReplace" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<input type="file" id="fiUpload" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
