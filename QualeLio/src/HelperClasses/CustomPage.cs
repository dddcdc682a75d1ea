using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Reflection;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Provides a wrapper around a page class that could apply to mail and non-mail portions of the site
    /// </summary>
    public class CustomMailPage : CustomPageBase
    {
		#region "Licensing Information"
		// start static information
		// Version
		protected static string _ApplicationFullVersion = null;

		// Resource key of the application name for the current license
		protected static string _ApplicationFriendlyName = string.Empty;

		/// <summary>
		/// This boolean will be set if the license for the enterprise
		/// features have been validated
		/// </summary>
		public static bool HasEnterpriseFunctionality
		{
			get
			{
				return QualeLio.HelperClasses.Licensing.Licensing.HasEnterpriseFunctionality;
			}
		}
		#endregion

        /// <summary>
        /// Method to get a pageID for the current page taking into consideration the base web path
        /// NOTE: this will have to be modified should sub directories be added to the base application
        /// </summary>
        /// <returns>The extensionless page name of the virtual path to the page</returns>
		public virtual string GetPageID()
		{
			string retVal = HttpContext.Current.Request.FilePath.ToLower();

			if(retVal.StartsWith(WebPath.VirtualAppPath.ToLower()) && retVal.Length > WebPath.VirtualAppPath.Length) 
				retVal = retVal.Substring(WebPath.VirtualAppPath.Length);
				
			if(retVal.EndsWith(".aspx") && retVal.Length > 5)
				retVal = retVal.Substring(0, retVal.Length-5);
			
			return retVal;
		}		
		#region Global Application Name/Version
		/// <summary>
		/// Gets the short application name used throughout the
		/// web application. This is in english, but could be adjusted
		/// to be multilingual in future versions
		/// </summary>
		public static string ApplicationFriendlyNameShort
		{
			get{return ResourceManager.GetGlobalResourceString("@ProductName_Short");}
		}
		
		/// <summary>
		/// Static version of the ApplicationFriendlyName to be used in objects that do not inherit from the CustomPage class.
		/// Gets the long application name used throughout the
		/// web application. This is in english, but could be adjusted
		/// to be multilingual in future versions
		/// </summary>
		public static string ApplicationFriendlyName
		{
			get
			{
				if(_ApplicationFriendlyName == null || _ApplicationFriendlyName.Length == 0)
					RefreshApplicationFriendlyName();
				
				return ResourceManager.GetGlobalResourceString(_ApplicationFriendlyName);
			}
		}

		/// <summary>
		/// Static version of the ShortApplicationFriendlyName to be used in objects that do not inherit from the CustomPage class.
		/// Gets the short application name used throughout the
		/// web application. This is in english, but could be adjusted
		/// to be multilingual in future versions
		/// </summary>
		public static string ShortApplicationFriendlyName
		{
			get
			{
				if(_ApplicationFriendlyName == null || _ApplicationFriendlyName.Length == 0)
					RefreshApplicationFriendlyName();
				
				return ResourceManager.GetGlobalResourceString(_ApplicationFriendlyName.Replace("@ProductName","@ShortProductName"));
			}
		}
		#endregion

		#region Beta Features
		/// <summary>
		/// Determines the status of the beta features
		/// </summary>
		/// <param name="expiration">Returns the expiration of license if IsBeta() is true</param>
		/// <returns>Boolean whether the beta features are available</returns>
		public static bool IsBeta(out DateTime expiration)
		{
			expiration = DateTime.MinValue;
			try 
			{
				LicenseData ld = RemoteServers.GetLicenseInfo();
				expiration = ld.betaExpiration;
				return ld.isBeta;
			}
			catch {}
			return false;
		}

		/// <summary>
		/// Determines the status of the beta features
		/// </summary>
		/// <returns>Boolean whether the beta features are available</returns>
		public static bool IsBeta()
		{
			try 
			{
				LicenseData ld = RemoteServers.GetLicenseInfo();
				return ld.isBeta;
			}
			catch {}
			return false;
		}
		#endregion

		/// <summary>
		/// Method to be used after license information has been changed
		/// from the initial aspx load to force the application info
		/// to be reobtained to update the name of the application.
		/// </summary>
		public static void RefreshApplicationFriendlyName()
		{
			try 
			{
				LicenseData ld = RemoteServers.GetLicenseInfo();
				
				if(ld.isActivated && ld.functionalityType == 1)
				{
					_ApplicationFriendlyName = "@ProductName_Professional";
					Global.SetApplicationNameAndVersion();
					return;
				} 
				else if(ld.isActivated && ld.functionalityType == 2)
				{
					_ApplicationFriendlyName = "@ProductName_Enterprise";
					Global.SetApplicationNameAndVersion();
					return;
				}
				else if(ld.isLiteVersion)
				{
					_ApplicationFriendlyName = "@ProductName_Lite";
					Global.SetApplicationNameAndVersion();
					return;
				}
			} 
			catch 
			{
				// empty catch in case remoting methods to smartermail objects
				// have bad data
			}

			// if unactivated, set to free
			_ApplicationFriendlyName = "@ProductName_Free";
			Global.SetApplicationNameAndVersion();
		}


		/// <summary>
		/// Gets the application full version string (four part assembly version).
		/// </summary>
		public static string ApplicationFullVersion
		{
			get
			{
				if (_ApplicationFullVersion == null)
					_ApplicationFullVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
				return _ApplicationFullVersion;
			}
		}
		#region common properties
		/// <summary>
		/// Gets the title for the HTML document formatted:
		/// Page_Title - SmarterMail
		/// </summary>
		public override string HTMLTitle
		{
			get{return ApplicationTitleString;}
		}

		/// <summary>
		/// Gets the application title for the page: "Page_Title - Short application name"
		/// </summary>
		public string ApplicationTitleString
		{
			get{return string.Format("{2} - {0}", ApplicationFriendlyNameShort, ApplicationVersion, Title);} 
		}

		public string ApplicationVersion
		{
			get{return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);}
		}

		/// <summary>
		/// Get a String from the Global resource object
		/// </summary>
		public string GlobalString(string ID)
		{
			return ResourceManager.GetGlobalResourceString(ID);
		}

		/// <summary>
		/// Get a page string from the current page
		/// </summary>
		/// <param name="ID">The string to parse</param>
		/// <returns>Error messages are written inline to let user know of missing strings</returns>
		public string PageString(string ID)
		{
			return GetPageResourceString(ID);
		}

		protected string GetPageResourceString(string ID)
		{
			string appName = "QualeLio.";		
			string typeName = this.GetType().BaseType.ToString();
			if (typeName.StartsWith(appName))
				typeName = typeName.Substring(appName.Length);
				
			return ResourceManager.GetGlobalResourceString(typeName + "_" + ID, typeName + "_");
		}

		public string SkinImages
		{
			get{ return WebPath.VirtualSkinPath + this.Page.Theme + "/Images/"; }
		}

		public string SkinPath
		{
			get{ return WebPath.VirtualSkinPath + this.Page.Theme + "/"; }
		}

		/// <summary>
		/// The path and query string of the current page
		/// For example, testing/test.aspx?testvar=1
		/// </summary>
		public string PagePathAndQuery
		{
			get { return Request.Url.AbsolutePath + Request.Url.Query; }
		}

		#endregion

		#region input verification
		/// <summary>
		/// Validates input of one text box, displaying a message if invalid.
		/// </summary>
		/// <returns>True if all inputs are valid, false if one or more is invalid</returns>
		public virtual bool VerifyInput(ValidatedTextBox TextBox)
		{
			return VerifyInput(new ValidatedTextBox[] {TextBox});
		}

		/// <summary>
		/// Validates the input of a list of text boxes, displaying a message if any are invalid.
		/// </summary>
		/// <param name="TextBoxes">An array of textboxes to verify</param>
		/// <returns>True if all inputs are valid, false if one or more is invalid</returns>
		public virtual bool VerifyInput(ValidatedTextBox[] TextBoxes)
		{
			StringBuilder resultError = new StringBuilder();
			resultError.AppendFormat("{0}<br />", GlobalString("HelperClasses.CustomPage_PleaseCorrectFollowing"));
			int errorCount = 0;

			// look through and verify each text box
			foreach (ValidatedTextBox test in TextBoxes)
			{
				ValidatedTextBox tb = (ValidatedTextBox) test; 
				if(!tb.Validate())
				{
					if (errorCount > 0)
						resultError.Append(", <br />");

					if (tb.Description != null && tb.Description.Length > 0)
					{
						resultError.Append(tb.Description);
					}
					else
					{
							
						if (tb.ID.StartsWith("txt") && tb.ID.Length >= 4)
						{
							resultError.Append(tb.ID[3]);
							for(int x = 4; x < tb.ID.Length; x++)
							{
								if(Char.IsUpper(tb.ID[x])) 
									resultError.Append(' ');
								resultError.Append(tb.ID[x]);
							}
						}
						else
						{
							resultError.Append(tb.ID);
						}
					}

					errorCount++;
				}
			}

			if (errorCount > 0)
			{
				ResultFailure = resultError.ToString();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Shows that the named field was refused, with the reason the failure type names.
		/// </summary>
		public void SetFieldValidationFailure(string fieldName, EvbeDex.Web.ValidationFailureType failureType)
		{
			ResultFailure = string.Format("{0}<br />{1}: {2}", GlobalString("HelperClasses.CustomPage_PleaseCorrectFollowing"), fieldName, failureType);
		}

		/// <summary>
		/// Verifies all controls on the page are valid and displays validation error messages
		/// accordingly. Iterates all child controls and will check any it seems to be appropriate.
		/// </summary>
		/// <returns>Boolean whether or not all form elements are valid</returns>
		public virtual bool VerifyInput()
		{
			// build search lists
			ArrayList textBoxes = new ArrayList();
			ArrayList allControls = new ArrayList();

			// build up our control tree in an easy to consume format
			GetControls(ref allControls, this);
			
			// now, filter it up to the exact type we'll be testing
			foreach(Control c in allControls)
				if(c is ValidatedTextBox)
					textBoxes.Add(c);

			return VerifyInput(
				(ValidatedTextBox[])textBoxes.ToArray(typeof(ValidatedTextBox))
				);
		}

		/// <summary>
		/// Collects all child controls of a specific base control.
		/// </summary>
		/// <param name="list">ArrayList to store controls in.</param>
		/// <param name="c">Base control</param>
		protected void GetControls(ref System.Collections.ArrayList list, System.Web.UI.Control c)
		{
			foreach(System.Web.UI.Control x in c.Controls)
			{
				list.Add(x);
				GetControls(ref list, x);
			}
		}
		#endregion
    }

    public class CustomPage : CustomMailPage
    {	      
	    /// <summary> Enum defining the various popup types available to all pages </summary>
	    public enum PopupType 
	    {
		    /// <summary>Normal ASPX design with no SMWeb specific enhancements</summary>
		    None = 0,
		    /// <summary>Normal ASPX design with SMWeb specific enhancements</summary>
		    NoneBlueButtonBar = 1,
		    /// <summary>A dialog box that asks a question</summary>
		    Confirmation = 2,
		    /// <summary>A dialog box that asks for information</summary>
		    DataEntry = 3,
		    /// <summary>A dialog box that tells the user something</summary>
		    Information = 4,
			/// <summary>A dialog that warns the user of something</summary>
			Warning = 5
	    }

		// Give access to anyone and everyone, no matter what
		public bool AllowEveryone = false;

		/// <summary>
		/// Returns a pre-formatted, style-sheet conforming HTML block representing credentials status for operation.
		/// To set a success status, set ResultSuccess to a non-empty string.
		/// To set a failure status, set ResultFailure to a non-empty string.
		/// Returns an empty string if no status is set, so no blank spaces are taken up.
		/// </summary>
		public string TipText
		{
			get
			{
				StringBuilder retVal = new StringBuilder();
				if (ResultSuccess != null && ResultSuccess.Length > 0)
				{
					retVal.AppendFormat("<div class=\"TipTextSuccess\"><img src=\"{1}\" alt=\"\"/ align=\"absmiddle\"> {0}</div>", ResultSuccess, WebPath.VirtualSkinPath + Page.Theme + "/Images/Icons/TipText/Success.gif");
				}
				else if (ResultFailure != null && ResultFailure.Length > 0)
				{
					retVal.AppendFormat("<div class=\"TipTextFailure\"><img src=\"{1}\" alt=\"\"/ align=\"absmiddle\"> {0}</div>", ResultFailure, WebPath.VirtualSkinPath + Page.Theme + "/Images/Icons/TipText/Failure.gif");
				}
				return retVal.ToString();
			}
		}

		public bool HideTabStripBreak
		{
			get 
			{
				object o = ViewState["_hTSB"];
				if (o == null) return false;
				return (bool)o;
			}
			set {ViewState["_hTSB"] = value;}
		}

		public bool ShowSearchRow = false;	
		public bool ShowGridFooter
		{
			get
			{
				object o = ViewState["_sGF"];
				if (o == null) return false;
				return (bool)o;
			}
			set {ViewState["_sGF"] = value;}
		}

		public bool ShowShareInfo = false;	
		public string ExtraHelpID = "";		

		// Determine what method of child page generation that should be used
		public PopupType PopupStyle = PopupType.NoneBlueButtonBar;

		public string VPath {get{return WebPath.VirtualAppPath;}}		

		public override string StyleSheetTheme
		{
			get{return "";}
		}
		
		public CustomPage()
		{
			this.Page.EnableEventValidation = false;
		}

		#region page initialization
		protected override void OnPreInit(EventArgs e)
		{
			// check if normal user was disabled from logging in since acquiring a session, and log them out if so
			if (Global.CurrentUser != null && !Global.CurrentUser.securityFlags.IsSystemAdmin)
			{				
				string cacheKey = "EndUserSession:" + Global.CurrentUser.EmailAddress + ":" + Request.UserHostAddress;
				object disabled = UserCache.GetCachedItem(cacheKey);
				if (disabled != null && disabled.ToString().ToLowerInvariant() == "true")
				{					
					System.Web.Security.FormsAuthentication.SignOut();
					Global.CurrentUser = null;
					Global.CurrentAdmin = null;
					this.Session.Abandon();										
					UserCache.cache.Remove(cacheKey);
					this.Response.Redirect(System.IO.Path.Combine(WebPath.VirtualAppPath, "Logout.aspx"));
				}
			}

			// check if we need to auto sign in through the saved cookie settings and
			if (Global.CurrentUser == null)
			{
				// silently attempt a relogin, if possible
				SilentRelogin(Request, Session);
			}

			// Check if we need to switch the skin
			if(Request.QueryString["changeskin"] != null)
				Session["Theme"] = Request.QueryString["changeskin"];

			// Set the skin based on settings
			if(Session["Theme"] != null)
				this.Theme = (string)Session["Theme"];
			else
			{
				try
				{
					Session["Theme"] = this.Theme = SkinHelper.GetTheme();
				}
				catch
				{
					Session["Theme"] = this.Theme = SkinHelper.DefaultSkin;
				}
			}
						
			// Just check to make sure theme is a single folder name and exists
			if(!IsThemeFolderName(this.Theme) || !SkinHelper.ThemeExists(this.Theme))
				this.Theme = SkinHelper.DefaultSkin;

			// Get the masterpage file.
			string masterPage = MasterPageMappings.GetMasterPage(System.Web.HttpContext.Current);
			if(!string.IsNullOrEmpty(this.MasterPageFile))
				this.MasterPageFile = WebPath.VirtualAppPath + "/MasterPages/" + this.Theme + "/" + masterPage;

			// check if we need to force free memory on the back end
			if (Request.QueryString["forcefreememory"] != null && Global.CurrentAdmin != null && Global.CurrentAdmin.securityFlags.IsSystemAdmin)
			{
				RemoteWrapper.ForceFreeMemory(Global.CurrentAdmin);
			}

			// check if we need to force cleanout cache on the back end
			if (Request.QueryString["forcecleancache"] != null && Global.CurrentAdmin != null && Global.CurrentAdmin.securityFlags.IsSystemAdmin)
			{
				RemoteWrapper.ForceCleanCache(Global.CurrentAdmin);
			}
			
			// base stuff
			base.OnPreInit (e);
		}

		private static bool IsThemeFolderName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return true;
			return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
		}

		protected override void OnInit(EventArgs e)
		{
			base.Title = GetPageResourceString("TITLE").Replace("<font color=red>", "").Replace("</font>", "");
			
			// base stuff
			base.OnInit (e);
		}				

		protected override void OnLoad(EventArgs e)
		{					
			// Reset the error stuff
			ResultFailure = String.Empty;
			ResultSuccess = String.Empty;

			// Run through the controls for any fixups
			DoEverything();

			// Make sure the password is secure before doing anything else
			if (!AllowEveryone && !PasswordStrength.IsPasswordSecure())
			{
				Response.Redirect(WebPath.VirtualAppPath + "Main/frmChangePasswordWizard.aspx");
				return;
			}

			if (!AllowEveryone && !UserExists())
				return;

			if (!AllowEveryone && !HasPermissions())
				return;					
			
			base.OnLoad (e);
			Page.Title = ApplicationTitleString;
		}

		protected override void OnPreRender(EventArgs e)
		{
			string folderUpdate = null;
			switch (EvbeDex.Web.NavigationSection.GetCurrentSection(Session).SectionName.ToLowerInvariant())
			{
				case "useremail":
					folderUpdate = FolderCountHelper.DetectChanges(Session);
					break;
				case "userworkspace":
					folderUpdate = RSSCountHelper.DetectChanges(Session);
					break;
			}
			if (!string.IsNullOrEmpty(folderUpdate))
				ScriptManager.RegisterStartupScript(Page, this.GetType(), "FolderUpdate", folderUpdate, true);
			base.OnPreRender(e);
		}
		#endregion

		#region ReturnPath methods
		/// <summary>
		/// Pass in a URL and it will append a "ReturnPath" var to the end for a back function
		/// </summary>
		/// <param name="linkedPageUrlAndQuery">URL of the page to add the return path onto. May be fully qualified or relative.</param>
		/// <param name="returnPath">The URL of the page to direct back to (This should be only a relative URL for security purposes)</param>
		public string AppendReturnPath (string linkedPageUrlAndQuery, string returnPath)
		{
			return UrlHelper.SetQuerystringValue(linkedPageUrlAndQuery, "ReturnPath", returnPath, true);
		}

		/// <summary>
		/// Gets the ReturnPath value from the querystring.
		/// </summary>
		public string GetReturnPath(string defaultValue)
		{			
			return UrlHelper.GetQuerystringValue("ReturnPath", defaultValue, false);
		}

		/// <summary>
		/// Gets the ReturnPath value from the querystring.
		/// </summary>
		public string GetReturnPath()
		{			
			return GetReturnPath(WebPath.VirtualAppPath);
		}
		#endregion

		/// <summary>
		/// The session's token that a delete link to the named page must carry.
		/// </summary>
		public static string GetDeleteToken(string page)
		{
			string token = HttpContext.Current.Session[page + "DeleteToken"] as string;
			if (string.IsNullOrEmpty(token))
			{
				token = Guid.NewGuid().ToString("N");
				HttpContext.Current.Session[page + "DeleteToken"] = token;
			}
			return token;
		}

		#region authentication methods
		public static void SilentRelogin(HttpRequest Request, HttpSessionState Session)
		{
			HttpCookie cookie = Request.Cookies["settings"];
			if(cookie != null && cookie.Value != null && cookie.Value != "" && cookie.Value != "empty")
			{
				try
				{
					string data = CryptographyHelper.DecodeFromBase64(0, 5280, System.Web.HttpUtility.UrlDecode(cookie.Value));
					string[] data2 = data.Split(new char[]{'|'});

					UserData userData = null;
					if(data2 != null && data2.Length == 2)
						userData = Login.login(data2[0], data2[1]);
					if(userData == null)
						return;

					if(userData.securityFlags.IsSystemAdmin)
					{
						// we don't know the admin's page length cookie, but they can change that on the first page if necessary
						Global.CurrentUser = null;
						Global.CurrentAdmin = userData;
					}
					else
					{
						// restore the user's settings
						Global.CurrentUser = userData;
						Global.CurrentAdmin = null;
					}

					// restore the last navigation section if available
					if (Session["NavigationSessionCurrent"] == null)
					{
						string section = CookieParser.GetCookieHashValue(Request, "TopBarSection");
						if (!string.IsNullOrEmpty(section))
							NavigationSection.SetCurrentSection(Session, section);
					}
				}
				catch 
				{
					// fail quietly if any errors
				}
			}
		}

		/// <summary>
		/// Returns true if the user is logged on, else redirect to login page with instructions to build correct return URL
		/// </summary>
		private bool UserExists()
		{
			if (Global.CurrentUser == null)
			{
				if (Global.IsImpersonating)
					Response.Redirect(WebPath.VirtualAppPath + "login.aspx");
				else
					Response.Redirect(WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.RawUrl.ToString()));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true if the page should be blocked when using the lite version
		/// </summary>
		private bool IsBlockedLitePage(string path)
		{
			string filename = path;
			int pos = path.LastIndexOf('/');
			if (pos != -1)
				filename = path.Substring(pos + 1);

			switch (filename.ToLowerInvariant())
			{
				// advanced options
				case "frmsendemail.aspx":
				case "frmsendreminder.aspx":
				case "frmpublishdomaindefaults.aspx":
				case "frmpublishusersettings.aspx":
				case "frmmessagepriority.aspx":
				case "frmmessagearchiving.aspx":

				// security
				case "frmgreylisting.aspx":
				case "frmintrusiondetection.aspx":
				case "frmssl.aspx":
				case "frmspamassassinservers.aspx":

				// users
				case "frmmyinfo.aspx":
				case "frmlists.aspx":
				case "frmpopretrievallist.aspx":
				case "frmcontentfilters.aspx":
				case "frmmysharedresources.aspx":
				case "frmmyshares.aspx":
				case "frmclientutils.aspx":
				case "frmsyncmllist.aspx":

				// limits / domains
				case "frmdomainkeys.aspx":
				case "frmusergroups.aspx":

				// calendar/Notes/Tasks
				case "frmoverview.aspx":
				case "frmevents.aspx":
				case "frmevent.aspx":
				case "frmnotes.aspx":
				case "frmnote.aspx":
				case "frmtasks.aspx":
				case "frmtask.aspx":					
					return true;					
			}
			
			return false;
		}

		/// <summary>
		/// Returns true if the current user is allowed on this page
		/// </summary>
		private bool HasPermissions()
		{
			if (Licensing.Licensing.IsLiteVersion && IsBlockedLitePage(HttpContext.Current.Request.Url.AbsolutePath))
			{
				Response.Redirect(WebPath.VirtualAppPath + "frmError.aspx?permerror=true&PageURL=" + System.Web.HttpUtility.UrlEncode(Request.Url.ToString()));
				return false;
			}

			bool ok = true;

			// security is based on roles assigned to pages in rolemapping.xml
			foreach (string role in PagePermissions.GetRolesForPage(HttpContext.Current))
			{
				if (AllowEveryone)
					break; // granted access automatically regardless of settings

				switch (role.ToLowerInvariant()) // everyone with a role assigned will have access
				{
					case "user": // any user can pass
						if (!Global.IsImpersonating && Global.CurrentUser.securityFlags.IsSystemAdmin)
							ok = false;
						break;
					case "domainadmin":
						if (!Global.IsImpersonating && (Global.CurrentUser.securityFlags.IsSystemAdmin || !Global.CurrentUser.securityFlags.IsDomainAdmin))
							ok = false;
						break;
					case "systemadmin":
						if (Global.CurrentAdmin == null || (Global.CurrentAdmin != null && !Global.CurrentAdmin.securityFlags.IsSystemAdmin))
							ok = false;
						break;
					case "*": // everyone is allowed, do nothing
						break;
				}

				// redirect us if permission failed
				if (!ok)
				{
					Response.Redirect(WebPath.VirtualAppPath + "frmError.aspx?permerror=true&PageURL=" + System.Web.HttpUtility.UrlEncode(Request.Url.ToString()));
					return false;
				}
			}

			// allowed through all checks so we're done here
			return true;
		}
		#endregion
		
		#region Process all controls function
		// handle the OnLoad for all controls
		public void DoEverything()
		{						
			foreach (Control control in Controls)
				DoEverything (control);
		}
		
		private void DoEverything (Control control)
		{
			if (control == null) return;

			bool DoNextLevel = true;
			string ControlType = control.GetType().ToString();
			switch (ControlType)
			{
				// hyper/telerik controls setup
				case "EvbeDex.HyperControls.HyperPager":
					HyperHelper.Setup(control as EvbeDex.HyperControls.HyperPager);
					(control as EvbeDex.HyperControls.HyperPager).PagerImageFolder = this.SkinImages + "Pager/";
					DoNextLevel = false;
					break;
				case "Telerik.WebControls.RadTabStrip":
				case "Telerik.WebControls.RadCalendar":
				case "Telerik.WebControls.RadMenu":
				case "Telerik.WebControls.RadPanelbar":
				case "Telerik.WebControls.RadTreeView":
				case "Telerik.WebControls.RadEditor":
				case "Telerik.WebControls.RadDateTimePicker":
				case "Telerik.WebControls.RadDatePicker":
					DoNextLevel = false;
					break;
			}
			if (DoNextLevel)
				foreach (Control child in control.Controls)
					DoEverything(child);
		}
		#endregion
		
		/// <summary>
		/// A writer without indentation: Mono's multi-line text box writes the indentation of its tag
		/// into the box's text, which the browser then posts back (a tab before every text area's value).
		/// </summary>
		protected override HtmlTextWriter CreateHtmlTextWriter(TextWriter tw)
		{
			return new HtmlTextWriter(tw, "");
		}

        #region no cache
        /// <summary>
		/// Includes some HTML header settings that prevent page caching
		/// </summary>
		public void AddNoCacheHeadItems()
		{
			this.AddHeadItem("<meta http-equiv=\"cache-control\" content=\"no-cache\">");
			this.AddHeadItem("<meta http-equiv=\"pragma\" content=\"no-cache\">");
		}
        #endregion
    }
}
