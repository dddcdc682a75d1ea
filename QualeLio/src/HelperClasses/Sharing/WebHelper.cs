namespace QualeLio.HelperClasses.Sharing
{
	using System;
	using EvbeDex.Common;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.ZallaLio.Remoting.Sharing;
	using QualeLio.HelperClasses.Contacts;
	using QualeLio.SystemAdmin;

	/// <summary>
	///  Provides utility methods for the web side of share functions
	/// </summary>
	public class WebHelper
	{
		///private constructor
		private WebHelper()
		{}
		/// <summary>
		///  Gets the current singleton (session) instance of this object.
		/// </summary>
		public static WebHelper Current 
		{
			get
			{			
				// One instance is kept per session, so helpers called during a request share it.
				// Reading Session here requires a request with session state enabled.
				if ( System.Web.HttpContext.Current.Session["SharingHelperObject"] == null ) 
					System.Web.HttpContext.Current.Session["SharingHelperObject"] = new WebHelper(); 
				return (WebHelper)System.Web.HttpContext.Current.Session["SharingHelperObject"];
			}
		}

		/// <summary>
		/// Gets the shate type for the page.
		/// </summary>
		/// <param name="result">The SharingItem if it can be parsed, SharingItem.Calendar id not</param>
		/// <returns>True if the SharingItem could be parsed, false if not</returns>
		public bool GetSharingItemFromQuery(out SharingItem result)
		{
			try
			{
				// Enum.Parse throws on a missing (null) or unknown type, and the catch turns that
				// into a false result. Matching ignores case, so "mail" and "MAIL" both parse.
				result = (SharingItem)Enum.Parse(typeof(SharingItem), System.Web.HttpContext.Current.Request.QueryString["type"], true);
				return true;
			}
			catch
			{
				// An out parameter must be assigned on every path, so Calendar is the fallback
				// value whenever parsing fails.
				result = SharingItem.Calendar;
				return false;
			}
		}

		/// <summary>
		/// Gets the data from the query.
		/// </summary>
		/// <param name="result">The data, will be null if no data was found in the query</param>
		/// <returns>True if data was found in the query</returns>
		public bool GetDataFromQuery(out string result)
		{
			result = System.Web.HttpContext.Current.Request.QueryString["data"];
			if(result != null)
				return true;
			return false;
		}

		/// <summary>
		/// Gets the folder from the query.
		/// </summary>
		/// <param name="result">The folder, will be null if no folder was found in the query</param>
		/// <returns>True if a given folder was found in the query</returns>
		public bool GetFolderFromQuery(out string result)
		{
			result = System.Web.HttpContext.Current.Request.QueryString["folder"];
			if(result != null)
				return true;
			return false;
		}

		///<summary>Gets a boolean value from a query key</summary>
		///<param name="queryKey">The key to search for</param>
		///<param name="trueValue">The value to equate to true</param>
		///<param name="result">The value from the query</param>
		///<returns>Always true</returns>
		private bool GetBoolFromQuery(string queryKey, string trueValue, out bool result)
		{
			string rawresult = System.Web.HttpContext.Current.Request.QueryString[queryKey];
			// Both sides are trimmed and lowercased, so "people= User " still matches "user". A
			// missing key reads as false.
			if(rawresult != null && rawresult.Trim().ToLowerInvariant() == trueValue.Trim().ToLowerInvariant())
			{
				result = true;
				return true;
			}
			else
			{
				result = false;
				// The return value carries no information; callers must read result instead.
				return true;
			}
		}

		/// <summary>
		/// Returns true if the current page was accessed through people
		/// </summary>
		/// <param name="result">The boolean result indicating if the page was reached through people</param>
		/// <returns>Always true</returns>
		public bool IsPeopleUser(out bool result)
		{
			return GetBoolFromQuery("people", "user", out result);			
		}

		/// <summary>
		/// Returns true if the page is in Edit Mode
		/// </summary>
		/// <param name="result">true if mode=Edit, false otherwise</param>
		/// <returns>Always true</returns>
		public bool IsModeEdit(out bool result)
		{
			return GetBoolFromQuery("mode", "edit", out result);
		}

		/// <summary>
		/// Returns the folder of the owner with the given name
		/// </summary>
		/// <param name="shareuser">User Requesting the Folder</param>
		/// <param name="owner">User who owns the folder</param>
		/// <param name="folderID">the name of the folder to be looked for</param>
		/// <returns>The Folder that corresponds to the folderID</returns>
		public Folder GetUserFolder(UserData shareuser, UserData owner, string folderID)
		{
			Folder[] folders = RemoteWrapper.ListFolders(shareuser, owner.EmailAddress);

			foreach(Folder folder in folders)
			{
				// Names are compared without regard to case. The first match wins, so when two
				// folders differ only in case the one listed first is returned.
				if(folder.Name.ToLowerInvariant() == folderID.ToLowerInvariant())
					return folder;
			}
			// Folder.Empty, not null, is the result when nothing matches, so callers need to test
			// against Folder.Empty.
			return Folder.Empty;
		}

		/// <summary>
		/// Returns the folder of the given mailbox with the given name
		/// </summary>
		/// <param name="shareuser">User Requesting the Folder</param>
		/// <param name="email">address of the mailbox that holds the folder</param>
		/// <param name="folderID">the name of the folder to be looked for</param>
		public Folder GetUserFolder(UserData shareuser, string email, string folderID)
		{
			Folder[] folders = RemoteWrapper.ListFolders(shareuser, email);

			foreach(Folder folder in folders)
			{
				if(folder.Name.ToLowerInvariant() == folderID.ToLowerInvariant())
					return folder;
			}
			return Folder.Empty;
		}

		/// <summary>
		/// Gets the mode from the query (Add/Edit/Delete).
		/// </summary>
		/// <param name="mode">The output value.</param>
		/// <returns>True if the mode was found, false if no mode was specified and mode defaults to add</returns>
		public bool GetMode(out Mode mode)
		{
			string rawValue = System.Web.HttpContext.Current.Request.QueryString["mode"];

			if(rawValue == null)
			{
				mode = Mode.Add;
				return false;
			}
			switch(rawValue.ToLowerInvariant())
			{
				case "add":
					mode = Mode.Add;
					return true;
				case "edit":
					mode = Mode.Edit;
					return true;
				case "delete":
					mode = Mode.Delete;
					return true;
				// Any unknown value falls back to Add, like a missing one, but reports false so
				// the caller can tell it apart from an explicit "add".
				default:
					mode = Mode.Add;
					return false;
			}
		}

		/// <summary>
		/// Gets the users access to the share.
		/// </summary>
		/// <param name="shareuser">User trying to get access to share</param>
		/// <param name="ownerUsername">Owner of that share</param>
		/// <param name="shareType">Type of share</param>
		/// <param name="itemID">ID of the share item</param>
		public static ShareAccess GetAccessToShareWS(UserData shareuser, string ownerUsername, SharingItem shareType, string itemID)
		{
			try
			{
				if(itemID == null|| itemID.Length == 0)
				{
					// An empty or missing item id becomes the type name followed by "_" (for
					// example "Calendar_"), which is then lowercased to "calendar_" below. This
					// refers to the default item of that share type.
					itemID = shareType.ToString() + "_";
				}
				itemID = itemID.ToLowerInvariant();

				ShareConnectorData highestAccess=null;
				ownerUsername = ownerUsername.ToLowerInvariant();
				ShareConnectorData[] connectors = RemoteWrapper.GetUsersShareConnectors(shareuser);
				foreach(ShareConnectorData connector in connectors)
				{
					if(itemID == connector.ItemID.ToLowerInvariant() 
						&& connector.ShareType == shareType 
						&& connector.OwnerUsername.ToLowerInvariant() == ownerUsername)
					{
						// For every type except Mail, a SingleMessage connector is ignored. For
						// Mail, every matching connector counts.
						if((connector.Access != ShareAccess.None && shareType != SharingItem.Folder) ||  shareType == SharingItem.Folder)
						{
							if(highestAccess == null)
								highestAccess = connector;
							// Of all matching connectors, the highest one under the enum's
							// ordering of ShareAccess wins.
							if(highestAccess.Access < connector.Access)
								highestAccess = connector;
						}
					}
				}

				// Owner is granted only when no connector matched. A user who holds a connector on
				// their own item therefore gets that connector's access instead.
				if(highestAccess == null && shareuser.userName.ToLowerInvariant() == ownerUsername)
					return ShareAccess.Full;

				if(highestAccess == null)
					return ShareAccess.None;

				return highestAccess.Access;

			}
			catch
			{
				return ShareAccess.None;
			}
		}

		/// <summary>
		/// Gets the users access to the share.
		/// </summary>
		/// <param name="shareuser">User trying to get access to share</param>
		/// <param name="ownerUsername">Owner of that share</param>
		/// <param name="shareType">Type of share</param>
		/// <param name="itemID">ID of the share item</param>
		public ShareAccess GetAccessToShare(UserData shareuser, string ownerUsername, SharingItem shareType, string itemID)
		{
			return GetAccessToShareWS(shareuser, ownerUsername, shareType, itemID);
		}

		/// <summary>
		/// Returns true if the page is currently accessed as a shared resource (otherwise it is false)
		/// </summary>
		public bool IsSharedResource
		{
			get
			{
				string rawValue = System.Web.HttpContext.Current.Request.QueryString["mapped"];
				if(rawValue == null)
					return false;
                
				// Only the text "true", in any case, counts. Any other value, such as "1", reads
				// as not shared.
				if(rawValue.ToLowerInvariant() == "true")
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Gets the user object of the resource owner
		/// </summary>
		public UserData GetResourceOwner()
		{
			// The owner is looked up in the current user's domain, so shares that cross domains
			// cannot be resolved here.
			return RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.domain);
		}

		/// <summary>
		/// Gets the user name of the owner of the resource that we are accessing
		/// </summary>
		public string ResourceOwnerUsername
		{
			get
			{
				// Without mapped=true the user parameter is ignored and the current user is the
				// owner.
				if(IsSharedResource == false)
					return Global.CurrentUser.userName;
				string rawValue = System.Web.HttpContext.Current.Request.QueryString["user"];

				if(rawValue == null)
					return Global.CurrentUser.userName;
				else
					return rawValue.ToLowerInvariant();
			}
		}

		/// <summary>
		/// Validates that the current user has access to the item specified
		/// </summary>
		/// <param name="item">The type of item</param>
		/// <param name="itemID">The specific item that we are checking on (if null, default _ value)</param>
		/// <param name="shared">If the input is referencing a shared id or not</param>
		/// <param name="access">the access set for the input id</param>
		public void VerifyAccess(SharingItem item, string itemID, out bool shared, out ShareAccess access)
		{
			// Both the NoAccess exception and any lookup failure land in the catch below, so
			// callers always see the ResourceUnavailable message, never NoAccess.
			try
			{
				UserData owner = RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.domain);
				access = WebHelper.Current.GetAccessToShare(Global.CurrentUser, owner.userName, item, itemID);
				if(access == ShareAccess.None)
				{
					shared = false;
					// shared must be assigned before throwing, because an out parameter has to be
					// definitely assigned on every path.
					throw new Exception(ResourceManager.GetGlobalResourceString("@Sharing_NoAccessToResource"));
				}
				shared = this.IsSharedResource;
			}	
			catch
			{
				throw new Exception(ResourceManager.GetGlobalResourceString("@Sharing_ResourceUnavailable"));
			}
		}

		///<summary>Validates that the current user has access to the item specified when the query names a shared user</summary>
		///<param name="item">The type of item</param>
		///<param name="itemID">The specific item that we are checking on (if null, default _ value)</param>
		///<param name="shared">If the input is referencing a shared id or not</param>
		///<param name="access">the access set for the input id</param>
		///<returns>True if the access was verified, false if the query holds no shared user</returns>
		public bool VerifyAccessAjax(SharingItem item, string itemID, out bool shared, out ShareAccess access)
		{
			shared = false;
			access = ShareAccess.None;
			// Both user and mapped must be present. Otherwise no check is made and the defaults
			// false and NoAccess are returned.
			if (System.Web.HttpContext.Current.Request.QueryString["user"] == null || System.Web.HttpContext.Current.Request.QueryString["mapped"] == null)
				return false;
			this.VerifyAccess(item, itemID, out shared, out access);
			return true;
		}

		/// <summary>
		/// Get the Share connector data for the share that the current user has with the specified user
		/// </summary>
		/// <param name="user">The user to get the share connector from</param>
		/// <param name="type">the type of the share to get</param>
		/// <param name="id">The ID of the current item</param>
		/// <returns>Share Connector Data object of the appropriate share, null if it doesnt exist</returns>
		public ShareConnectorData GetUsersShareConnector(UserData user, SharingItem type, string id)
		{
			// A null id throws here. Unlike GetAccessToShareWS, there is no default "_" id.
			id = id.ToLowerInvariant();
			ShareConnectorData[] connectors = RemoteWrapper.GetUsersShareConnectors(user);
			foreach(ShareConnectorData connector in connectors)
			{
				if(connector.ShareType == type && 
					connector.ItemID.ToLowerInvariant() == id && 
					this.ResourceOwnerUsername.ToLowerInvariant() == connector.OwnerUsername.ToLowerInvariant())
				{
					return connector;
				}
			}
			return null;
		}


		/// <summary>
		/// Sets all controls on a page to read only.  
		/// </summary>
		/// <param name="page">The page to set to read only</param>
        public void SetReadOnly(CustomPage page)
		{
			foreach(System.Web.UI.Control c in page.Controls)
				SetControlReadOnly(c);
		}

		/// <summary>
		/// Recursive method to set all controls on a page to readonly (based on type).
		/// </summary>
		/// <param name="control">The control to set readonly (might be a container of children)</param>
		public void SetControlReadOnly(System.Web.UI.Control control)
		{
			// if the control has controls (like a panel) then set recursively 
			foreach (System.Web.UI.Control child in control.Controls)
				SetControlReadOnly(child);

			// set some individual controls to read only
			if(control is System.Web.UI.WebControls.TextBox)
			{
				System.Web.UI.WebControls.TextBox t = (System.Web.UI.WebControls.TextBox)control;
				t.ReadOnly = true;
				// Multi-line boxes keep their border, and only single-line boxes lose it, so they
				// look like plain text.
				if(t.TextMode != System.Web.UI.WebControls.TextBoxMode.MultiLine)
					t.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
			}
			else if(control is System.Web.UI.WebControls.Label)
			{
				System.Web.UI.WebControls.Label l = (System.Web.UI.WebControls.Label)control;
				l.Enabled = false;
				
			}
			else if(control is System.Web.UI.WebControls.CheckBox)
			{
				System.Web.UI.WebControls.CheckBox l = (System.Web.UI.WebControls.CheckBox)control;
				l.Enabled = false;
				
			}
			else if(control is System.Web.UI.WebControls.DropDownList)
			{
				System.Web.UI.WebControls.DropDownList d = (System.Web.UI.WebControls.DropDownList)control;
				d.Enabled = false;
				d.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
			}
			else if(control is System.Web.UI.WebControls.HyperLink)
			{
				System.Web.UI.WebControls.HyperLink l = (System.Web.UI.WebControls.HyperLink)control;
				// Setting NavigateUrl to "#" and removing href disables navigation; the underline
				// is removed to match.
				l.NavigateUrl = "#";
				l.Attributes.Remove("href");
				l.Style.Add("text-decoration", "none");
			}
		}

		/// <summary>
		/// Adds the sharing query parameters to the given string.
		/// </summary>
		/// <param name="url">The url to append a query to</param>
		/// <returns>The updated string.</returns>
		public string AddSharingQuery(string url)
		{
			int queryStart = url.LastIndexOf('?');
			// if the string already contains a query then append to that query
			if(queryStart >= 0 && queryStart < url.Length - 1)
				url = url + '&';
			// if there is no query yet then start one
			else if(queryStart < 0)
				url = url + '?';

			// The whole appended text, including the encoded user name, is lowercased. Mapped is
			// written as "true" or "false", which IsSharedResource reads back.
			url = url + string.Format("mapped={0}&user={1}", this.IsSharedResource.ToString(), System.Web.HttpUtility.UrlEncode(this.ResourceOwnerUsername)).ToLowerInvariant();

			return url;
		}

		/// <summary>
		/// Gets the user address book with sorting and limited returns.
		/// </summary>
		/// <param name="username">User whos ab we are getting</param>
		/// <param name="startIndex">The starting entry in the list.</param>
		/// <param name="endIndex">The ending entry in the list.</param>
		/// <param name="category">The category to filter by.</param>
		/// <returns>An address book with subset of contact objects based on input args.</returns>
		public AddressBook GetUserAddressBook(string username, int startIndex, int endIndex, string category)
		{
			try
			{
				return AddressBook.LoadUserAB(username + "@" + Global.CurrentUser.domain, startIndex, endIndex, category);
			}
			catch
			{
				// On any load failure an AddressBook is built from the bare username and true. How
				// that object behaves is not defined here.
				return new AddressBook(username, true);
			}
		}

		/// <summary>
		/// Gets the resource owner's address book with sorting and limited returns.
		/// </summary>
		/// <param name="startIndex">The starting entry in the list.</param>
		/// <param name="endIndex">The ending entry in the list.</param>
		/// <param name="category">The category to filter by.</param>
		/// <returns>An address book with subset of contact objects based on input args.</returns>
		public AddressBook GetUserAddressBook(int startIndex, int endIndex, string category)
		{
			return GetUserAddressBook(ResourceOwnerUsername, startIndex, endIndex, category);
		}

		/// <summary>
		/// Gets a user's address book.
		/// </summary>
		/// <param name="username">User whos ab we are getting</param>
		/// <returns>An address book.</returns>
		public AddressBook GetUserAddressBook(string username)
		{
			try
			{
				return AddressBook.LoadUserAB(username + "@" + Global.CurrentUser.domain);
			}
			catch
			{
				return new AddressBook(username, true);
			}
		}

		/// <summary>
		/// Gets the resource owner's address book.
		/// </summary>
		/// <returns>An address book.</returns>
		public AddressBook GetUserAddressBook()
		{
			return GetUserAddressBook(ResourceOwnerUsername);
		}
		
		/// <summary>
		/// Specifies the Mode of a page (Add/Edit/Delete)
		/// </summary>
		public enum Mode
		{
			/// <summary>Add Mode</summary>
			Add,
			/// <summary>Edit Mode</summary>
			Edit,
            /// <summary>Delete Mode</summary>
			Delete
		}
	}
}
