<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditEmailReports" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<div>
	<evb:ButtonBarIcon ID="NewIcon" runat="server" ResourceIDGlobal="@NewEmailReport" ImageFile="Add.png" OnClick="NewIcon_Click" />
	<evb:ButtonBarIcon ID="SendIcon" runat="server" ResourceIDGlobal="@SendNow" ImageFile="Send.png" OnClick="SendIcon_Click" />
	<evb:ButtonBarEditIcon ID="EditIcon" runat="server" OnClick="EditIcon_Click" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" runat="server" OnClick="DeleteIcon_Click" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" OnRegenerateGrid="HyperGrid1_RegenerateGrid" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
</asp:Content>
