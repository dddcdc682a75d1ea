<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Logout" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server"></form></body></html>
