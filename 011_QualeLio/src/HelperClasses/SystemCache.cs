using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	public class SystemCache
	{
        public static Cache cache = System.Web.HttpContext.Current.Cache;

        #region system stats 
		/// <summary>
		/// Each date range is cached under its own key built from the start and end ticks. USER is
		/// not part of the key, so all callers share one entry.
		/// </summary>
		public static ArrayList SystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
		{
			string key = "system--alldomainstats--" + dateStart.Ticks + "--" + dateEnd.Ticks;
			object o = cache[key];
			if (o != null) 
			{
				return (ArrayList)o;
			}
			else
			{
				return UpdateSystemStatSearchByDomain(USER, dateStart, dateEnd);
			}
		}
		public static ArrayList UpdateSystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
		{
            return new ArrayList();
			}
		#endregion

	}
}
