<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContentFilters" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<span id="divView" runat="server">
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
	<evb:ButtonBarIcon ID="AddRuleImageButton" runat="server" ResourceIDGlobal="@AddRule" ImageFile="Icons/Add.png" />
	<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" ClientSideScriptOnClick="EditChecked();" />
	<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
	<evb:ButtonBarIcon runat="server" ResourceIDGlobal="@DeleteAll" ImageFile="Icons/Delete.png" ClientSideScriptOnClick="DeleteAllConfirm();" />
</span>
<span id="divAdd" runat="server">
	<evb:ButtonBarIcon ID="BackImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
	<evb:ButtonBarIcon ID="NextImageButton" runat="server" ResourceIDGlobal="@Next" ImageFile="Next.png" />
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
</span>
<span id="cnlAdd" runat="server">
	<evb:ButtonBarIcon ID="CancelImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</span>
<asp:Literal ID="DeleteAllLiteral" runat="server" />
<div id="tblView" runat="server">
	<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
	<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
	<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
	<asp:LinkButton ID="MoveItem" runat="server" />
</div>
<div id="tblAdd" runat="server">
	<table id="TablePickFilters" runat="server">
		<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ChooseConditions" /></td></tr>
		<tr><td><rad:RadTreeView ID="RadTV" runat="server" /></td></tr>
	</table>
	<table id="TableDetails" runat="server" visible="false">
		<tr><td><asp:RadioButton ID="GroupTypeAnd" runat="server" GroupName="GroupType" Checked="true" /></td></tr>
		<tr><td><asp:RadioButton ID="GroupTypeOr" runat="server" GroupName="GroupType" /></td></tr>
		<tr><td><asp:CheckBox ID="AllowWildcards" runat="server" /></td></tr>
	</table>
	<table id="TableDetails2" runat="server" visible="false">
		<tr id="DetailHeaderFrom" runat="server"><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@FromAddress" /></th></tr>
		<tr id="DetailFromAddress" runat="server"><td colspan="2"><table><tr id="Tr1" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@FromSpecificAddresses" /></td><td><asp:DropDownList ID="ddFromAddress" runat="server" /> <asp:TextBox ID="txtFromAddresses" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr></table></td></tr>
		<tr id="DetailFromDomain" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" ResourceIDGlobal="@FromSpecificDomains" /></td><td><asp:DropDownList ID="ddFromDomain" runat="server" /> <asp:TextBox ID="txtFromDomains" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailFromTrustedSender" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel62" runat="server" ResourceIDGlobal="@FromTrustedSender" /></td></tr>
		<tr id="DetailHeaderWords" runat="server"><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@ContainsWordsOrPhrases" /></th></tr>
		<tr id="DetailWordsInSubject" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:DropDownList ID="ddContainsWordsInSubject" runat="server" /> <asp:TextBox ID="txtWordsInSubject" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInBody" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" ResourceIDGlobal="@BodyText" /></td><td><asp:DropDownList ID="ddContainsWordsInBody" runat="server" /> <asp:TextBox ID="txtWordsInBody" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInSubjectOrBody" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" ResourceIDGlobal="@SubjectOrBodyText" /></td><td><asp:DropDownList ID="ddContainsWordsInSubjectOrBody" runat="server" /> <asp:TextBox ID="txtWordsInSubjectOrBody" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInFrom" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" ResourceIDGlobal="@FromAddress" /></td><td><asp:DropDownList ID="ddContainsWordsInFromAddress" runat="server" /> <asp:TextBox ID="txtWordsInFrom" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInTo" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@ToAddress" /></td><td><asp:DropDownList ID="ddContainsWordsInToAddress" runat="server" /> <asp:TextBox ID="txtWordsInTo" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInHeaders" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" ResourceIDGlobal="@EmailHeaders" /></td><td><asp:DropDownList ID="ddContainsWordsInHeaders" runat="server" /> <asp:TextBox ID="txtWordsInHeaders" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailWordsInMessage" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@AnywhereInMessage" /></td><td><asp:DropDownList ID="ddContainsWordsInMessage" runat="server" /> <asp:TextBox ID="txtWordsInMessage" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailHeaderTo" runat="server"><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" ResourceIDGlobal="@ToAddress" /></th></tr>
		<tr id="DetailToAddress" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel30" runat="server" ResourceIDGlobal="@ToSpecificAddresses" /></td><td><asp:DropDownList ID="ddToAddress" runat="server" /> <asp:TextBox ID="txtToAddress" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailToDomain" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" ResourceIDGlobal="@ToSpecificDomains" /></td><td><asp:DropDownList ID="ddToDomain" runat="server" /> <asp:TextBox ID="txtToDomain" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailToMe" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel31" runat="server" ResourceIDGlobal="@OnlyToMe" /></td></tr>
		<tr id="DetailMyNameInTo" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel32" runat="server" ResourceIDGlobal="@MyAddressInToField" /></td></tr>
		<tr id="DetailMyNameNotInTo" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel33" runat="server" ResourceIDGlobal="@MyAddressNotInToField" /></td></tr>
		<tr id="DetailMyNameInToOrCC" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel34" runat="server" ResourceIDGlobal="@MyAddressInToOrCCField" /></td></tr>
		<tr id="DetailHeaderAtt" runat="server"><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel35" runat="server" ResourceIDGlobal="@Attachments" /></th></tr>
		<tr id="DetailAttFilename" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel37" runat="server" ResourceIDGlobal="@SpecificFilenames" /></td><td><asp:DropDownList ID="ddAttFilename" runat="server" /> <asp:TextBox ID="txtAttFilename" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailAttExtension" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel38" runat="server" ResourceIDGlobal="@SpecificExtensions" /></td><td><asp:DropDownList ID="ddAttExtension" runat="server" /> <asp:TextBox ID="txtAttExtension" runat="server" TextMode="MultiLine" /> <evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailAttSize" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel39" runat="server" ResourceIDGlobal="@AttachmentOverSize" /></td><td><asp:TextBox ID="txtAttSize" runat="server" Columns="8" /> <evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@KB" /></td></tr>
		<tr id="DetailAttHas" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel36" runat="server" ResourceIDGlobal="@HasAnyAttachment" /></td></tr>
		<tr id="DetailHeaderOther" runat="server"><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel40" runat="server" ResourceIDGlobal="@Other" /></th></tr>
		<tr id="DetailMessageSizeOver" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel45" runat="server" ResourceIDGlobal="@MessageOverSize" /></td><td><asp:TextBox ID="txtMessageSizeOver" runat="server" Columns="8" /> <evb:GlobalizedLabel ID="Globalizedlabel58" runat="server" ResourceIDGlobal="@KB" /></td></tr>
		<tr id="DetailMessageSizeUnder" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel59" runat="server" ResourceIDGlobal="@MessageUnderSize" /></td><td><asp:TextBox ID="txtMessageSizeUnder" runat="server" Columns="8" /> <evb:GlobalizedLabel ID="Globalizedlabel60" runat="server" ResourceIDGlobal="@KB" /></td></tr>
		<tr id="DetailDateRange" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel46" runat="server" ResourceIDGlobal="@ReceivedInDateRange" /></td><td><rad:RadDatePicker ID="calDateRangeStart" runat="server" /> <rad:RadDatePicker ID="calDateRangeStop" runat="server" /></td></tr>
		<tr id="DetailSendingServerIP" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel47" runat="server" ResourceIDGlobal="@SendingServerIP" /></td><td><asp:TextBox ID="txtSendingServerIP" runat="server" Columns="8" /> <evb:GlobalizedLabel ID="Globalizedlabel49" runat="server" ResourceIDGlobal="@OnePerLine" /></td></tr>
		<tr id="DetailSpamWeight" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel48" runat="server" ResourceIDGlobal="@SpamWeight" /></td><td><asp:DropDownList ID="lstSpamWeight" runat="server" /></td></tr>
		<tr id="DetailPriorityHigh" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel41" runat="server" ResourceIDGlobal="@HighPriority" /></td></tr>
		<tr id="DetailPriorityNormal" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel42" runat="server" ResourceIDGlobal="@NormalPriority" /></td></tr>
		<tr id="DetailPriorityLow" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel43" runat="server" ResourceIDGlobal="@LowPriority" /></td></tr>
		<tr id="DetailAutomatedMessage" runat="server"><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel44" runat="server" ResourceIDGlobal="@AutomatedMessage" /></td></tr>
	</table>
	<table id="TableAction" runat="server">
		<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@RuleDetails" /></th></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel51" runat="server" ResourceIDGlobal="@RuleName" /></td><td><asp:TextBox ID="txtRuleName" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel52" runat="server" ResourceIDGlobal="@Conditions" /></td><td><asp:Label ID="RuleFriendlyText" runat="server" /></td></tr>
		<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel53" runat="server" ResourceIDGlobal="@Actions" /></th></tr>
		<tr><td colspan="2"><asp:CheckBox ID="chkActionDelete" runat="server" /></td></tr>
		<tr id="trBounce" runat="server"><td colspan="2"><asp:CheckBox ID="chkActionBounce" runat="server" /></td></tr>
		<tr id="MoveRow1" runat="server"><td><asp:CheckBox ID="chkActionMove" runat="server" /></td><td><asp:DropDownList ID="FolderList" runat="server" /></td></tr>
		<tr id="trMoveToFolder1" runat="server"><td><asp:CheckBox ID="chkMoveToFolder" runat="server" /></td><td><asp:TextBox ID="txtMoveToFolder" runat="server" /></td></tr>
		<tr><td><asp:CheckBox ID="chkActionPrefixSubject" runat="server" /></td><td><asp:TextBox ID="txtSubjectPrefix" runat="server" /></td></tr>
		<tr><td><asp:CheckBox ID="chkActionEmbedHeader" runat="server" /></td><td><asp:TextBox ID="txtActionHeader" runat="server" /></td></tr>
		<tr><td><asp:CheckBox ID="chkActionCopy" runat="server" /></td><td><asp:TextBox ID="txtActionCopyAddress" runat="server" /></td></tr>
		<tr><td><asp:CheckBox ID="txtActionForward" runat="server" /></td><td><asp:TextBox ID="txtActionForwardAddress" runat="server" /></td></tr>
	</table>
</div>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// Edit opens the checked row: the first link of its row leads to the row's edit page
function EditChecked() {
	var boxes = document.getElementsByTagName('input');
	for (var i = 0; i < boxes.length; i++)
		if (boxes[i].type == 'checkbox' && boxes[i].checked && /\$check$/.test(boxes[i].name)) {
			var links = boxes[i].parentNode.parentNode.getElementsByTagName('a');
			if (links.length > 0) { location.href = links[0].href; return; }
		}
}
</script>
</asp:Content>
