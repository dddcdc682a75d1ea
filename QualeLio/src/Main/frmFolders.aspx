<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmFolders" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="AddImageButton" runat="server" ResourceIDGlobal="@AddFolder" ImageFile="Icons/Add.png" NavigateURL="frmFolder.aspx" />
<uc:SkinTextImageButton ID="PropogateImageButton" runat="server" ResourceIDGlobal="@Propagate" Visible="false" />
<evb:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="name" Visible="false" />
<asp:BoundColumn DataField="image" />
<asp:BoundColumn DataField="Folder" />
<asp:BoundColumn DataField="ItemCount" />
<asp:BoundColumn DataField="Size" />
<asp:BoundColumn DataField="RenameLink" />
<asp:BoundColumn DataField="SharingLink" />
<asp:BoundColumn DataField="DeleteLink" />
</Columns></evb:HoverGrid>
<asp:Label ID="NavigationLabel" runat="server" />
<p><asp:Label ID="CounterLabel" runat="server" /></p>
</asp:Content>
