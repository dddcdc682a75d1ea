<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmReadMail_Body" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Literal ID="ScriptLiteral" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:Literal ID="Literal1" runat="server" />
<asp:Label ID="lblFrom" runat="server" />
<table><tr id="rowTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:Label ID="lblTo" runat="server" />
<table><tr id="rowCC" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:Label ID="lblCC" runat="server" />
<table><tr id="rowSubject" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:Label ID="lblSubject" runat="server" />
<table><tr id="rowAttachments" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:Label ID="lblAttachments" runat="server" />
<span id="divPrevNext" runat="server"></span>
<uc:SkinTextImageButton ID="PreviousImageButton" runat="server" />
<uc:SkinTextImageButton ID="NextImageButton" runat="server" />
<span id="divActions" runat="server"></span>
<uc:SkinTextImageButton ID="PrintImageButton" runat="server" />
<uc:SkinTextImageButton ID="ReplyImageButton" runat="server" />
<uc:SkinTextImageButton ID="ReplyAllImageButton" runat="server" />
<uc:SkinTextImageButton ID="ForwardImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:Label ID="lblDate" runat="server" />
<asp:Label ID="lblView" runat="server" />
<table><tr id="DangerousScriptsRemoved" runat="server"><td></td></tr></table>
<asp:Label ID="ShowDangerousScriptsLink" runat="server" />
<span id="VCalendarArea" runat="server"></span>
<asp:Label ID="EventAboutLabel" runat="server" />
<uc:Spacer ID="Spacer0" runat="server" />
<uc:SkinTextImageButton ID="AcceptImageButton" runat="server" />
<uc:SkinTextImageButton ID="DeclineImageButton" runat="server" />
<uc:SkinTextImageButton ID="CalendarImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:Label ID="EventSubjectLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:Label ID="EventAttendeesLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<asp:Label ID="EventWhenLabel" runat="server" />
<evb:GlobalizedLabel ID="Where" runat="server" />
<asp:Label ID="EventWhereLabel" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
<span id="AlreadyAcceptedArea" runat="server"></span>
<asp:Label ID="AcceptedLabel" runat="server" />
<%= FooterContent %>
</asp:Content>
