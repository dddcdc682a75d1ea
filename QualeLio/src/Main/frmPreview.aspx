<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmReadMail_Body" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Literal ID="ScriptLiteral" runat="server" />
<span id="divPrevNext" runat="server">
	<uc:SkinTextImageButton ID="PreviousImageButton" runat="server" ResourceIDGlobal="@Previous" />
	<uc:SkinTextImageButton ID="NextImageButton" runat="server" ResourceIDGlobal="@Next" />
</span>
<span id="divActions" runat="server" visible="false">
	<uc:SkinTextImageButton ID="PrintImageButton" runat="server" ResourceIDGlobal="@Print" ImageFile="Icons/Print.png" NavigateURL="javascript:window.print();" NavigateTarget="_self" />
	<uc:SkinTextImageButton ID="ReplyImageButton" runat="server" ResourceIDGlobal="@Reply" ImageFile="Icons/Reply.png" />
	<uc:SkinTextImageButton ID="ReplyAllImageButton" runat="server" ResourceIDGlobal="@ReplyAll" ImageFile="Icons/ReplyAll.png" />
	<uc:SkinTextImageButton ID="ForwardImageButton" runat="server" ResourceIDGlobal="@Forward" ImageFile="Icons/Forward.png" />
</span>
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@From" /></td><td><asp:Literal ID="Literal1" runat="server" /><asp:Label ID="lblFrom" runat="server" /></td></tr>
	<tr id="rowTo" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@To" /></td><td><asp:Label ID="lblTo" runat="server" /></td></tr>
	<tr id="rowCC" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@CC" /></td><td><asp:Label ID="lblCC" runat="server" /></td></tr>
	<tr id="rowSubject" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:Label ID="lblSubject" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Date" /></td><td><asp:Label ID="lblDate" runat="server" /></td></tr>
	<tr id="rowAttachments" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Attachments" /></td><td><asp:Label ID="lblAttachments" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@View" /></td><td><asp:Label ID="lblView" runat="server" /></td></tr>
	<tr id="DangerousScriptsRemoved" runat="server" visible="false"><td colspan="2"><asp:Label ID="ShowDangerousScriptsLink" runat="server" /></td></tr>
</table>
<div id="VCalendarArea" runat="server">
	<p><asp:Label ID="EventAboutLabel" runat="server" /></p>
	<uc:SkinTextImageButton ID="AcceptImageButton" runat="server" ResourceIDGlobal="@Accept" ImageFile="Icons/OK.png" NavigateTarget="_self" />
	<uc:SkinTextImageButton ID="DeclineImageButton" runat="server" ResourceIDGlobal="@Decline" ImageFile="Icons/Delete.png" NavigateTarget="_self" />
	<uc:SkinTextImageButton ID="CalendarImageButton" runat="server" ResourceIDGlobal="@ViewInCalendar" ImageFile="Icons/Calendar.png" NavigateTarget="_parent" />
	<uc:Spacer ID="Spacer0" runat="server" />
	<table>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:Label ID="EventSubjectLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@Attendees" /></td><td><asp:Label ID="EventAttendeesLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@When" /></td><td><asp:Label ID="EventWhenLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Where" runat="server" ResourceIDGlobal="@Where" /></td><td><asp:Label ID="EventWhereLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Description" /></td><td><asp:Label ID="DescriptionLabel" runat="server" /></td></tr>
	</table>
	<div id="AlreadyAcceptedArea" runat="server"><asp:Label ID="AcceptedLabel" runat="server" /></div>
</div>
<hr />
<%= FooterContent %>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
function DoNothing() { }
</script>
</asp:Content>
