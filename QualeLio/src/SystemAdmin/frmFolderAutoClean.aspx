<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmFolderAutoClean" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmFolderAutoCleanAdd.aspx" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" ClientSideScriptOnClick="var c=document.getElementsByName('ctl00$MPH$HyperGrid1$check');for(var i=0;c[i];i++)if(c[i].checked){location.href=c[i].parentNode.parentNode.getElementsByTagName('a')[0].href;break;}" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Options" PageViewID="OptionsTab" />
		<rad:Tab ID="Tab2" Text="@Folders" PageViewID="FoldersTab" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="OptionsTab" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkAllowDomainOverride" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedCheckbox ID="chkAllowInbox" runat="server" ResourceIDGlobal="@AllowInboxAutoClean" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="FoldersTab" runat="server">
		<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
		<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<hyper:HyperGrid ID="HyperGrid1" runat="server" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>
