<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDefaultUserSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<rad:Tab ID="Tab3" runat="server" />
<rad:Tab ID="Tab4" runat="server" />
<rad:Tab ID="Tab9" runat="server" />
<rad:Tab ID="Tab5" runat="server" />
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
