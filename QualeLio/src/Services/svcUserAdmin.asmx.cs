using System;
using System.Collections;
using System.ComponentModel;
using System.Web.Services;
using EvbeDex.ZallaLio.Remoting;
using System.Collections.Generic;

namespace QualeLio.Services
{
	/// <summary>
	/// Service used to manage users (uses SmarterMail)
	/// </summary>
	[WebService(Namespace="http://tempuri.org/")]
	[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	public class svcUserAdmin : System.Web.Services.WebService
	{
		/// <summary>
		/// Defines the results of an admin only generic result with no return values
		/// </summary>
		public struct GenericResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;
		}
		
		/// <summary>
		/// Defines the results of an admin only call for information on inactive users
		/// </summary>
		public struct InactiveUserResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;

			/// <summary>
			/// Array of email addresses of users
			/// </summary>
			public string[] EmailAddress;

			/// <summary>
			/// Array of each user's last login time.  Index is relative with the EmailAddress
			/// </summary>
			public DateTime[] LastLogin;
		}

		/// <summary>
		/// Defines the results of an admin only generic result with no return values
		/// </summary>
		public struct LoginResult
		{
			/// <summary>
			/// Defines whether the username and password were valid
			/// </summary>
			public bool LoginValidated;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;
		}
		
		/// <summary>
		/// Defines the results of an admin only call for user quota information from a single domain
		/// </summary>
		public struct QuotaInfoListResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;
			
