<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDomains" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddDomainImageButton" runat="server" ResourceIDGlobal="@AddDomain" ImageFile="Add.png" NavigateURL="frmDomain.aspx" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
	<rad:RadMenu ID="ManageMenu" runat="server">
		<Items>
			<rad:RadMenuItem ID="RadMenuItem9" Text="@Manage" PostBack="false">
				<Items>
					<rad:RadMenuItem ID="RadMenuItem2" Text="@Users" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmUsers.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem3" Text="@Aliases" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmAliases.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem4" Text="@MailingLists" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmLists.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem13" Text="@UserGroups" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmUserGroups.aspx';break;}" />
					<rad:RadMenuItem ID="Sep" PostBack="false" />
					<rad:RadMenuItem ID="RadMenuItem11" Text="@GeneralSettings" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmDomainSettings.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem12" Text="@DomainKeys" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmDomainKeys.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem8" Text="@DomainAliases" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=DomainAdmin/frmDomainAliases.aspx';break;}" />
					<rad:RadMenuItem ID="RadMenuItem10" Text="@RenameDomain" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmRenameDomain.aspx?ReturnPath=frmDomains.aspx&amp;domain='+encodeURIComponent(c[i].value);break;}" />
				</Items>
			</rad:RadMenuItem>
		</Items>
	</rad:RadMenu>
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
	<rad:RadMenu ID="ImpersonateMenu" runat="server">
		<Items>
			<rad:RadMenuItem ID="RadMenuItem1" Text="@LogInAs" PostBack="false">
				<Items>
					<rad:RadMenuItem ID="RadMenuItem5" Text="@DomainAdministrator" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=Default.aspx?section=UserDomain';break;}" />
					<rad:RadMenuItem ID="RadMenuItem6" Text="@Webmail" NavigateUrl="javascript:var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href='frmDomains.aspx?ImpersonateDomain='+encodeURIComponent(c[i].value)+'&amp;page=Default.aspx?section=UserEmail';break;}" />
				</Items>
			</rad:RadMenuItem>
		</Items>
	</rad:RadMenu>
</div>
<div>
	<evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" />
	<asp:TextBox ID="txtSearchString" runat="server" />
	<evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" />
	<evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<p><asp:Label ID="CounterLabel" runat="server" /></p>
</asp:Content>
