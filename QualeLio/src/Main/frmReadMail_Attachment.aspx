<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmReadMail_Attachment" %>
