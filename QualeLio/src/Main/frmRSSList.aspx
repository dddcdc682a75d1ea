<%@ Page Language="C#" Inherits="QualeLio.Main.frmRSSList" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@AddFeed" ImageFile="Add.png" />
	<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@Read" ImageFile="Read.png" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check'),u='frmRSS.aspx';for(var i=0;c[i];i++)if(c[i].checked){u+='?id='+encodeURIComponent(c[i].value);break;}location.href=u;" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>
