<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmGreyListing" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<table id="tblDefaultGroupNoteTitle" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="GlobalizedLabel4" runat="server" />
<asp:TextBox ID="txtBlockPeriod" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:TextBox ID="txtPassPeriod" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" />
<asp:TextBox ID="txtRecordExpiration" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:CheckBox ID="chkEnabled" runat="server" />
<asp:CheckBox ID="chkUserOverride" runat="server" />
<evb:GlobalizedCheckbox ID="chkGreyListSmartHost" runat="server" />
</asp:Content>
