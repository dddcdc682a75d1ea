/*
 * Keeps favorite reports in a list that every member reads or changes under one lock. Ids are
 * compared without regard to case, reads hand out an array copy, and removal swaps in a freshly
 * built list.
 */
using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	public class FavoriteReportCollection
	{
		private List<FavoriteReport> favoriteReportList = new List<FavoriteReport>();
		private object favoriteReportsLockObj = new object();
		private object favoriteReportsFileLockObj = new object();

		/// <summary>
		/// Returns a snapshot array, so callers can enumerate it while other threads add or remove
		/// reports.
		/// </summary>
		public FavoriteReport[] FavoriteReports
		{
			get
			{
				FavoriteReport[] favoriteReports;
				lock (favoriteReportsLockObj)
				{
					favoriteReports = favoriteReportList.ToArray();
				}
				return favoriteReports;
			}
		}

		/// <summary>
		/// A blank id is replaced by a new GUID with dashes removed and lowercased, giving 32 hex
		/// characters. A blank name becomes the default name. Duplicate ids are not checked.
		/// </summary>
		public void AddReport(FavoriteReport favoriteReport)
		{
			if (favoriteReport.id.Trim().Length == 0)
			{
				favoriteReport.id = Guid.NewGuid().ToString().Replace("-","").ToLowerInvariant();
			}
			if (favoriteReport.name.Trim().Length == 0)
			{
				favoriteReport.name = "MyFavoriteReport";
			}
			lock (favoriteReportsLockObj)
			{
				favoriteReportList.Add(favoriteReport);
			}
		}

		/// <summary>
		/// Replaces only the first entry whose id matches; if none matches, the call changes
		/// nothing.
		/// </summary>
		public void UpdateFavoriteReport(FavoriteReport favoriteReport)
		{
			lock (favoriteReportsLockObj)
			{
				string id = favoriteReport.id.ToLowerInvariant();
				for (int i = 0; i < favoriteReportList.Count; i++)
				{
					if (favoriteReportList[i].id.ToLowerInvariant() == id)
					{
						favoriteReportList[i] = favoriteReport;
						break;
					}
				}
			}
		}

		public FavoriteReport GetReport(string id)
		{
			string idToSearch = id.ToLowerInvariant();
			lock (favoriteReportsLockObj)
			{
				for (int i = 0; i < favoriteReportList.Count; i++)
				{
					if (favoriteReportList[i].id.ToLowerInvariant() == idToSearch)
					{
						return favoriteReportList[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps every report whose trimmed, lowercased id differs, so all matching entries go.
		/// Stored ids are trimmed here but not in the update and get lookups.
		/// </summary>
		public void RemoveReport(string id)
		{
			string idToRemove = id.ToLowerInvariant();

			List<FavoriteReport> newFavoriteReportList = new List<FavoriteReport>();

			lock (favoriteReportsLockObj)
			{
				foreach (FavoriteReport favReport in favoriteReportList)
				{
					if (favReport.id.Trim().ToLowerInvariant() != idToRemove)
						newFavoriteReportList.Add(favReport);
				}
				favoriteReportList = newFavoriteReportList;
			}
		}
	}
}
