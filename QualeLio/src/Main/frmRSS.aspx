<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmRSS" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarEditIcon ID="btnRead" runat="server" ResourceIDGlobal="@Read" ImageFile="Read.png" ClientSideScriptOnClick="var r=document.getElementById('ctl00_MPH_HyperGrid1').rows;for(var i=1;r[i];i++)if(r[i].getElementsByTagName('a')[0]){NavToLink(r[i].getElementsByTagName('a')[0].href);break;}" />
	<evb:ButtonBarIcon ID="ForceUpdateButton" OnClick="ForceUpdateButton_Click" runat="server" ResourceIDGlobal="@Refresh" ImageFile="Refresh.png" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// an item's double click (and Read) opens the article it links to
function NavToLink(url) { window.open(url, '_blank'); }
</script>
</asp:Content>
