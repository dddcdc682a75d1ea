<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContentFilters" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<span id="divView" runat="server"></span>
<evb:ButtonBarIcon ID="AddRuleImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="EditIcon" OnClick="EditIcon_Click" runat="server" />
<evb:ButtonBarDeleteIcon ID="DeleteIcon" OnClick="DeleteIcon_Click" runat="server" />
<span id="divAdd" runat="server"></span>
<evb:ButtonBarIcon ID="BackImageButton" runat="server" />
<evb:ButtonBarIcon ID="NextImageButton" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<span id="cnlAdd" runat="server"></span>
<evb:ButtonBarIcon ID="CancelImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<asp:Literal ID="DeleteAllLiteral" runat="server" />
<span id="tblView" runat="server"></span>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" OnRegenerateGrid="HyperGrid1_RegenerateGrid" runat="server" />
<asp:LinkButton ID="MoveItem" runat="server" />
<span id="tblAdd" runat="server"></span>
<table id="TablePickFilters" runat="server"><tr><td></td></tr></table>
<rad:RadTreeView ID="RadTV" runat="server" />
<table id="TableDetails" runat="server"><tr><td></td></tr></table>
<asp:RadioButton ID="GroupTypeAnd" runat="server" />
<asp:RadioButton ID="GroupTypeOr" runat="server" />
<asp:CheckBox ID="AllowWildcards" runat="server" />
<table id="TableDetails2" runat="server"><tr><td></td></tr></table>
<table><tr id="DetailHeaderFrom" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<table><tr id="DetailFromAddress" runat="server"><td></td></tr></table>
<table><tr id="Tr1" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:DropDownList ID="ddFromAddress" runat="server" />
<asp:TextBox ID="txtFromAddresses" runat="server" />
<table><tr id="DetailFromDomain" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:DropDownList ID="ddFromDomain" runat="server" />
<asp:TextBox ID="txtFromDomains" runat="server" />
<table><tr id="DetailFromTrustedSender" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel62" runat="server" />
<table><tr id="DetailHeaderWords" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" />
<table><tr id="DetailWordsInSubject" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="ddContainsWordsInSubject" runat="server" />
<asp:TextBox ID="txtWordsInSubject" runat="server" />
<table><tr id="DetailWordsInBody" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:DropDownList ID="ddContainsWordsInBody" runat="server" />
<asp:TextBox ID="txtWordsInBody" runat="server" />
<table><tr id="DetailWordsInSubjectOrBody" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:DropDownList ID="ddContainsWordsInSubjectOrBody" runat="server" />
<asp:TextBox ID="txtWordsInSubjectOrBody" runat="server" />
<table><tr id="DetailWordsInFrom" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<asp:DropDownList ID="ddContainsWordsInFromAddress" runat="server" />
<asp:TextBox ID="txtWordsInFrom" runat="server" />
<table><tr id="DetailWordsInTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" />
<asp:DropDownList ID="ddContainsWordsInToAddress" runat="server" />
<asp:TextBox ID="txtWordsInTo" runat="server" />
<table><tr id="DetailWordsInHeaders" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" />
<asp:DropDownList ID="ddContainsWordsInHeaders" runat="server" />
<asp:TextBox ID="txtWordsInHeaders" runat="server" />
<table><tr id="DetailWordsInMessage" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" />
<asp:DropDownList ID="ddContainsWordsInMessage" runat="server" />
<asp:TextBox ID="txtWordsInMessage" runat="server" />
<table><tr id="DetailHeaderTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" />
<table><tr id="DetailToAddress" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel30" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" />
<asp:DropDownList ID="ddToAddress" runat="server" />
<asp:TextBox ID="txtToAddress" runat="server" />
<table><tr id="DetailToDomain" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" />
<asp:DropDownList ID="ddToDomain" runat="server" />
<asp:TextBox ID="txtToDomain" runat="server" />
<table><tr id="DetailToMe" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel31" runat="server" />
<table><tr id="DetailMyNameInTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel32" runat="server" />
<table><tr id="DetailMyNameNotInTo" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel33" runat="server" />
<table><tr id="DetailMyNameInToOrCC" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel34" runat="server" />
<table><tr id="DetailHeaderAtt" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel35" runat="server" />
<table><tr id="DetailAttFilename" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel37" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" />
<asp:DropDownList ID="ddAttFilename" runat="server" />
<asp:TextBox ID="txtAttFilename" runat="server" />
<table><tr id="DetailAttExtension" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel38" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" />
<asp:DropDownList ID="ddAttExtension" runat="server" />
<asp:TextBox ID="txtAttExtension" runat="server" />
<table><tr id="DetailAttSize" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel39" runat="server" />
<asp:TextBox ID="txtAttSize" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" />
<table><tr id="DetailAttHas" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel36" runat="server" />
<table><tr id="DetailHeaderOther" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel40" runat="server" />
<table><tr id="DetailMessageSizeOver" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel45" runat="server" />
<asp:TextBox ID="txtMessageSizeOver" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel58" runat="server" />
<table><tr id="DetailMessageSizeUnder" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel59" runat="server" />
<asp:TextBox ID="txtMessageSizeUnder" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel60" runat="server" />
<table><tr id="DetailDateRange" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel46" runat="server" />
<rad:RadDatePicker ID="calDateRangeStart" runat="server" />
<rad:RadDatePicker ID="calDateRangeStop" runat="server" />
<table><tr id="DetailSendingServerIP" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel47" runat="server" />
<asp:TextBox ID="txtSendingServerIP" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel49" runat="server" />
<table><tr id="DetailSpamWeight" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel48" runat="server" />
<asp:DropDownList ID="lstSpamWeight" runat="server" />
<table><tr id="DetailPriorityHigh" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel41" runat="server" />
<table><tr id="DetailPriorityNormal" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel42" runat="server" />
<table><tr id="DetailPriorityLow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel43" runat="server" />
<table><tr id="DetailAutomatedMessage" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel44" runat="server" />
<table id="TableAction" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel51" runat="server" />
<asp:TextBox ID="txtRuleName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel52" runat="server" />
<asp:Label ID="RuleFriendlyText" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel53" runat="server" />
<asp:CheckBox ID="chkActionDelete" runat="server" />
<table><tr id="trBounce" runat="server"><td></td></tr></table>
<asp:CheckBox ID="chkActionBounce" runat="server" />
<table><tr id="MoveRow1" runat="server"><td></td></tr></table>
<asp:CheckBox ID="chkActionMove" runat="server" />
<asp:DropDownList ID="FolderList" runat="server" />
<table><tr id="trMoveToFolder1" runat="server"><td></td></tr></table>
<asp:CheckBox ID="chkMoveToFolder" runat="server" />
<asp:TextBox ID="txtMoveToFolder" runat="server" />
<asp:CheckBox ID="chkActionPrefixSubject" runat="server" />
<asp:TextBox ID="txtSubjectPrefix" runat="server" />
<asp:CheckBox ID="chkActionEmbedHeader" runat="server" />
<asp:TextBox ID="txtActionHeader" runat="server" />
<asp:CheckBox ID="chkActionCopy" runat="server" />
<asp:TextBox ID="txtActionCopyAddress" runat="server" />
<asp:CheckBox ID="txtActionForward" runat="server" />
<asp:TextBox ID="txtActionForwardAddress" runat="server" />
</asp:Content>
