<%@ Control Language="C#" Inherits="QualeLio.UserControls.ReadReceipt" %>
<span id="divDraft" runat="server"></span>
<asp:Label ID="lblDraft" runat="server" />
<span id="divDangerScripts" runat="server"></span>
<asp:Label ID="lblDangerScripts" runat="server" />
<span id="divAllowImages" runat="server"></span>
<asp:Label ID="lblAllowImages" runat="server" />
<span id="divReadReceipt" runat="server"></span>
<asp:Label ID="lblReadReceipt" runat="server" />
<asp:LinkButton ID="lnkReadReceiptYes" runat="server" />
<asp:LinkButton ID="lnkReadReceiptNo" runat="server" />
<span id="divImportance" runat="server"></span>
<asp:Label ID="lblImportance" runat="server" />
