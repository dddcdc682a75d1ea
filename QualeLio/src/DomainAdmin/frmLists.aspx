<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmLists" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddListImageButton" runat="server" ResourceIDGlobal="@AddList" ImageFile="Add.png" NavigateURL="frmListSettings.aspx" />
	<evb:ButtonBarEditIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
</asp:Content>
