<%@ Control Language="C#" Inherits="QualeLio.UserControls.DiskUsageBB" %>
<evb:ButtonBarIcon ID="MailboxLimitIcon" runat="server" ResourceIDGlobal="@DiskUsage" ImageFile="DS10.png" />
