using System;
using System.Collections;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.DataClasses
{
	/// <summary>
	/// Cached information for a Global address list.
	/// </summary>
	[Serializable()]
	public class GALUser : IComparable<GALUser>
	{
		/// <summary>
		/// The full name for the user.
		/// </summary>
    private string _fullName = string.Empty;

		/// <summary>
		/// The full name for the user.
		/// </summary>
		public string FullName
		{
			get
			{
				return _fullName;
			}
			set
			{
				_fullName = value;
			}
		}

		/// <summary>
		/// The unique GUID for the user.
		/// </summary>
    private string _guid = string.Empty;

		/// <summary>
		/// The ZallaLio unique GUID for the user.
		/// </summary>
		public string guid
		{     
			get 
			{ 
				return _guid; 
			}
			set
			{
				_guid = value;
			}
		}

		/// <summary>
		/// The DisplayAs value for the user.
		/// </summary>
		private string _displayAs = string.Empty;

		/// <summary>
		/// The DisplayAs value for the user.
		/// </summary>
		public string DisplayAs
		{
			get
			{
				return _displayAs;
			}
			set
			{
				_displayAs = value;
			}
		}

		/// <summary>
		/// The email address for the user.
		/// </summary>
    private string _email = string.Empty;

		/// <summary>
		/// The email address for the user.
		/// </summary>
    public string email
    {     
			get 
			{ 
				return _email; 
			}
			set
			{
				_email = value;
			}
    }

		/// <summary>
		/// Determines whether to hide this user from the address list.
		/// </summary>
		private bool _hideFromLdap = false;

		/// <summary>
		/// Determines whether to hide this user from the address list.
		/// </summary>
		public bool HideFromLdap
		{
			get
			{
				return _hideFromLdap;
			}
			set
			{
				_hideFromLdap = value;
			}
		}

    /// <summary>
    /// Needed for serialization. Every field starts as an empty string, and HideFromLdap starts
    /// false.
    /// </summary>
    public GALUser() { }
    /// <summary>
    /// Initializes a new instance of the GALUser class.
    /// </summary>
    /// <param name="DisplayName">The display name or full name of the user.</param>
    /// <param name="EmailAddress">The user's email address.</param>
    public GALUser( string DisplayName, string EmailAddress )
    {
      _displayAs = DisplayName;
      _email = EmailAddress;
    }

    /// <summary>
    /// Compare this user to another
    /// </summary>
    /// <param name="other">The user object to compare to.</param>
    /// <returns>Less than 0 when other user is greater, 0 when the display names are identical, an integer greater than 0 when this user is greater than the other user.</returns>
    public int CompareTo( GALUser other )
    {
      // Orders by DisplayAs only, so two users with the same display name compare as equal
      // whatever their emails. A null other throws.
      return string.Compare( DisplayAs, other.DisplayAs );
    }
  }


  /// <summary>
  /// Cached Global Address List. RawUserList holds GALUser objects, including hidden ones.
  /// </summary>
  [Serializable()]
  public class GALCache
  {
    /// <summary>
    /// With ShowHidden set, the live RawUserList is returned itself, so callers that modify the
    /// result also modify the cache. Otherwise a new filtered list is returned.
    /// </summary>
    public ArrayList GetUserList( bool ShowHidden )
    {
      if ( ShowHidden )
        return RawUserList;

      ArrayList res = new ArrayList();

      // filter hidden users
      foreach ( GALUser u in RawUserList )
        if ( !u.HideFromLdap )
          res.Add( u );

      return res;
    }

    /// <summary>
    /// Contains an arraylist of GALUser objects.
    /// </summary>
    public ArrayList RawUserList = new ArrayList();
  } // end GALCache

}
