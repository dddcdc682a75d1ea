<%@ Page Language="C#" Inherits="QualeLio.Main.frmSyncML" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnFullSync" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:TextBox ID="txtType" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:Label ID="lblDeviceID" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:Label ID="lblLastSync" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtSMSAddress" runat="server" />
<evb:GlobalizedCheckbox ID="chkSMSEnabled" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<evb:GlobalizedRadioButton ID="optServer" runat="server" />
<evb:GlobalizedRadioButton ID="optClient" runat="server" />
</asp:Content>
