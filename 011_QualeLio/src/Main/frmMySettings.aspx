<%@ Page Language="C#" Inherits="QualeLio.Main.frmMySettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="UserSettings" Src="~/UserControls/UserSettings.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnShowPassword" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<ascx:UserSettings ID="wucUserSettings" runat="server" />
</asp:Content>
