<%@ Control Language="C#" Inherits="QualeLio.UserControls.ReadReceipt" %>
<div id="divDraft" runat="server" visible="false"><asp:Label ID="lblDraft" runat="server" /></div>
<div id="divDangerScripts" runat="server" visible="false"><asp:Label ID="lblDangerScripts" runat="server" /></div>
<div id="divAllowImages" runat="server" visible="false"><asp:Label ID="lblAllowImages" runat="server" /></div>
<div id="divReadReceipt" runat="server" visible="false"><asp:Label ID="lblReadReceipt" runat="server" /> <asp:LinkButton ID="lnkReadReceiptYes" runat="server" /> <asp:LinkButton ID="lnkReadReceiptNo" runat="server" /></div>
<div id="divImportance" runat="server" visible="false"><asp:Label ID="lblImportance" runat="server" /></div>
