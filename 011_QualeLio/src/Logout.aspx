<%@ Page Language="C#" Inherits="QualeLio.Logout" %>
<html><head><title></title></head><body><form id="form1" runat="server"></form></body></html>