			/// <summary>
			/// Given domain name's user quota information
			/// </summary>
			public UserQuota[] Users;
		}
		
		/// <summary>
		/// Structure identifying RSS feed data for a single feed
		/// </summary>
		public struct RSSFeed
		{
			/// <summary>
			/// UID of the feed
			/// </summary>
			public string uid;
			
			/// <summary>
			/// Name of the feed as it will appear in the user's folder
			/// </summary>
			public string name;
			
			/// <summary>
			/// URL of the feed
			/// </summary>
			public string url;
			
			/// <summary>
			/// Folder assigned to the feed
			/// </summary>
			public string folder;
		}
		
		/// <summary>
		/// Defines the results for an admin only call for user RSS feed information
		/// </summary>
		public struct RSSFeedListResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;
			
			/// <summary>
			/// An array of user RSS feeds
			/// </summary>
			public RSSFeed[] RSSFeeds;
			
			/// <summary>
			/// Defines the folders assigned to RSS feeds for the given user
			/// </summary>
			public string[] Folders;
		}
		
		/// <summary>
		/// Defines the results for an admin only call for settings requests
		/// </summary>
		public struct SettingsRequestResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

            /// <summary>
            /// If not empty, this is a user-friendly message that can be displayed
            /// </summary>
            public string Message;
			
			/// <summary>
			/// User settings
			/// </summary>
			public string[] settingValues;
		}

        /// <summary>
        /// Defines the result information of an admin only call for user statistics information
        /// </summary>
        public struct StatInfoResult
        {
            /// <summary>
            /// Defines whether the command was successful or not
            /// </summary>
            public bool Result;

            /// <summary>
            /// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
            /// </summary>
            public int ResultCode;

            /// <summary>
            /// If not empty, this is a user-friendly message that can be displayed
            /// </summary>
            public string Message;

            /// <summary>
            /// Number of messages received during time period
            /// </summary>
            public long MessagesReceived;

            /// <summary>
            /// Number of messages sent during time period
            /// </summary>
            public long MessagesSent;

            /// <summary>
            /// Number of bytes received during time period
            /// </summary>
            public long BytesReceived;

            /// <summary>
            /// Number of bytes sent during time period
            /// </summary>
            public long BytesSent;

            /// <summary>
            /// Number of bytes total for user
            /// </summary>
            public long BytesSize;
        }

        /// <summary>
        /// Defines the result information of an admin only call for auto response user settings
        /// </summary>
        public struct UserAutoResponseResult
        {
            /// <summary>
            /// Defines whether the command was successful or not
            /// </summary>
            public bool Result;

            /// <summary>
            /// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
            /// </summary>
            public int ResultCode;

            /// <summary>
            /// If not empty, this is a user-friendly message that can be displayed
            /// </summary>
            public string Message;

            /// <summary>
            /// Defines whether user auto response is enabled
            /// </summary>
            public bool Enabled;

            /// <summary>
            /// Defines user auto response subject
            /// </summary>
            public string Subject;

            /// <summary>
            /// Defines user auto response body
            /// </summary>
            public string Body;
        }

        /// <summary>
        /// Defines the result information of an admin only call for user forwarding information
        /// </summary>
        public struct UserForwardingInfoResult
        {
            /// <summary>
            /// Defines whether the command was successful or not
            /// </summary>
            public bool Result;

            /// <summary>
            /// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
            /// </summary>
            public int ResultCode;

            /// <summary>
            /// If not empty, this is a user-friendly message that can be displayed
            /// </summary>
            public string Message;

            /// <summary>
            /// Defines whether to delete the mail after forwarding it
            /// </summary>
            public bool DeleteOnForward;

            /// <summary>
            /// Defines the forwarding address(es)
            /// </summary>
            public string ForwardingAddress;
        }

		/// <summary>
		/// Defines the result information of an admin only call for a single user.  If the Result field is true, UserInfo will contain the matching user
		/// </summary>
		public struct UserInfo
		{
			/// <summary>
			/// Defines the user name
			/// </summary>
			public string UserName;

			/// <summary>
			/// Defines the user password
			/// </summary>
			public string Password;

			/// <summary>
			/// Defines the user's first name
			/// </summary>
			public string FirstName;

			/// <summary>
			/// Defines the user's last name
			/// </summary>
			public string LastName;

			/// <summary>
			/// Defines whether the user is a system administrator
			/// </summary>
			public bool IsSystemAdmin;

			/// <summary>
			/// Defines whether the user is a domain administrator
			/// </summary>
			public bool IsDomainAdmin;
		}

		/// <summary>
		/// Defines the result information of an admin only call for a user group operations 
		/// </summary>
		public struct UserGroupInfo
		{
			/// <summary>
			/// The user group's unique id
			/// </summary>
			public string guid;

			/// <summary>
			/// The user group's name
			/// </summary>
			public string name;

			/// <summary>
			/// List of user names to be added to this user group
			/// </summary>
			public string[] userNames;
		}

		/// <summary>
		/// Defines the results of an admin only call a user group
		/// </summary>
		public struct UserGroupInfoResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;

			/// <summary>
			/// The requested user group information
			/// </summary>
			public UserGroupInfo UserGroup;
		}

		/// <summary>
		/// Defines the results of an admin only call for user groups
		/// </summary>
		public struct UserGroupsResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;

			/// <summary>
			/// Defines a list of user groups
			/// </summary>
			public UserGroupInfo[] UserGroups;
		}

		/// <summary>
		/// Defines the results of an admin only call for a list of users.  If the Result field is true, Users will contain the list of users
		/// </summary>
		public struct UserInfoListResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;

			/// <summary>
			/// Defines a list of users
			/// </summary>
			public UserInfo[] Users;
		}

		/// <summary>
		/// Defines the results of an admin only call for a single user.  If the Result field is true, UserInfo will contain the matching user
		/// </summary>
		public struct UserInfoResult
		{
			/// <summary>
			/// Defines whether the command was successful or not
			/// </summary>
			public bool Result;

			/// <summary>
			/// Indicates the result code of the command.  0 is always 'OK'. negative numbers indicate errors, positive numbers indicate successful return codes depending upon the given method
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// If not empty, this is a user-friendly message that can be displayed
			/// </summary>
			public string Message;

			/// <summary>
			/// Defines returned user information
			/// </summary>
			public UserInfo UserInfo;
		}
		
		/// <summary>
		/// Structure identifying user quota information
		/// </summary>
		public struct UserQuota
		{
			/// <summary>
			/// UserName (or alias) with full path (user@domain.com format)
			/// </summary>
			public string UserName;
			
			/// <summary>
			/// Bytes allowed for the user
			/// </summary>
			public Int64 MaxSpace;
			
			/// <summary>
			/// Bytes used by the user
			/// </summary>
			public Int64 CurrentSpace;
		}

		/// <summary>
		/// Creates a new user and adds them to the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to create the user</param>
		/// <param name="AuthPassword">Password of the user trying to create the user</param>
		/// <param name="NewUsername">New user's name</param>
		/// <param name="NewPassword">New user's password</param>
		/// <param name="DomainName">New user's domain name</param>
		/// <param name="FirstName">New user's first name</param>
		/// <param name="LastName">New user's last name</param>
		/// <param name="IsDomainAdmin">New user's domain administrator status</param>
		/// <returns>True if the user was successfully created</returns>
		[WebMethod(Description="Creates a new user and adds them to the specified domain")]
		public GenericResult AddUser(string AuthUserName, string AuthPassword, string NewUsername, string NewPassword, string DomainName, string FirstName, string LastName, bool IsDomainAdmin)
		{
			return AddUser2(AuthUserName, AuthPassword, NewUsername, NewPassword, DomainName, FirstName, LastName, IsDomainAdmin, 100);
		}

		/// <summary>
		/// Creates a new user and adds them to the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to create the user</param>
		/// <param name="AuthPassword">Password of the user trying to create the user</param>
		/// <param name="NewUsername">New user's name</param>
		/// <param name="NewPassword">New user's password</param>
		/// <param name="DomainName">New user's domain name</param>
		/// <param name="FirstName">New user's first name</param>
		/// <param name="LastName">New user's last name</param>
		/// <param name="IsDomainAdmin">New user's domain administrator status</param>
		/// <param name="maxMailboxSize">New user's maximum mailbox size</param>
		/// <returns>True if the user was successfully created</returns>
		[WebMethod(Description="Creates a new user and adds them to the specified domain")]
		public GenericResult AddUser2(string AuthUserName, string AuthPassword, string NewUsername, string NewPassword, string DomainName, string FirstName, string LastName, bool IsDomainAdmin, int maxMailboxSize)
		{
			NewUsername = NewUsername.Split('@')[0];
			
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			if(!EvbeDex.Common.Parser.VerifyEmail(NewUsername + "@" + DomainName))
			{
				result.ResultCode = -3;
				result.Message = "Invalid username and/or domain name";
				result.Result = false;
			}
			else
			{
				UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
				if(userData ==  null)
				{
					result.ResultCode = -20;
					result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
					result.Result = false;
				}
				else if(userData == UserData.Empty)
				{
					result.ResultCode = -1;
					result.Message = "Failed to log in";
					result.Result = false;
				}
				else
				{
					if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
					{
						result.ResultCode = -20;
						result.Message = "Invalid Permissions.";
						result.Result = false;
					}
					else
					{
                        string errorMessage;
                        if (!HelperClasses.PasswordStrength.CheckForPasswordRequirementsWebService(NewUsername, NewPassword, userData, out errorMessage))
                        {
                            result.ResultCode = -21;
                            result.Message = "Password does not meet password requirements: " + errorMessage;
                            result.Result = false;
                        }
                        else
                        {
                            try
                            {
                                SecurityFlagsData flags = new SecurityFlagsData(false, IsDomainAdmin);
                                UserData newUserData = new UserData(flags, (FirstName + " " + LastName).Trim(), NewUsername, DomainName, NewPassword, maxMailboxSize);
                                HelperClasses.RemoteWrapper.AddUser(userData, newUserData.domain, newUserData);
                            }
                            catch (DomainLimitExceededException)
                            {
                                result.ResultCode = -4;
                                result.Message = String.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the domain has been reached.", NewUsername, DomainName);
                                result.Result = false;
                            }
                            catch (SystemLimitExceededException)
                            {
                                result.ResultCode = -5;
                                result.Message = String.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the server has been reached.", NewUsername, DomainName);
                                result.Result = false;
                            }
                            catch (NameInUseException)
                            {
                                result.ResultCode = -6;
                                result.Message = String.Format("Failed to add the user '{0}@{1}'. That name is already being used.", NewUsername, DomainName);
                                result.Result = false;
                            }
                            catch (NameReservedException)
                            {
                                result.ResultCode = -6;
                                result.Message = String.Format("Failed to add the user '{0}@{1}'. That name is reserved for SmarterMail use.", NewUsername, DomainName);
                                result.Result = false;
                            }
                            catch
                            {
                                result.ResultCode = -2;
                                result.Message = "Failed to add the user '" + NewUsername + "@" + DomainName + "'";
                                result.Result = false;
                            }
                        }
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns a true ResultCode if the user name, domain name, and password match
		/// </summary>
		/// <param name="UserName">User name of the user to authenticate</param>
		/// <param name="DomainName">Domain name of the user to authenticate</param>
		/// <param name="Password">Password of the user to authenticate</param>
		/// <returns>True result code if the user name, domain name, and password match</returns>
		[WebMethod(Description="Returns a true ResultCode if the user name, domain name, and password match")]
		public GenericResult AuthenticateUser(string UserName, string DomainName, string Password)
		{
			UserName = UserName.Split('@')[0] + "@" + DomainName;
			
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			try
			{
                UserData userData = HelperClasses.RemoteWrapper.Login(UserName, Password, Context);
				if(userData == null)
				{
					result.ResultCode = -20;
					result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
					result.Result = false;
				}
				else if(userData == UserData.Empty)
				{
					result.Result = false;
				}
			}
			catch
			{
				result.ResultCode = -2;
				result.Message = "Failed to contact the SmarterMail service.";
				result.Result = false;
			}

			return result;
		}
		
		/// <summary>
		/// Updates the specified user's settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="NewPassword">User's updated password</param>
		/// <param name="NewFirstName">User's updated first name</param>
		/// <param name="NewLastName">User's updated last name</param>
		/// <param name="IsDomainAdmin">User's updated domain administrator status</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult UpdateUser(string AuthUserName, string AuthPassword, string EmailAddress, string NewPassword, string NewFirstName, string NewLastName, bool IsDomainAdmin)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
                    string errorMessage;
                    if (!HelperClasses.PasswordStrength.CheckForPasswordRequirementsWebService(EmailAddress.Split('@')[0], NewPassword, userData, out errorMessage))
                    {
                        result.ResultCode = -21;
                        result.Message = "Password does not meet password requirements: " + errorMessage;
                        result.Result = false;
                    }
                    else
                    {
                        try
                        {
                            UserData thisUserData = HelperClasses.RemoteWrapper.GetUser(userData, EmailAddress);
                            thisUserData.fullName = (NewFirstName + " " + NewLastName).Trim();
                            thisUserData.password = NewPassword;
                            SecurityFlagsData flags = new SecurityFlagsData(thisUserData.securityFlags.IsSystemAdmin, IsDomainAdmin);
                            flags.AuthType = thisUserData.securityFlags.AuthType;
                            flags.AuthenticatingWindowsDomain = thisUserData.securityFlags.AuthenticatingWindowsDomain;
                            thisUserData.securityFlags = flags;
                            HelperClasses.RemoteWrapper.UpdateUser(userData, thisUserData.EmailAddress, thisUserData);
                        }
                        catch
                        {
                            result.ResultCode = -2;
                            result.Message = "Failed to update '" + EmailAddress + "'";
                            result.Result = false;
                        }
                    }
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Updates the specified user's settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="NewPassword">User's updated password</param>
		/// <param name="NewFirstName">User's updated first name</param>
		/// <param name="NewLastName">User's updated last name</param>
		/// <param name="IsDomainAdmin">User's updated domain administrator status</param>
		/// <param name="maxMailboxSize">User's updated maximum mailbox size</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult UpdateUser2(string AuthUserName, string AuthPassword, string EmailAddress, string NewPassword, string NewFirstName, string NewLastName, bool IsDomainAdmin, int maxMailboxSize)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
                    string errorMessage;
                    if (!HelperClasses.PasswordStrength.CheckForPasswordRequirementsWebService(EmailAddress.Split('@')[0], NewPassword, userData, out errorMessage))
                    {
                        result.ResultCode = -21;
                        result.Message = "Password does not meet password requirements: " + errorMessage;
                        result.Result = false;
                    }
                    else
                    {
                        UserData thisUserData = null;
                        try
                        {
                            thisUserData = HelperClasses.RemoteWrapper.GetUser(userData, EmailAddress);
                            thisUserData.fullName = (NewFirstName + " " + NewLastName).Trim();
                            thisUserData.password = NewPassword;
                            thisUserData.maxMailboxSize = maxMailboxSize;
                            SecurityFlagsData flags = new SecurityFlagsData(thisUserData.securityFlags.IsSystemAdmin, IsDomainAdmin);
                            flags.AuthType = thisUserData.securityFlags.AuthType;
                            flags.AuthenticatingWindowsDomain = thisUserData.securityFlags.AuthenticatingWindowsDomain;
                            thisUserData.securityFlags = flags;
                            HelperClasses.RemoteWrapper.UpdateUser(userData, thisUserData.EmailAddress, thisUserData);
                        }
                        catch
                        {
                            result.ResultCode = -2;
                            result.Message = "Failed to update '" + EmailAddress + "'";
                            result.Result = false;
                        }
                    }
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Updates the specified user's forwarding settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="DeleteOnForward">User's selection to delete the email after forwarding</param>
		/// <param name="ForwardingAddress">User's updated forwarding address</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's forwarding settings")]
		public GenericResult UpdateUserForwardingInfo(string AuthUserName, string AuthPassword, string EmailAddress, bool DeleteOnForward, string ForwardingAddress)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						MailboxForwardList data = new MailboxForwardList(new String[] {});

						if(ForwardingAddress.Trim().Length > 0)
						{
							data.ForwardList = new String[]{ForwardingAddress};
						}
						
						data.DeleteOnForward = DeleteOnForward;
						
						HelperClasses.RemoteWrapper.SetMailboxForwardList(userData, EmailAddress, data);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to update '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Updates the specified user's forwarding settings (Multiple addresses)
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="DeleteOnForward">User's selection to delete the email after forwarding</param>
		/// <param name="ForwardingAddresses">User's updated forwarding addresses</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's forwarding settings (Multiple addresses)")]
		public GenericResult UpdateUserForwardingInfo2(string AuthUserName, string AuthPassword, string EmailAddress, bool DeleteOnForward, string[] ForwardingAddresses)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						MailboxForwardList data = new MailboxForwardList(new String[] {});
						
						data.ForwardList = ForwardingAddresses;
						data.DeleteOnForward = DeleteOnForward;
						
						HelperClasses.RemoteWrapper.SetMailboxForwardList(userData, EmailAddress, data);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to update '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Updates the specified user's auto response settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="Enabled">True if user auto response should be enabled, false if not</param>
		/// <param name="Subject">User's updated auto response subject.  No greater than 256 characters</param>
		/// <param name="Body">User's updated auto response body.  No greater than 2,000 characters</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's auto response settings")]
		public GenericResult UpdateUserAutoResponseInfo(string AuthUserName, string AuthPassword, string EmailAddress, bool Enabled, string Subject, string Body)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserAutoResponseData data = new UserAutoResponseData(Enabled, Subject, Body, false);
						HelperClasses.RemoteWrapper.SetUsersAutoResponseSettings(userData, EmailAddress, data);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to update '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Deletes the specified user from the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to delete the user</param>
		/// <param name="AuthPassword">Password of the user trying to delete the user</param>
		/// <param name="Username">Username of the user that will be deleted</param>
		/// <param name="DomainName">Domain name containing the user that will be deleted</param>
		/// <returns>True if the user was successfully deleted</returns>
		[WebMethod(Description="Deletes the specified user from the specified domain")]
		public GenericResult DeleteUser(string AuthUserName, string AuthPassword, string Username, string DomainName)
		{
			Username = Username.Split('@')[0];
			
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						HelperClasses.RemoteWrapper.DeleteUser(userData, DomainName, Username);
                		string spellPath = EvbeDex.Web.WebPath.PhysicalSpellPath;
                		if (System.IO.Directory.Exists(spellPath))
                		{
                    		string[] files = System.IO.Directory.GetFiles(spellPath);
                    		foreach (string file in files)
                    		{
                    		    if (file.Contains(Username + "@" + DomainName))
                    		    {
                    		        System.IO.File.Delete(file);
                    		        break;
                    		    }
                    		}
                		}
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to delete the user '" + Username + "@" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns attributes of the specified user
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to get the user's information</param>
		/// <param name="AuthPassword">Password of the user trying to get the user's information</param>
		/// <param name="EmailAddress">User's email address</param>
		/// <returns>User's attributes if the Result property is true</returns>
		[WebMethod(Description="Returns attributes of the specified user")]
		public UserInfoResult GetUser(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserInfoResult result = new UserInfoResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserData thisUserData = HelperClasses.RemoteWrapper.GetUser(userData, EmailAddress);
						UserInfo data = new UserInfo();
						int pos = thisUserData.fullName.Trim().LastIndexOf(" ");
						if(pos == -1)
						{
							data.FirstName = thisUserData.fullName;
							data.LastName = "";
						}
						else
						{
							data.FirstName = thisUserData.fullName.Trim().Substring(0, pos);
							data.LastName = thisUserData.fullName.Trim().Substring(pos + 1);
						}
						data.IsDomainAdmin = thisUserData.securityFlags.IsDomainAdmin;
						data.IsSystemAdmin = thisUserData.securityFlags.IsSystemAdmin;
						data.Password = thisUserData.password;
						data.UserName = thisUserData.EmailAddress;
						result.UserInfo = data;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to get the user '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Gets the specified user's settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="requestedSettings">array of settings that should be returned</param>
		/// <returns>settings if the user was successfully found</returns>
		[WebMethod(Description="Gets the specified user's settings")]
		public SettingsRequestResult GetRequestedUserSettings(string AuthUserName, string AuthPassword, string EmailAddress, string[] requestedSettings)
		{
			SettingsRequestResult result = new SettingsRequestResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			ArrayList resultValues = new ArrayList();

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserData user = HelperClasses.RemoteWrapper.GetUser(userData, EmailAddress);
						UserMailSettingsData data = HelperClasses.RemoteWrapper.GetUsersMailSettings(userData, user.EmailAddress);
						foreach (string setting in requestedSettings)
						{
							try
							{
								switch (setting.Trim().ToLowerInvariant())
								{
									case "autocleanoverrideactive":
										resultValues.Add(String.Format("autocleanoverrideactive={0}", data.autoCleanOverrideActive.ToString()));
										break;
                        
									case "autopopupreminders":
										resultValues.Add(String.Format("autopopupreminders={0}", data.autoPopupReminders.ToString()));
										break;
                        
									case "autorespondondirectmailonly":
										resultValues.Add(String.Format("autorespondondirectmailonly={0}", data.autoRespondOnDirectMailOnly.ToString()));
										break;
                        
									case "autosavedrafttime":
										resultValues.Add(String.Format("autosavedrafttime={0}", data.autoSaveDraftTime));
										break;
                        
									case "blockimages":
										resultValues.Add(String.Format("blockimages={0}", data.blockImages));
										break;
                        
									case "composefont":
										resultValues.Add(String.Format("composefont={0}", data.composeFont.ToString()));
										break;
                        
									case "composefontsize":
										resultValues.Add(String.Format("composefontsize={0}", data.composeFontSize.ToString()));
										break;
                        
									case "composemethod":
										resultValues.Add(String.Format("composemethod={0}", data.composeMethod));
										break;

									case "composerows":
										resultValues.Add("composerows=10");
										break;
                        
									case "deleteoption":
										resultValues.Add(String.Format("deleteoption={0}", data.deleteOption.ToString()));
										break;
                        
									case "dictionarylanguage":
										resultValues.Add(String.Format("dictionarylanguage={0}", data.dictionaryLanguage));
										break;
                        
									case "disablegreylisting":
										resultValues.Add(String.Format("disablegreylisting={0}", data.disableGreylisting));
										break;
                        
									case "displayname":
										resultValues.Add(String.Format("displayname={0}", data.UserContactInfo.DisplayAs));
										break;
                        
									case "embedreplies":
										resultValues.Add(String.Format("embedreplies={0}", data.embedReplies.ToString()));
										break;
                        
									case "enableanimations":
										resultValues.Add(String.Format("enableanimations={0}", data.enableAnimations.ToString()));
										break;
                        
									case "enablesounds":
										resultValues.Add(String.Format("enablesounds={0}", data.enableSounds.ToString()));
										break;
                        
									case "forwardas":
										resultValues.Add(String.Format("forwardas={0}", data.forwardAs));
										break;
                        
									case "forwardaddress":
										MailboxForwardList forwardList = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
										string forwardAddress = "";
										if (forwardList.ForwardList.Length > 0)
										{
											forwardAddress = forwardList.ForwardList[0];
										}
										resultValues.Add(String.Format("forwardaddress={0}", forwardAddress));
										break;
                        
									case "fullname":
										resultValues.Add(String.Format("fullname={0}", user.fullName));
										break;
                        
									case "headerdisplay":
										resultValues.Add(String.Format("headerdisplay={0}", data.headerDisplay));
										break;
                        
									case "hidefromgal":
										resultValues.Add(String.Format("hidefromgal={0}", data.UserContactInfo.HideFromLdap.ToString()));
										break;
                        
									case "isdomainadmin":
										resultValues.Add(String.Format("isdomainadmin={0}", user.securityFlags.IsDomainAdmin.ToString()));
										break;
                        
									case "isenabled":
										resultValues.Add(String.Format("isenabled={0}", data.isEnabled.ToString()));
										break;
                        
									case "maxsize":
										resultValues.Add(String.Format("maxsize={0}", data.maxSize.ToString()));
										break;
                        
									case "messagerefreshrateinseconds":
										resultValues.Add(String.Format("messagerefreshrateinseconds={0}", data.messageRefreshRateInSeconds.ToString()));
										break;
                        
									case "messagesperpage":
										resultValues.Add(String.Format("messagesperpage={0}", data.messagesPerPage.ToString()));
										break;
                        
									case "password":
										resultValues.Add(String.Format("password={0}", user.password));
										break;
                        
									case "passwordlocked":
										resultValues.Add(String.Format("passwordlocked={0}", user.passwordLocked.ToString()));
										break;
                        
									case "plusaddressingenabled":
										resultValues.Add(String.Format("plusaddressingenabled={0}", data.plusAddressingEnabled));
										break;

									case "plusaddressingfolder":
										resultValues.Add(String.Format("plusaddressingfolder={0}", data.plusAddressingFolder));
										break;
                        
									case "popupmessageinwindow":
										resultValues.Add(String.Format("popupmessageinwindow={0}", data.openMessageInWindow.ToString()));
										break;
                         
									case "popupcalendars":
										resultValues.Add(String.Format("popupcalendars={0}", data.popupCalendars.ToString()));
										break;
                        
									case "popupcontacts":
										resultValues.Add(String.Format("popupcontacts={0}", data.popupContacts.ToString()));
										break;

                                    case "popupnotes":
                                        resultValues.Add(String.Format("popupnotes={0}", data.popupNotes.ToString()));
                                        break;
                        
									case "popuptasks":
										resultValues.Add(String.Format("popuptasks={0}", data.popupTasks.ToString()));
										break;
                        
									case "popupnewmessage":
										resultValues.Add(String.Format("popupnewmessage={0}", data.popupNewMessage.ToString()));
										break;
                        
									case "closemessage":
										resultValues.Add(String.Format("closemessage={0}", data.closeMessage.ToString()));
										break;
                        
									case "previewautopreview":
										resultValues.Add(String.Format("previewautopreview={0}", data.previewAutoPreview.ToString()));
										break;
                        
									case "previewonright":
										resultValues.Add(String.Format("previewonright={0}", data.previewOnRight.ToString()));
										break;
                        
									case "previewusepreview":
										resultValues.Add(String.Format("previewusepreview={0}", data.previewUsePreview.ToString()));
										break;
                        
									case "replymessageindicator":
										resultValues.Add(String.Format("replymessageindicator={0}", data.replyMessageIndicator));
										break;
                        
									case "replytoaddress":
										resultValues.Add(String.Format("replytoaddress={0}", data.replyToAddress));
										break;
                        
									case "requestreceipts":
										resultValues.Add(String.Format("requestreceipts={0}", data.requestReceipts.ToString()));
										break;
                        
									case "savecopyassent":
										resultValues.Add(String.Format("savecopyassent={0}", data.saveCopyAsSent.ToString()));
										break;
                        
									case "scrollmenu":
										resultValues.Add(String.Format("scrollmenu={0}", data.scrollMenu));
										break;
                        
									case "seenwelcome":
										resultValues.Add(String.Format("seenwelcome={0}", data.seenWelcome));
										break;
                        
									case "signature":
										resultValues.Add(String.Format("signature={0}", data.signature));
										break;
                        
									case "skin":
										resultValues.Add(String.Format("skin={0}", data.defaultSkin));
										break;
                        
									case "sortby":
										resultValues.Add(String.Format("sortby={0}", data.sortBy));
										break;
                        
									case "sortdescending":
										resultValues.Add(String.Format("sortdescending={0}", data.sortDescending.ToString()));
										break;
                        
									case "spamcheckoverrideactive":
										resultValues.Add(String.Format("spamcheckoverrideactive={0}", data.spamCheckOverrideActive.ToString()));
										break;
                        
									case "spamforwardoption":
										MailboxForwardList data2 = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
										resultValues.Add(String.Format("spamforwardoption={0}", data2.spamForwardOption));
										break;
                        
									case "startuppage":
										resultValues.Add(String.Format("startuppage={0}", data.startupPage));
										break;
                        
									case "syncpanels":
										resultValues.Add(String.Format("syncpanels={0}", data.syncPanels.ToString()));
										break;
                        
									case "textencoding":
										resultValues.Add(String.Format("textencoding={0}", data.textEncoding.ToString()));
										break;
                        
									case "timezoneindex":
										resultValues.Add(String.Format("timezoneindex={0}", data.timeZoneIndex));
										break;
                        
									case "upcomingeventsduration":
										resultValues.Add(String.Format("upcomingeventsduration={0}", data.upcomingEventsDuration.ToString()));
										break;
                        
									case "viewmessagesas":
										resultValues.Add(String.Format("viewmessagesas={0}", data.viewMessagesAs));
										break;
                        
									case "welcomewizardprogress":
										resultValues.Add(String.Format("welcomewizardprogress={0}", data.welcomeWizardProgress));
										break;
                        
									case "authtype":
										resultValues.Add(String.Format("authtype={0}", user.securityFlags.AuthType.ToString()));
                                        break;
                        
									case "activedirectorydomain":
										resultValues.Add(String.Format("activedirectorydomain={0}", user.securityFlags.AuthenticatingWindowsDomain));
                                        break;

                                    case "deleteonforward":
                                        data2 = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
                                        resultValues.Add(String.Format("deleteonforward={0}", data2.DeleteOnForward.ToString()));				
                                        break;
								}
							}
							catch
							{
							}
						}
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to get settings for '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			result.settingValues = (string[])resultValues.ToArray(typeof(string));
			
			return result;
		}

		/// <summary>
		/// Updates the specified user's settings
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="EmailAddress">User's email address (format: user@domain.com)</param>
		/// <param name="newSettings">Array of settings to update</param>
		/// <returns>True if the user was successfully updated</returns>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult SetRequestedUserSettings(string AuthUserName, string AuthPassword, string EmailAddress, string[] newSettings)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserData thisUserData = HelperClasses.RemoteWrapper.GetUser(userData, EmailAddress);
						UserMailSettingsData data = HelperClasses.RemoteWrapper.GetUsersMailSettings(userData, thisUserData.EmailAddress);
						MailboxForwardList data2;
						char[] tokenCharacter = {'='};
						
						foreach (string settingValue in newSettings)
						{
							string[] tokens = settingValue.Split(tokenCharacter, 2);
							if (tokens.Length == 2)
							{
								try
								{
									switch (tokens[0].Trim().ToLowerInvariant())
									{
										case "autocleanoverrideactive":
											data.autoCleanOverrideActive = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "autopopupreminders":
											data.autoPopupReminders = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "autorespondeondirectmailonly":
										case "autorespondondirectmailonly":
											data.autoRespondOnDirectMailOnly = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "autosavedrafttime":
											data.autoSaveDraftTime = Int32.Parse(tokens[1].Trim());
											break;
                            
										case "blockimages":
											data.blockImages = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "composefont":
											data.composeFont = tokens[1].Trim();
											break;
                            
										case "composefontsize":
											data.composeFontSize = tokens[1].Trim();
											break;
                            
										case "composemethod":
											data.composeMethod = tokens[1].Trim();
											break;
                            
										case "deleteoption":
											data.deleteOption = (DeleteOptionType)Enum.Parse(typeof(DeleteOptionType), tokens[1].Trim(), true);
											break;
                            
										case "dictionarylanguage":
											data.dictionaryLanguage = tokens[1].Trim();
											break;
                            
										case "displayname":
											data.UserContactInfo.DisplayAs = tokens[1].Trim();
											break;
                            
										case "embedreplies":
											data.embedReplies = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "enableanimations":
											data.enableAnimations = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "enablesounds":
											data.enableSounds = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "forwardas":
											data.forwardAs = tokens[1].Trim();
											break;

										case "headerdisplay":
											data.headerDisplay = tokens[1].Trim();
											break;
                            
										case "hidefromgal":
											data.UserContactInfo.HideFromLdap = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "isenabled":
											data.isEnabled = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "maxsize":
											data.maxSize = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "messagerefreshrateinseconds":
											data.messageRefreshRateInSeconds = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "messagesperpage":
											data.messagesPerPage = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "plusaddressingenabled":
											data.plusAddressingEnabled = Boolean.Parse(tokens[1].Trim());
											break;
                            
										case "plusaddressingfolder":
											data.plusAddressingFolder = tokens[1].Trim();
											break;
                            
										case "popupmessageinwindow":
											data.openMessageInWindow = Convert.ToBoolean(tokens[1].Trim());
											break;

										case "popupcalendars":
											data.popupCalendars = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "popupcontacts":
											data.popupContacts = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "popuptasks":
											data.popupTasks = Convert.ToBoolean(tokens[1].Trim());
											break;

                                        case "popupnotes":
                                            data.popupNotes = Convert.ToBoolean(tokens[1].Trim());
                                            break;
                            
										case "popupnewmessage":
											data.popupNewMessage = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "closemessage":
											data.closeMessage = Convert.ToBoolean(tokens[1].Trim());
											break;

										case "previewautopreview":
											data.previewAutoPreview = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "previewonright":
											data.previewOnRight = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "previewusepreview":
											data.previewUsePreview = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "replymessageindicator":
											data.replyMessageIndicator = tokens[1].Trim();
											break;
                            
										case "replytoaddress":
											data.replyToAddress = tokens[1].Trim();
											break;
                            
										case "requestreceipts":
											data.requestReceipts = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "savecopyassent":
											data.saveCopyAsSent = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "scrollmenu":
											data.scrollMenu = Boolean.Parse(tokens[1].Trim());
											break;
                            
										case "seenwelcome":
											data.seenWelcome = Boolean.Parse(tokens[1].Trim());
											break;
                            
										case "signature":
											data.signature = tokens[1].Trim();
											break;
                            
										case "skin":
											data.defaultSkin = tokens[1].Trim();
											break;
                            
										case "sortby":
											data.sortBy = tokens[1].Trim();
											break;
                            
										case "sortdescending":
											data.sortDescending = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "spamcheckoverrideactive":
											data.spamCheckOverrideActive = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "startuppage":
											data.startupPage = tokens[1].Trim();
											break;
                            
										case "syncpanels":
											data.syncPanels = Convert.ToBoolean(tokens[1].Trim());
											break;
                            
										case "textencoding":
											data.textEncoding = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "upcomingeventsduration":
											data.upcomingEventsDuration = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "viewmessagesas":
											data.viewMessagesAs = tokens[1].Trim();
											break;
                            
										case "welcomewizardprogress":
											data.welcomeWizardProgress = Convert.ToInt32(tokens[1].Trim());
											break;
                            
										case "authtype":
											switch (tokens[1].Trim().ToLowerInvariant())
											{
												case "smartermail":
													thisUserData.securityFlags.AuthType = AuthenticationType.SmarterMail;
													break;
												case "microsoftactivedirectory":
													thisUserData.securityFlags.AuthType = AuthenticationType.MicrosoftActiveDirectory;
													break;
											}
                                            HelperClasses.RemoteWrapper.UpdateUser(userData, thisUserData.EmailAddress, thisUserData);
											break;
                            
										case "activedirectorydomain":
                                            thisUserData.securityFlags.AuthenticatingWindowsDomain = tokens[1].Trim();
                                            HelperClasses.RemoteWrapper.UpdateUser(userData, thisUserData.EmailAddress, thisUserData);
                                            break;

										case "password":
                                            thisUserData.password = tokens[1].Trim();
                                            string errorMessage;
                                            if (!HelperClasses.PasswordStrength.CheckForPasswordRequirementsWebService(EmailAddress.Split('@')[0], thisUserData.password, userData, out errorMessage))
                                            {
                                                result.ResultCode = -21;
                                                result.Message = "Password does not meet password requirements: " + errorMessage;
                                                result.Result = false;
                                                return result;
                                            }
                                            HelperClasses.RemoteWrapper.UpdateUser(userData, EmailAddress, thisUserData.fullName, tokens[1].Trim(), thisUserData.passwordLocked);
											break;
                            
										case "passwordlocked":
											bool lockPassword = Convert.ToBoolean(tokens[1]);
                                            thisUserData.passwordLocked = lockPassword;
											data.lockPassword = lockPassword;
											HelperClasses.RemoteWrapper.UpdateUser(userData, EmailAddress, thisUserData.fullName, thisUserData.password, lockPassword);
											break;

										case "fullname":
                                            thisUserData.fullName = tokens[1];
                                            HelperClasses.RemoteWrapper.UpdateUser(userData, EmailAddress, tokens[1], thisUserData.password, thisUserData.passwordLocked);
											break;
                            
										case "isdomainadmin":
											if (Convert.ToBoolean(tokens[1].Trim()))
												HelperClasses.RemoteWrapper.SetSecurityLevel(userData, EmailAddress, SecurityFlagsData.BasicDomainAdmin);
											else
												HelperClasses.RemoteWrapper.SetSecurityLevel(userData, EmailAddress, SecurityFlagsData.BasicUser);
											break;
                            
										case "spamforwardoption":
											data2 = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
											data2.spamForwardOption = tokens[1].Trim();
											HelperClasses.RemoteWrapper.SetMailboxForwardList(userData, EmailAddress, data2);
											break;
                            
										case "forwardaddress":
											data2 = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
											data2.ForwardList = new String[]{tokens[1].Trim()};
											HelperClasses.RemoteWrapper.SetMailboxForwardList(userData, EmailAddress, data2);
											break;

										case "deleteonforward":
											data2 = HelperClasses.RemoteWrapper.GetMailboxForwardList(userData, EmailAddress);
											data2.DeleteOnForward = Convert.ToBoolean(tokens[1].Trim());
											HelperClasses.RemoteWrapper.SetMailboxForwardList(userData, EmailAddress, data2);
											break;
									}
								}
								catch
								{
								}
							}
						}
						HelperClasses.RemoteWrapper.SetUsersMailSettings(userData, EmailAddress, data);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to update '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns inactive users since the specified date
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to get the user's information</param>
		/// <param name="AuthPassword">Password of the user trying to get the user's information</param>
		/// <param name="date">Date for all users last login time since</param>
		/// <returns>Inactive users' email addresses and last login times if successful</returns>
		[WebMethod(Description="Returns inactive users since the specified date")]
		public InactiveUserResult GetInactiveUsers(string AuthUserName, string AuthPassword, DateTime date)
		{
			InactiveUserResult result = new InactiveUserResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(!userData.securityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			else 
			{
				LastLoginUser[] users = HelperClasses.RemoteWrapper.GetLastLoginTimes(userData, date);
				result.EmailAddress = new string[users.Length];
				result.LastLogin = new DateTime[users.Length];
				int i = 0;
				foreach (LastLoginUser llu in users)
				{
					result.EmailAddress[i] = llu.user;
					result.LastLogin[i++] = llu.time;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the forwarding info of the specified user
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to get the user's information</param>
		/// <param name="AuthPassword">Password of the user trying to get the user's information</param>
		/// <param name="EmailAddress">User's email address</param>
		/// <returns>User's forwarding information if the Result property is true</returns>
		[WebMethod(Description="Returns the forwarding info of the specified user")]
		public UserForwardingInfoResult GetUserForwardingInfo(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserForwardingInfoResult result = new UserForwardingInfoResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						MailboxForwardList data = HelperClasses.RemoteWrapper.GetForwardList(userData, EmailAddress);
						result.DeleteOnForward = data.DeleteOnForward;
						if (data.ForwardList.Length == 0)
						{
							result.ForwardingAddress = string.Empty;
						}
						else
						{
							result.ForwardingAddress = data.ForwardList[0];
						}
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to get the user forwarding info for '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns the forwarding info of the specified user
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to get the user's information</param>
		/// <param name="AuthPassword">Password of the user trying to get the user's information</param>
		/// <param name="EmailAddress">User's email address</param>
		/// <returns>User's forwarding information if the Result property is true</returns>
		[WebMethod(Description="Returns the forwarding info of the specified user")]
		public UserAutoResponseResult GetUserAutoResponseInfo(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserAutoResponseResult result = new UserAutoResponseResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else if(EmailAddress.IndexOf('@') == -1)
			{
				result.ResultCode = -3;
				result.Message = "Invalid Email Address";
				result.Result = false;
			}
			else 
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserAutoResponseData data = HelperClasses.RemoteWrapper.GetUsersAutoResponseSettings(userData, EmailAddress);
						result.Enabled = data.Enabled;
						result.Subject = data.Subject;
						result.Body = data.Body;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to get the auto response settings for '" + EmailAddress + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns attributes of each user in the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="DomainName">Domain name</param>
		/// <returns>List of users if the Result property is true</returns>
		[WebMethod(Description="Returns attributes of each user in the specified domain")]
		public UserInfoListResult GetUsers(string AuthUserName, string AuthPassword, string DomainName)
		{
			UserInfoListResult result = new UserInfoListResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						UserData[] thisUserDataArray = HelperClasses.RemoteWrapper.ListUsers(userData, DomainName);
						if (thisUserDataArray.Length > 0)
						{
							ArrayList data = new ArrayList(thisUserDataArray.Length);
							UserInfo ui;
							foreach (UserData thisUserData in thisUserDataArray)
							{
								ui = new UserInfo();
								int pos = thisUserData.fullName.Trim().LastIndexOf(" ");
								if(pos == -1)
								{
									ui.FirstName = thisUserData.fullName;
									ui.LastName = "";
								}
								else
								{
									ui.FirstName = thisUserData.fullName.Trim().Substring(0, pos);
									ui.LastName = thisUserData.fullName.Trim().Substring(pos + 1);
								}
								ui.IsDomainAdmin = thisUserData.securityFlags.IsDomainAdmin;
								ui.IsSystemAdmin = thisUserData.securityFlags.IsSystemAdmin;
								ui.Password = thisUserData.password;
								ui.UserName = thisUserData.EmailAddress;
								data.Add(ui);
							}
							result.Users = (UserInfo[])data.ToArray(typeof(UserInfo));
						}
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to get the users for " + DomainName;
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns a LoginResult object with the LoginValidated field set to True if the specified username matches the specified password
		/// </summary>
		/// <param name="Username">Username to validate</param>
		/// <param name="Password">Password to validate</param>
		/// <returns>Defines whether the username and password were valid in the LoginValidated property (LoginResult)</returns>
		[WebMethod(Description="Returns a LoginResult object with the LoginValidated field set to True if the specified username matches the specified password")]
		public LoginResult LoginValidated(string Username, string Password)
		{
			LoginResult result = new LoginResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(Username, Password, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.LoginValidated = false;
			}
			else if(userData == UserData.Empty)
			{
				result.LoginValidated = false;
			}
			else
			{
				result.LoginValidated = true;
			}
			
			return result;
		}

        /// <summary>
        /// Add an RSS feed to the specified email address
        /// </summary>
        /// <param name="AuthUserName">Username of the user trying to add the feed</param>
        /// <param name="AuthPassword">Password of the user trying to add the feed</param>
        /// <param name="EmailAddress">Email address of user that should receive the new RSS feed</param>
        /// <param name="rssUrl">URL of the RSS feed</param>
        /// <param name="rssName">Desired name of the feed</param>
        /// <param name="rssFolder">Folder for the feed</param>
        /// <returns>True if the RSS feed was added successfully</returns>
        [WebMethod(Description = "Add an RSS feed to the specified email address")]
        public GenericResult AddRSSFeed(string AuthUserName, string AuthPassword, string EmailAddress, string rssUrl, string rssName, string rssFolder)
        {
            GenericResult result = new GenericResult();
            result.Message = string.Empty;
            result.ResultCode = 0;
            result.Result = true;

            string domain = EvbeDex.Common.Parser.StripDomain(EmailAddress);

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }
            
            if (!userData.securityFlags.IsSystemAdmin)
			{
                if (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != domain.ToLowerInvariant())
                {
                    if (String.Compare(AuthUserName, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        result.ResultCode = -20;
                        result.Message = "Invalid Permissions.";
                        result.Result = false;
                        return result;
                    }
                }
            }

            string newRssCode = EvbeDex.Common.TextHelper.HashString(rssUrl).ToString();
            
            RSSData mainFeeds = HelperClasses.RemoteWrapper.GetMainRSSFeeds();
            RSSFeedData newFeed = null;
            foreach (RSSFeedData feed in mainFeeds.Feeds)
            {
                if (String.Compare(rssUrl, feed.Data, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    newRssCode = feed.UID;
                    UpdateMainFeeds(userData, newRssCode, 1);
                    newFeed = CreateFeed(userData, EmailAddress, rssName, rssUrl, newRssCode, rssFolder);
                    break;
                }
            }
            if(newFeed == null)
            {
                newFeed = CreateFeed(userData, EmailAddress, rssName, rssUrl, newRssCode, rssFolder);
                newFeed.LastRefreshed = "1";

                mainFeeds.Feeds.Add(newFeed);
                HelperClasses.RemoteWrapper.UpdateMainRSSFeeds(userData, mainFeeds);
            }
            
            return result;
        }

        /// <summary>
        /// Lists all RSS feeds for the specified email address
        /// </summary>
        /// <param name="AuthUserName">Username of the user trying to list the feeds</param>
        /// <param name="AuthPassword">Password of the user trying to list the feeds</param>
        /// <param name="EmailAddress">Email address of user that should receive the new RSS feed</param>
        /// <returns>True if the RSS feeds were listed successfully</returns>
        [WebMethod(Description = "Lists all RSS feeds for the specified email address")]
        public RSSFeedListResult ListRSSFeeds(string AuthUserName, string AuthPassword, string EmailAddress)
        {
            RSSFeedListResult result = new RSSFeedListResult();
            result.Message = string.Empty;
            result.ResultCode = 0;
            result.Result = true;

            string domain = EvbeDex.Common.Parser.StripDomain(EmailAddress);
            string userName = EvbeDex.Common.Parser.StripUserName(EmailAddress);

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }
            
            if (!userData.securityFlags.IsSystemAdmin)
			{
                if (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != domain.ToLowerInvariant())
                {
                    if (String.Compare(AuthUserName, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        result.ResultCode = -20;
                        result.Message = "Invalid Permissions.";
                        result.Result = false;
                        return result;
                    }
                }
            }

            try
            {
                RSSData userRss = HelperClasses.RemoteWrapper.GetRSSFeeds(userData, domain, userName);
                List<RSSFeed> feeds = new List<RSSFeed>();
                foreach (RSSFeedData feed in userRss.Feeds)
                {
                    RSSFeed data = new RSSFeed();
                    data.folder = feed.Folder;
                    data.name = feed.Name;
                    data.uid = feed.UID;
                    data.url = feed.Data;
                    feeds.Add(data);
                }
                result.RSSFeeds = feeds.ToArray();
                result.Folders = userRss.Folders.ToArray();
            }
            catch (Exception e)
            {
                result.ResultCode = -7;
                result.Message = e.ToString();
                result.Result = false;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Deletes an RSS feed from the specified email address
        /// </summary>
        /// <param name="AuthUserName">Username of the user trying to delete the feed</param>
        /// <param name="AuthPassword">Password of the user trying to delete the feed</param>
        /// <param name="EmailAddress">Email address of user that should receive the new RSS feed</param>
        /// <param name="UID">UID of the RSS feed</param>
        /// <returns>True if the RSS feed was successfully deleted</returns>
        [WebMethod(Description = "Deletes an RSS feed from the specified email address")]
        public GenericResult DeleteRSSFeed(string AuthUserName, string AuthPassword, string EmailAddress, string UID)
        {
            GenericResult result = new GenericResult();
            result.Message = string.Empty;
            result.ResultCode = 0;
            result.Result = true;

            string domain = EvbeDex.Common.Parser.StripDomain(EmailAddress);
            string userName = EvbeDex.Common.Parser.StripUserName(EmailAddress);

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }
            
            if (!userData.securityFlags.IsSystemAdmin)
			{
                if (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != domain.ToLowerInvariant())
                {
                    if (String.Compare(AuthUserName, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        result.ResultCode = -20;
                        result.Message = "Invalid Permissions.";
                        result.Result = false;
                        return result;
                    }
                }
            }

            try
            {
                DeleteFeed(userData, domain, userName, UID);
            }
            catch (Exception e)
            {
                result.ResultCode = -7;
                result.Message = e.ToString();
                result.Result = false;
            }

            return result;
        }

        private EvbeDex.ZallaLio.Remoting.RSSFeedData CreateFeed(EvbeDex.ZallaLio.Remoting.UserData user, string email, string name, string data, string uid, string rssFolder)
        {
            string domain = EvbeDex.Common.Parser.StripDomain(email);
            string userName = EvbeDex.Common.Parser.StripUserName(email);
            
            RSSData userRss = HelperClasses.RemoteWrapper.GetRSSFeeds(user, domain, userName);
            bool existingFolder = false;
            foreach (string folder in userRss.Folders)
            {
                if(String.Compare(folder, rssFolder, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    existingFolder = true;
                }
            }

            if (!existingFolder)
            {
                userRss.Folders.Add(rssFolder);
            }
            
            
            EvbeDex.ZallaLio.Remoting.RSSFeedData newFeed = new EvbeDex.ZallaLio.Remoting.RSSFeedData();
            newFeed.Name = name;
            newFeed.Data = data;
            newFeed.UID = uid;
            newFeed.Folder = rssFolder;

            userRss.Feeds.Add(newFeed);
            HelperClasses.RemoteWrapper.UpdateRSSFeeds(user, domain, userName, userRss);
            
            return newFeed;
        }

        private void DeleteFeed(UserData USER, string domain, string userName, string UID)
        {
            bool exists = false;
            RSSData userRss = HelperClasses.RemoteWrapper.GetRSSFeeds(USER, domain, userName);
            foreach (RSSFeedData feed in userRss.Feeds)
            {
                if (feed.UID == UID)
                {
                    userRss.Feeds.Remove(feed);
                    exists = true;
                    break;
                }
            }
            if(!exists)
            {
                throw new Exception("RSS Feed does not exist");
            }
            HelperClasses.RemoteWrapper.UpdateRSSFeeds(USER, domain, userName, userRss);

            userRss = HelperClasses.RemoteWrapper.GetMainRSSFeeds();
            foreach (RSSFeedData feed in userRss.Feeds)
            {
                if (feed.UID == UID)
                {
                    int val = 0;
                    Int32.TryParse(feed.LastRefreshed, out val);
                    feed.LastRefreshed = (val - 1).ToString();

                    if (val - 1 < 1)
                    {
                        userRss.Feeds.Remove(feed);
                        try
                        {
                            string path = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data\\RSS");
                            string filePath = System.IO.Path.Combine(path, System.IO.Path.GetFileName(feed.UID));
                            System.IO.File.Delete(filePath + ".rss");
                            System.IO.File.Delete(filePath + ".png");
                        }
                        catch {}
                    }
                    break;
                }
            }
            HelperClasses.RemoteWrapper.UpdateMainRSSFeeds(USER, userRss);
        }

        private void UpdateMainFeeds(UserData user, string UID, int value)
        {
            EvbeDex.ZallaLio.Remoting.RSSData mainFeeds = HelperClasses.RemoteWrapper.GetMainRSSFeeds();
            foreach (EvbeDex.ZallaLio.Remoting.RSSFeedData feed in mainFeeds.Feeds)
            {
                if (feed.UID == UID)
                {
                    int val = 0;
                    Int32.TryParse(feed.LastRefreshed, out val);
                    feed.LastRefreshed = (val + value).ToString();
                    
                    if(val + value < 1)
                    {
                        mainFeeds.Feeds.Remove(feed);
                    }
                    break;
                }
            }
            HelperClasses.RemoteWrapper.UpdateMainRSSFeeds(user, mainFeeds);
        }

		/// <summary>
		/// Returns Current and Max disk space for each user of a domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to get the user's quota information</param>
		/// <param name="AuthPassword">Password of the user trying to get the user's quota information</param>
		/// <param name="DomainName">Domain name</param>
		/// <returns>List of user quota information if the Result property is true</returns>
		[WebMethod(Description="Returns Current and Max disk space for each user of a domain")]
		public QuotaInfoListResult GetUserQuotas(string AuthUserName, string AuthPassword, string DomainName)
		{
			QuotaInfoListResult result = new QuotaInfoListResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			
			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					DiskSpaceUsage[] diskSpaceUsage = HelperClasses.RemoteWrapper.GetDiskSpaceByUser(userData, DomainName);
					List<UserQuota> quotas = new List<UserQuota>();
					foreach (DiskSpaceUsage diskUsage in diskSpaceUsage)
					{
						UserQuota quota = new UserQuota();
						quota.UserName = diskUsage.name;
						quota.CurrentSpace = diskUsage.diskSpace;
						quota.MaxSpace = diskUsage.maxDiskSpace * 1024L * 1024L;
						quotas.Add(quota);
					}
					result.Users = quotas.ToArray();
				}
			}
			
			return result;
		}
        
        /// <summary>
        /// Returns statistics of the specified user for the specified time period
        /// </summary>
        /// <param name="AuthUserName">Username of the user trying to get the user's statistics</param>
        /// <param name="AuthPassword">Password of the user trying to get the user's statistics</param>
        /// <param name="EmailAddress">User's email address</param>
        /// <param name="Start">Start date to calculate the stats from</param>
        /// <param name="End">End date to calculate the stats to</param>
        /// <returns>User's statistics if the Result property is true</returns>
        [WebMethod(Description = "Returns statistics of the specified user for the specified time period")]
        public StatInfoResult GetUserStats(string AuthUserName, string AuthPassword, string EmailAddress, DateTime Start, DateTime End)
        {
            StatInfoResult result = new StatInfoResult();
            result.Message = string.Empty;
            result.ResultCode = 0;
            result.Result = true;

            UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
            }
            else if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
            }
            else
            {
                if (!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != EmailAddress.Split(new char[] {'@'}, 2)[1].ToLowerInvariant()))
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                }
                else
                {
                    try
                    {
                        DiskSpaceUsage diskUsage = HelperClasses.RemoteWrapper.GetDiskSpaceForUser(userData, EmailAddress);
                        result.BytesSize = diskUsage.diskSpace;

                        UserStatRequest stats = new UserStatRequest();
                        stats.startDate = Start;
                        stats.endDate = End;
                        stats.step = StatisticData2Step.Daily;
                        stats.timeZoneIndex = 0;
                        stats.types = new UserStatType[] { UserStatType.SmtpIn_Bandwidth, UserStatType.SmtpOut_Bandwidth, UserStatType.MessagesIn, UserStatType.MessagesOut };
						UserStatResult data = HelperClasses.RemoteWrapper.GetTotalStatsForUser(userData, EmailAddress, stats);
                        foreach (EvbeDex.ZallaLio.Remoting.UserStatResultItem item in data.results)
                        {
                            switch (item.type)
                            {
                                case UserStatType.SmtpIn_Bandwidth:
                                    result.BytesReceived = (item.total * 1024);
                                    break;
                                case UserStatType.SmtpOut_Bandwidth:
                                    result.BytesSent = (item.total * 1024);
                                    break;
                                case UserStatType.MessagesIn:
                                    result.MessagesReceived = item.total;
                                    break;
                                case UserStatType.MessagesOut:
                                    result.MessagesSent = item.total;
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        result.ResultCode = -2;
                        result.Message = "Failed to get stats for '" + EmailAddress + "'";
                        result.Result = false;
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Creates a new user group adds it to the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to create the user group</param>
		/// <param name="AuthPassword">Password of the user trying to create the user group</param>
		/// <param name="DomainName">Domain to add the user group to</param>
		/// <param name="UserGroupName">The user group name</param>
		/// <param name="UserNames">The list of user names to be add to the user group</param>
		/// <returns>True if the user group was successfully created</returns>
		[WebMethod(Description="Creates a new user group adds it to the specified domain")]
		public GenericResult AddUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupName, string[] UserNames)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						EvbeDex.ZallaLio.Remoting.UserGroup group = new EvbeDex.ZallaLio.Remoting.UserGroup("", UserGroupName, UserNames, false);
						HelperClasses.RemoteWrapper.AddUserGroup(userData, DomainName, group);
					}
					catch (NameInUseException)
					{
						result.ResultCode = -6;
						result.Message = String.Format("Failed to add the user group '{0}' to the domain '{1}'. That name is already being used.", UserGroupName, DomainName);
						result.Result = false;
					}
					catch (NameReservedException)
					{
						result.ResultCode = -6;
						result.Message = String.Format("Failed to add the user group '{0}'. That name is reserved for SmarterMail use.", UserGroupName);
						result.Result = false;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to add the user group '" + UserGroupName + "' to the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Deletes a user group from the specified domain with the given id
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to delete the group</param>
		/// <param name="AuthPassword">Password of the user trying to delete the group</param>
		/// <param name="DomainName">Domain name containing the user group that will be deleted</param>
		/// <param name="UserGroupID">User Group Id representing the user group to delete</param>
		/// <returns>True if the requested user group was successfully deleted</returns>
		[WebMethod(Description="Deletes a user group from the specified domain with the given id")]
		public GenericResult RemoveUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						HelperClasses.RemoteWrapper.RemoveUserGroup(userData, DomainName, UserGroupID);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to delete the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Updates a user group in the specified domain with the given id
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="DomainName">Domain name containing the user group.</param>
		/// <param name="UserGroupID">The user group's unique id</param>
		/// <param name="UserGroupName">The new desired user group name</param>
		/// <param name="UserNames">A list of the desired users to assign to the user group</param>
		/// <returns>True if a user group was successfully updated</returns>
		[WebMethod(Description="Updates a user group in the specified domain with the given id")]
		public GenericResult UpdateUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID, string UserGroupName, string[] UserNames)
		{
			GenericResult result = new GenericResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						EvbeDex.ZallaLio.Remoting.UserGroup group = new EvbeDex.ZallaLio.Remoting.UserGroup(UserGroupID, UserGroupName, UserNames, false);
						HelperClasses.RemoteWrapper.UpdateUserGroup(userData, DomainName, group);
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to update the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Gets a user group in the specified domain with the given id
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="DomainName">Domain name that contains the requested user group</param>
		/// <param name="UserGroupID">The user group's unique id</param>
		/// <returns>The user group information if the Result property is true</returns>
		[WebMethod(Description="Gets a user group in the specified domain with the given id")]
		public UserGroupInfoResult GetUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID)
		{
			UserGroupInfoResult result = new UserGroupInfoResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			result.UserGroup.guid = string.Empty;
			result.UserGroup.name = string.Empty;
			result.UserGroup.userNames = new string[] {};

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						EvbeDex.ZallaLio.Remoting.UserGroup group = HelperClasses.RemoteWrapper.GetUserGroup(userData, DomainName, UserGroupID);
						result.UserGroup.guid = group.guid;
						result.UserGroup.name = group.name;
						result.UserGroup.userNames = group.userNames;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to retrieve the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Get all user groups in the specified domain containing the give user
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="DomainName">Domain name that contains all of the requested user groups</param>
		/// <param name="UserName">The user's name i.e. '{username}@{domain}'</param>
		/// <param name="IncludeUserNames">True if the list of user names in each group should be returned, false if only the group names, guids, should be returned</param>
		/// <returns>A list of requested user groups if the Result property is true</returns>
		[WebMethod(Description="Get all user groups in the specified domain containing the give user")]
		public UserGroupsResult GetUserGroupsByUser(string AuthUserName, string AuthPassword, string DomainName, string UserName, bool IncludeUserNames)
		{
			UserGroupsResult result = new UserGroupsResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			result.UserGroups = new UserGroupInfo[] {};

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						EvbeDex.ZallaLio.Remoting.UserGroup[] userGroups = HelperClasses.RemoteWrapper.GetUserGroupsByUser(userData, DomainName, UserName, IncludeUserNames);
						UserGroupInfo[] results = new UserGroupInfo[userGroups.Length];

						for(int i=0; i<userGroups.Length; i++)
						{
							results[i].guid = userGroups[i].guid;
							results[i].name = userGroups[i].name;
							results[i].userNames = userGroups[i].userNames;
						}
						result.UserGroups = results;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to retrieve the user groups containing user '" + UserName + "' in the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Get all user groups in the specified domain
		/// </summary>
		/// <param name="AuthUserName">Username of the user trying to update the user</param>
		/// <param name="AuthPassword">Password of the user trying to update the user</param>
		/// <param name="DomainName">Domain name that contains all of the requested user groups</param>
		/// <returns>A list of requested user groups if the Result property is true</returns>
		[WebMethod(Description="Get all user groups in the specified domain")]
		public UserGroupsResult GetUserGroupsByDomain(string AuthUserName, string AuthPassword, string DomainName)
		{
			UserGroupsResult result = new UserGroupsResult();
			result.Message = string.Empty;
			result.ResultCode = 0;
			result.Result = true;
			result.UserGroups = new UserGroupInfo[] {};

			UserData userData = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

			if(userData == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if(userData == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in";
				result.Result = false;
			}
			else
			{
				if(!userData.securityFlags.IsSystemAdmin && (!userData.securityFlags.IsDomainAdmin || userData.domain.ToLowerInvariant() != DomainName.ToLowerInvariant()))
				{
					result.ResultCode = -20;
					result.Message = "Invalid Permissions.";
					result.Result = false;
				}
				else
				{
					try
					{
						EvbeDex.ZallaLio.Remoting.UserGroupCollection groups = HelperClasses.RemoteWrapper.GetUserGroupCollection(userData, DomainName);
						
						EvbeDex.ZallaLio.Remoting.UserGroup[] customUserGroups = groups.customUserGroups;
						UserGroupInfo[] results = new UserGroupInfo[customUserGroups.Length];

						for(int i=0; i<customUserGroups.Length; i++)
						{
							results[i].guid = customUserGroups[i].guid;
							results[i].name = customUserGroups[i].name;
							results[i].userNames = customUserGroups[i].userNames;
						}
						result.UserGroups = results;
					}
					catch
					{
						result.ResultCode = -2;
						result.Message = "Failed to retrieve the user groups for the domain '" + DomainName + "'";
						result.Result = false;
					}
				}
			}
			
			return result;
		}
    }
}
