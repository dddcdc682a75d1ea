<%@ Control Language="C#" Inherits="QualeLio.UserControls.ContactInfo" %>
<asp:Label ID="lblPrimaryEmail" runat="server" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblDisplayAs" runat="server" ResourceIDGlobal="@DisplayAs" /></td><td><asp:TextBox ID="txtDisplayAs" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblTitle" runat="server" ResourceIDGlobal="@Title" /></td><td><asp:TextBox ID="txtTitle" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblFirstName" runat="server" ResourceIDGlobal="@FirstName" /></td><td><asp:TextBox ID="txtFirstName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblMiddleName" runat="server" ResourceIDGlobal="@MiddleName" /></td><td><asp:TextBox ID="txtMiddleName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblLastName" runat="server" ResourceIDGlobal="@LastName" /></td><td><asp:TextBox ID="txtLastName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblSuffix" runat="server" ResourceIDGlobal="@Suffix" /></td><td><asp:TextBox ID="txtSuffix" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblEmail" runat="server" ResourceIDGlobal="@Email" /></td><td><asp:TextBox ID="txtEmail" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblIM" runat="server" ResourceIDGlobal="@IM" /></td><td><asp:TextBox ID="txtIM" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblWebPage" runat="server" ResourceIDGlobal="@WebPage" /></td><td><asp:TextBox ID="txtWebPage" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBirthDate" runat="server" ResourceIDGlobal="@BirthDate" /></td><td><asp:TextBox ID="txtBirthDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomePhone" runat="server" ResourceIDGlobal="@HomePhone" /></td><td><asp:TextBox ID="txtHomePhone" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblMobilePhone" runat="server" ResourceIDGlobal="@MobilePhone" /></td><td><asp:TextBox ID="txtMobilePhone" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeFax" runat="server" ResourceIDGlobal="@HomeFax" /></td><td><asp:TextBox ID="txtHomeFax" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeStreet" runat="server" ResourceIDGlobal="@HomeStreet" /></td><td><asp:TextBox ID="txtHomeStreet" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeCity" runat="server" ResourceIDGlobal="@HomeCity" /></td><td><asp:TextBox ID="txtHomeCity" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeState" runat="server" ResourceIDGlobal="@HomeState" /></td><td><asp:TextBox ID="txtHomeState" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeZip" runat="server" ResourceIDGlobal="@HomeZip" /></td><td><asp:TextBox ID="txtHomeZip" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblHomeCountry" runat="server" ResourceIDGlobal="@HomeCountry" /></td><td><asp:TextBox ID="txtHomeCountry" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblCompany" runat="server" ResourceIDGlobal="@Company" /></td><td><asp:TextBox ID="txtCompany" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblJobTitle" runat="server" ResourceIDGlobal="@JobTitle" /></td><td><asp:TextBox ID="txtJobTitle" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblDepartment" runat="server" ResourceIDGlobal="@Department" /></td><td><asp:TextBox ID="txtDepartment" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblOffice" runat="server" ResourceIDGlobal="@Office" /></td><td><asp:TextBox ID="txtOffice" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusPhone" runat="server" ResourceIDGlobal="@BusPhone" /></td><td><asp:TextBox ID="txtBusPhone" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusFax" runat="server" ResourceIDGlobal="@BusFax" /></td><td><asp:TextBox ID="txtBusFax" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblPager" runat="server" ResourceIDGlobal="@Pager" /></td><td><asp:TextBox ID="txtPager" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusStreet" runat="server" ResourceIDGlobal="@BusStreet" /></td><td><asp:TextBox ID="txtBusStreet" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusCity" runat="server" ResourceIDGlobal="@BusCity" /></td><td><asp:TextBox ID="txtBusCity" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusState" runat="server" ResourceIDGlobal="@BusState" /></td><td><asp:TextBox ID="txtBusState" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusZip" runat="server" ResourceIDGlobal="@BusZip" /></td><td><asp:TextBox ID="txtBusZip" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblBusCountry" runat="server" ResourceIDGlobal="@BusCountry" /></td><td><asp:TextBox ID="txtBusCountry" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblNotes" runat="server" ResourceIDGlobal="@Notes" /></td><td><asp:TextBox ID="txtNotes" runat="server" TextMode="MultiLine" /></td></tr>
	<tr id="CategoriesRow" runat="server"><td></td><td><asp:CheckBoxList ID="CategoryList" runat="server" /></td></tr>
	<tr id="GroupsRow" runat="server" visible="false"><td><evb:GlobalizedLabel ID="lblGroups" runat="server" ResourceIDGlobal="@Groups" /></td><td><asp:CheckBoxList ID="GroupList" runat="server" /></td></tr>
</table>
