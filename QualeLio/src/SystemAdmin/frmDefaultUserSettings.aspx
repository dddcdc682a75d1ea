<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDefaultUserSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<%-- the settings control shows all its fields on one page: it has no page views for these tabs to switch --%>
<rad:RadTabStrip ID="TabStrip" runat="server" Visible="false">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Account" />
		<rad:Tab ID="Tab2" Text="@Options" />
		<rad:Tab ID="Tab3" Text="@Forwarding" />
		<rad:Tab ID="Tab4" Text="@Compose" />
		<rad:Tab ID="Tab9" Text="@Signature" />
		<rad:Tab ID="Tab5" Text="@Advanced" />
	</Tabs>
</rad:RadTabStrip>
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
