/*
 * Builds per-domain message and byte statistics for a date range, merged with each domain's disk
 * usage. SystemStatSearchByDomain first looks for a list in the ASP.NET cache under a key built
 * from the two dates' ticks, and otherwise calls UpdateSystemStatSearchByDomain. That method
 * queries the remote service for disk usage and for the four message statistics, then pairs them
 * up by domain name.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	public class SystemCache
	{
        /// <summary>
        /// This static field is read from HttpContext.Current when the type is first initialized,
        /// so that first use has to happen while an HTTP request is in progress.
        /// </summary>
        public static Cache cache = System.Web.HttpContext.Current.Cache;

        #region system stats 
		public static ArrayList SystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
		{
			// Only the two dates go into the key, not the user. For example, a range with start
			// ticks 100 and end ticks 200 gives "system--alldomainstats--100--200".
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
		/// <summary>
		/// Each domain's messages and bytes received and sent over the range (its stat files) and the space
		/// it uses, as DomainStatistics.
		/// </summary>
		public static ArrayList UpdateSystemStatSearchByDomain(UserData USER, DateTime dateStart, DateTime dateEnd)
		{
			DomainStatRequest request = new DomainStatRequest();
			request.startDate = dateStart;
			request.endDate = dateEnd;
			request.types = new DomainStatType[] { DomainStatType.MessageDataReceived, DomainStatType.MessageDataSent, DomainStatType.MessagesIn, DomainStatType.MessagesOut };
			// The comparer ignores case, so disk usage is matched to a statistics result even when
			// the two report a domain name in different case.
			Hashtable sizes = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (DiskSpaceUsage usage in RemoteWrapper.GetDiskSpaceByDomain(USER))
				sizes[usage.name] = usage.diskSpace;

			ArrayList list = new ArrayList();
			foreach (DomainStatResult result in RemoteWrapper.GetStatsByDomain(USER, request))
			{
				DomainStatistics stats = new DomainStatistics();
				stats.Name = result.domainName;
				foreach (DomainStatResultItem item in result.results)
				{
					switch (item.type)
					{
						case DomainStatType.MessageDataReceived: stats.StatData.BytesReceived = item.total; break;
						case DomainStatType.MessageDataSent: stats.StatData.BytesSent = item.total; break;
						case DomainStatType.MessagesIn: stats.StatData.MessagesReceived = item.total; break;
						case DomainStatType.MessagesOut: stats.StatData.MessagesSent = item.total; break;
					}
				}
				// A domain that has no disk-usage entry keeps the default Size on its StatData.
				if (sizes.ContainsKey(result.domainName))
					stats.StatData.Size = (long)sizes[result.domainName];
				list.Add(stats);
			}
			return list;
		}
		#endregion

	}
}
