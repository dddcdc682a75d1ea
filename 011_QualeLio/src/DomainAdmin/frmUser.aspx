<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmUser" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnShowPassword" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab3" runat="server" />
<rad:Tab ID="Tab4" runat="server" />
<rad:Tab ID="Tab2" runat="server" />
<rad:Tab ID="Tab5" runat="server" />
<rad:Tab ID="Tab9" runat="server" />
<rad:Tab ID="Tab6" runat="server" />
<rad:Tab ID="Tab7" runat="server" />
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
