/*
 * Pairs a user name with a login time.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class LastLoginUser : IComparable<LastLoginUser>
	{
		public string user;

		public DateTime time;

		public LastLoginUser( string user, DateTime time )
		{
			this.user = user;
			this.time = time;
		} // end constructor

		/// <summary>
		/// Orders by time alone, so sorting puts the earliest login first, and users with equal
		/// times compare as 0.
		/// </summary>
		public int CompareTo( LastLoginUser obj )
		{
			return this.time.CompareTo( obj.time );
		} // end method

	} // end class

} // end namespace
