/*
 * Static helpers shared by the pages: they select drop-down entries by text or value and map
 * request strings to sort, list and list-file types. They also append errors to a daily log under
 * App_Data, format sizes and RFC 822 dates, pull addresses out of recipient text and decode
 * message parts. Others test folder paths against other domains, rank a sorted table and build
 * help links by role. Apart from the log lock they keep no state, so each call stands on its own.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using EvbeDex.Common.Text;
using EvbeDex.Common;
using System.Security;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Threading;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
	public class Utility
	{
		/// <summary>
		/// Both LogError overloads lock on this object, so concurrent requests never interleave
		/// their appends to the same daily file.
		/// </summary>
		public static object LogLockObject = new object();


		public Utility()
		{
		}
		
		public static void SetComboBoxText(DropDownList lb, string text)
		{
			SetComboBoxText(lb, text, false, false);
		}
		
		public static void SetComboBoxText(DropDownList lb, string text, bool caseSensitive)
		{
			SetComboBoxText(lb, text, caseSensitive, false);
		}
		
		/// <summary>
		/// Every item is visited so that any earlier selection is cleared. When several items
		/// match, each one is marked selected.
		/// </summary>
		public static void SetComboBoxText(DropDownList lb, string text, bool caseSensitive, bool createIfNotFound)
		{
			bool found = false;
			if (caseSensitive)
			{
				foreach (ListItem item in lb.Items)
				{
					if (item.Text == text)
					{
						item.Selected = true;
						found = true;
					}
					else
						item.Selected = false;
				}
			}
			else
			{
				foreach (ListItem item in lb.Items)
				{
					// Both sides are lower-cased with invariant rules, which makes the match
					// case-insensitive.
					if (item.Text.ToLowerInvariant() == text.ToLowerInvariant())
					{
						item.Selected = true;
						found = true;
					}
					else
						item.Selected = false;
				}
			}

			if (!found)
			{
				if (createIfNotFound)
				{
					// This runs only on a miss with createIfNotFound set. The text is inserted at
					// the top as both text and value, and then selected; otherwise nothing stays
					// selected.
					lb.Items.Insert(0, text);
					lb.SelectedIndex = 0;
				}
			}
		}
		
		public static bool SetComboBoxValue(DropDownList lb, string text)
		{
			return SetComboBoxValue(lb, text, false, false);
		}
		
		public static bool SetComboBoxValue(DropDownList lb, string text, bool caseSensitive)
		{
			return SetComboBoxValue(lb, text, caseSensitive, false);
		}
		
		public static bool SetComboBoxValue(DropDownList lb, string val, bool caseSensitive, bool createIfNotFound)
		{
			bool found = false;
			foreach (ListItem item in lb.Items)
			{
				// The third argument of String.Compare is ignoreCase, which is why caseSensitive
				// is negated here. The comparison uses the invariant culture.
				if (String.Compare(item.Value, val, !caseSensitive, CultureInfo.InvariantCulture) == 0)
				{
					item.Selected = true;
					found = true;
				}
				else
					item.Selected = false;
			}

			if (!found)
			{
				if (createIfNotFound)
				{
					lb.Items.Insert(0, val);
					lb.SelectedIndex = 0;
				}
			}

			// The result stays false even when an item was just inserted, so the caller still
			// learns the value was not already in the list.
			return found;
		}


		/// <summary>Used to decode "sortstring" properties</summary>
		public static EvbeDex.ZallaLio.Remoting.MessageSortType GetMessageSortType(string sortString)
		{
			// Arrival is the default sort if unkown or null.
			EvbeDex.ZallaLio.Remoting.MessageSortType type = MessageSortType.InternalDate;

			if (sortString == null)
				return type;

			// Each test is an exact, case-insensitive match on the whole string. So "From" selects
			// From, while a string such as "date" keeps the default.
			if (sortString.ToLowerInvariant() == "from")
				type = MessageSortType.From;

			if (sortString.ToLowerInvariant() == "size")
				type = MessageSortType.Size;
			
			if (sortString.ToLowerInvariant() == "subject")
				type = MessageSortType.Subject;
			
			if (sortString.ToLowerInvariant() == "to")
				type = MessageSortType.To;
	
			return type;
		}
		

		/// <summary>
		/// Writes an error to the log file
		/// </summary>
		/// <param name="ex">The exception that generated the error</param>
		public static void LogError(Exception ex, string note)
		{
			// Ignore Thread Abort exceptions
			if (ex is System.Threading.ThreadAbortException) return;

			// When no user is signed in, the entry names the user as "unknown".
			string currname = Global.CurrentUser == null ? "unknown" : Global.CurrentUser.EmailAddress;
            string entry = "[CurrentUser: " + currname + "]\r\n[" + DateTime.Now.ToString() + "]\r\n\r\n" + ex.ToString();
			lock (LogLockObject)
			{
				StreamWriter file = null;
				// Any failure to open or write the log is swallowed, so logging never throws into
				// the caller. The finally block closes the file either way.
				try
				{
					// There is one file per day, named from the current date in year.month.day
					// form. The file is opened for appending, so the first error of the day
					// creates it.
					string name = string.Format("{0}App_Data\\ErrorLog {1:yyyy.MM.dd}.txt", WebPath.PhysicalAppPath, DateTime.Now);
					file = new StreamWriter(name, true);
					file.Write("=======\r\n" + entry + "\r\n");
				}
				catch (System.Exception logEx) { logEx.ToString(); }
				finally { if (file != null) file.Close(); }
			}
		}
		/// <summary>
		/// This overload uses the same entry layout as the exception overload, with the note text
		/// as the body. When nobody is signed in, the user name is empty.
		/// </summary>
		public static void LogError(string note)
		{
			string currname = Global.CurrentUser == null ? "" : Global.CurrentUser.EmailAddress;
			string entry = "[CurrentUser: " + currname + "]\r\n[" + DateTime.Now.ToString() + "]\r\n\r\n" + note;
			lock (LogLockObject)
			{
				StreamWriter file = null;
				try
				{
					string name = string.Format("{0}App_Data\\ErrorLog {1:yyyy.MM.dd}.txt", WebPath.PhysicalAppPath, DateTime.Now);
					file = new StreamWriter(name, true);
					file.Write("=======\r\n" + entry + "\r\n");
				}
				catch (System.Exception logEx) { logEx.ToString(); }
				finally { if (file != null) file.Close(); }
			}
		}

		public static string GetStatsString(int val, string KB)
		{
			return GetStatsString((long)val, KB);
		}
		public static string GetStatsString(long val, string KB)
		{
			// Turns a byte count into whole kilobytes, labelled with the KB text. 0 gives "0 KB"
			// and 500 gives "1 KB". Larger values are divided by 1024 and truncated, so 2560 gives
			// "2 KB" and 1048576 gives "1,024 KB" with the current culture's group separator.
			if (val == 0)
				return "0 " + KB;

			if (val < 1024)
				return "1 " + KB;

			return string.Format("{0:n0} {1}", (val / 1024), KB);
		}

		public static string[] GetEmailArray(string toText)
		{
			// Brackets, commas, semicolons and quotes all become spaces. That way a quoted display
			// name, an address in angle brackets and the list separators split into separate
			// tokens.
			toText = toText.Replace('<', ' ')
				.Replace('>', ' ')
				.Replace(',', ' ')
				.Replace(';', ' ')
				.Replace('"', ' ');

			string[] toList = toText.Split(new char[] {' '});
			ArrayList newList = new ArrayList();
			foreach (string email in toList)
			{
				// Only tokens that contain '@' are passed to Parser.VerifyEmail. The empty tokens
				// left by repeated separators are dropped at this test.
				if (email.IndexOf('@') > -1)
				if (Parser.VerifyEmail(email))
					newList.Add(email);
			}
			return (string[])newList.ToArray(typeof(string)); 
		}

		public static ListTypes GetListType(string s)
		{
			// Null maps to ListSubscribers. Otherwise the first keyword found anywhere in the
			// lower-cased string wins, checked in the order digest, kill, poster.
			if (s == null)
				return ListTypes.ListSubscribers;

			s = s.ToLowerInvariant();
			if (s.IndexOf("digest") > -1)
				return ListTypes.DigestSubscribers;

			if (s.IndexOf("kill") > -1)
				return ListTypes.KillList;

			if (s.IndexOf("poster") > -1)
				return ListTypes.PosterList;

			return ListTypes.ListSubscribers;
		}

		public static byte[] GetMessagePartBytes(MessagePartData part)
		{
			// The transfer encoding is matched by substring. Base64 text is decoded, and
			// quoted-printable text goes through CommonTextConverter with the part's charset.
			// Anything else is encoded back to bytes using that charset.
			if (part.encoding.ToLowerInvariant().IndexOf("base64") > -1)
			{
				return Convert.FromBase64String(part.text);
			}
			else if (part.encoding.ToLowerInvariant().IndexOf("quoted") > -1)
			{
				return CommonTextConverter.GetBytesFromQP(part.text, part.charSet);
			}
			else
			{
				Encoding enc = Encoding.Default;
				// Encoding.GetEncoding throws for an unknown or null charset name. In that case
				// the catch keeps Encoding.Default.
				try { enc = Encoding.GetEncoding(part.charSet); }
				catch {}
				return enc.GetBytes(part.text);
			}
		}

		public static string GetSafeFileName(string filename)
		{
			return GetSafeFileName(filename, '_');
		}

		public static string GetSafeFileName(string filename, char c)
		{
			// Each of / \ : * ? " < > | becomes c, so "a/b:c" with the default '_' gives "a_b_c".
			// All other characters pass through unchanged.
			filename = filename.Replace('/', c)
				.Replace('\\', c)
				.Replace(':', c)
				.Replace('*', c)
				.Replace('?', c)
				.Replace('"', c)
				.Replace('<', c)
				.Replace('>', c)
				.Replace('|', c);
			return filename;
		}

		/// <summary>Converts current date to an RFC822 date</summary>
		/// <returns>The current time in RFC822 format</returns>
		public static string GetRFC822Date()
		{
			TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// The hours keep their sign and the minutes are made positive. An offset of +5:30
			// gives "0530", and -3:30 gives "-0330".
			string offset = string.Format("{0:d2}{1:d2}", ts.Hours, Math.Abs(ts.Minutes));
			// Only non-negative offsets lack a sign, so "0530" becomes "+0530" here.
			if (!offset.StartsWith("-"))
				offset = "+" + offset;
			return string.Format("{0} {1}", GetEnglishDate(DateTime.Now),  offset);
		}

		private static string GetEnglishDay(DateTime date)
		{
			// Fixed English abbreviations keep the date header independent of the thread's current
			// culture.
			switch(date.DayOfWeek)
			{
				case DayOfWeek.Monday: return "Mon";
				case DayOfWeek.Tuesday: return "Tue";
				case DayOfWeek.Wednesday: return "Wed";
				case DayOfWeek.Thursday: return "Thu";
				case DayOfWeek.Friday: return "Fri";
				case DayOfWeek.Saturday: return "Sat";
				case DayOfWeek.Sunday: return "Sun";
				default: return "Mon";
			};
		}

		private static string GetEnglishMonth(DateTime date)
		{
			switch(date.Month)
			{
				case 1: return "Jan";
				case 2: return "Feb";
				case 3: return "Mar";
				case 4: return "Apr";
				case 5: return "May";
				case 6: return "Jun";
				case 7: return "Jul";
				case 8: return "Aug";
				case 9: return "Sep";
				case 10: return "Oct";
				case 11: return "Nov";
				case 12: return "Dec";
				default: return "Jan";
			};
		}

		/// <summary>Format a date in the form DDD, DD MMM YYYY</summary>
		public static string GetEnglishDate(DateTime date)
		{
			// The day is not zero-padded, and the time is 24-hour with escaped colons. Day 5 of
			// the third month, falling on a Tuesday, at 14:07:09 gives "Tue, 5 Mar", then the
			// four-digit year, then "14:07:09".
			return string.Format("{0}, {1} {2} {3}", 
				GetEnglishDay(date),
				date.Day,
				GetEnglishMonth(date),
				date.ToString("yyyy HH\\:mm\\:ss"));
		}

		public static bool IsProtectedFolder(string path)
		{
			// Paths are compared as lower-case prefixes. Any path under the system folder, or
			// under either of the two literal Windows roots, counts as protected.
			path = path.ToLower(CultureInfo.InvariantCulture);

            string winDir = Environment.GetFolderPath(Environment.SpecialFolder.System).ToLower(CultureInfo.InvariantCulture);
			// The system-folder test is skipped when GetFolderPath returns nothing but blanks.
			if (winDir.Trim().Length > 0)
				if (path.StartsWith(winDir))
					return true;

			if (path.StartsWith(@"c:\windows"))
				return true;

			if (path.StartsWith(@"c:\winnt"))
				return true;

			return false;
		}
		
		/// <summary>
		/// Checks to see if another site is using this sites folder, or a sub-folder!
		/// A site can use a sub-folder, and that's okay.  Shared folders are okay.
		/// Overlapping folders are not.
		/// </summary>
		/// <returns>False, unless this sites folder crosses over into another sites folder</returns>
		public static bool IsFolderInUse(EvbeDex.ZallaLio.Remoting.UserData currentUser, string path, string currentDomain, out string otherSiteName, out string otherSitePath)
		{
			char[] dirChar = new char[] { Path.DirectorySeparatorChar };

			// Paths are trimmed, lower-cased and split on the platform separator; they are not
			// normalised in any other way.
			string trimmedPath = path.Trim().ToLower(CultureInfo.InvariantCulture);
			string[] pathParts = trimmedPath.Split(dirChar);
			EvbeDex.ZallaLio.Remoting.DomainData[] domains = RemoteWrapper.ListDomains(currentUser);
			
			foreach(EvbeDex.ZallaLio.Remoting.DomainData domain in domains)
			{
				// The site being checked is skipped by a case-insensitive name match. Every other
				// domain's path is compared.
				if (String.Compare(domain.name, currentDomain, true, CultureInfo.InvariantCulture) == 0)
					continue;
				string siteNamePath = domain.path.Trim().ToLower(CultureInfo.InvariantCulture);
				string[] siteNameParts = siteNamePath.Split(dirChar);
				
				bool sameSite = true;
				
				// When the segment counts are equal, the whole strings must match exactly.
				// Otherwise only the shorter path's segments are compared, so a path lying inside
				// the other counts as overlap.
				if (pathParts.Length == siteNameParts.Length)
				{
					if (trimmedPath != siteNamePath)
						sameSite = false;
				}
				else if (pathParts.Length < siteNameParts.Length)
				{
					for (int a=0; a<pathParts.Length; a++)
					{
						// An empty segment, such as one left by a trailing or doubled separator,
						// matches anything.
						if ((pathParts[a].Length > 0) && (siteNameParts[a].Length > 0))
							if (pathParts[a] != siteNameParts[a])
							{
								sameSite = false;
								break;
							}
					}
				}
				else
				{
					for (int a=0; a<siteNameParts.Length; a++)
					{
						if ((pathParts[a].Length > 0) && (siteNameParts[a].Length > 0))
							if (pathParts[a] != siteNameParts[a])
							{
								sameSite = false;
								break;
							}
					}
				}
				
				// The first overlapping domain is returned. For example, "d:\sites\a" against
				// "d:\sites\a\mail" matches on all three of its segments and returns true.
				// "d:\sites\a" against "d:\sites\b" has equal counts but differs, so it is passed
				// over.
				if (sameSite)
				{
					otherSiteName = domain.name;
					otherSitePath = domain.path;
					return true;
				}
			}
			otherSiteName = "";
			otherSitePath = "";
			return false;
		}

		public static EvbeDex.ZallaLio.Remoting.MailListFileType ParseMailListFileType(string s)
		{
			s = s.ToLowerInvariant();

			// The most specific names are checked first, because "digestheader" also contains
			// "header". Likewise "unsubscribe" contains "subscribe", so it yields
			// SubscribeResponse.
			if (s.IndexOf("digestheader") > -1)
				return MailListFileType.DigestHeader;
			if (s.IndexOf("digestfooter") > -1)
				return MailListFileType.DigestFooter;
			if (s.IndexOf("digestseparator") > -1)
				return MailListFileType.DigestSeparator;

			if (s.IndexOf("header") > -1)
				return MailListFileType.Header;
			if (s.IndexOf("footer") > -1)
				return MailListFileType.Footer;
			if (s.IndexOf("help") > -1)
				return MailListFileType.HelpResponse;
			if (s.IndexOf("subscribe") > -1)
				return MailListFileType.SubscribeResponse;

			// A string that matches none of the keywords raises an exception instead of falling
			// back to a default.
			throw new Exception("Invalid MailListFileType: " + s);
		}

		/// <summary>
		/// Sorts a datatable by the sortString provided.  
		/// You MUST not use 'StringSort' as it is chewed up by ADO and will cause an error
		/// </summary>
		/// <param name="data">DataTable to be sorted</param>
		/// <param name="sortString">Example: firstName, subject DESC</param>
		/// <returns>The sorted datatable</returns>
		public static System.Data.DataTable SortDataTable(System.Data.DataTable data, string sortString)
		{
			string column = data.Columns[0].ColumnName;
			// The filter compares a constant with itself, so every row passes. Select is called
			// only for its sort argument.
			string where = string.Format("'{0}' = '{0}'", column, sortString);

			System.Data.DataRow[] rows;
			rows = data.Select(where, sortString);
			
			System.Data.DataTable data2 = new System.Data.DataTable("data2");
			// The copy gets a leading integer rank column, unless the source's first column is
			// already named rank.
			bool hasRank = true;
			if (data.Columns[0].ColumnName.ToLowerInvariant() != "rank")
			{
				data2.Columns.Add("rank", typeof(int));
				hasRank = false;
			}

			foreach (System.Data.DataColumn col in data.Columns)
				data2.Columns.Add(col.ColumnName, col.DataType);

			int i = 1;
			foreach (System.Data.DataRow row in rows)
			{
				System.Data.DataRow dataRow = data2.NewRow();
				// Ranks start at 1 and follow the sorted order.
				dataRow["rank"] = i;

				if (hasRank)
				{
					// If the source already has a rank column, column 0 takes the new rank and the
					// other columns copy by index. Otherwise every source column shifts right by
					// one.
					for (int a=1; a<row.ItemArray.Length; a++)
						dataRow[a] = row[a];
				}
				else
				{
					for (int a=0; a<row.ItemArray.Length; a++)
						dataRow[a+1] = row[a];
				}
				data2.Rows.Add(dataRow);
				i++;
			}

			// The source table is disposed here, so callers must use only the returned table.
			data.Dispose();
			return data2;
		}

		/// <summary>
		/// Concat's an array of strings into a single string
		/// </summary>
		/// <param name="strings">Array of strings</param>
		/// <param name="delimiter">The delimiter used to join the strings</param>
		/// <param name="trim">True if strings should be trimmed</param>
		/// <returns>A concatted string</returns>
		public static string Concat(string[] strings, string delimiter, bool trim)
		{
			StringBuilder sb = new StringBuilder();
			for (int a=0; a<strings.Length; a++)
			{
				if (trim)
					sb.Append(strings[a].Trim());
				else
					sb.Append(strings[a]);

				// The delimiter goes only between elements. {"a","b"} with ", " gives "a, b", and
				// an empty array gives "".
				if (a<strings.Length-1)
					sb.Append(delimiter);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Splits a string by delimiter
		/// </summary>
		/// <param name="str">String to split</param>
		/// <param name="delimiter">The delimiter to split the string upon</param>
		/// <param name="trim">True if the strings in the array should be trimmed</param>
		/// <returns>Array of strings</returns>
		public static string[] Split(string str, char delimiter, bool trim)
		{
			// Empty entries are kept, so "a,,b" gives three elements. Trimming is done in place on
			// the result.
			string[] strings = str.Split(delimiter);
			if (trim)
			for (int a=0; a<strings.Length; a++)
				strings[a] = strings[a].Trim();

			return strings;
		}

		public static string GetHelpURL()
		{
			string helpUrl = string.Format("http://www.vendor.example/Help/SmarterMail/v5/Default.aspx", new object[0]);
			// This piece is appended after the query string and carries the name of the current
			// thread's culture.
			string lang = string.Format("&lang={0}", System.Threading.Thread.CurrentThread.CurrentCulture.ToString());

			// Send to SA help
			if (Global.CurrentAdmin != null)
			{
				if (Global.CurrentAdmin.securityFlags.IsSystemAdmin)
				{
					// Specialized adds an underscore before the section code, and Custom replaces
					// the fixed base with Global.HelpURL. Full, or any other value, uses the fixed
					// base unchanged.
					switch (Global.HelpType_SA)
					{
						case Global.HelpTypes.Full:
							return helpUrl + string.Format("?p=SA&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Specialized:
							return helpUrl + string.Format("?p=_SA&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=SA&v={0}{1}", VersionForHelp(), lang);
						default:
							return helpUrl + string.Format("?p=SA&v={0}{1}", VersionForHelp(), lang);
					}
				}
				else
				{
					// Send to Domain Help
					if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin)
					{
						switch (Global.HelpType_DA)
						{
							case Global.HelpTypes.Full:
								return helpUrl + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
							case Global.HelpTypes.Specialized:
								return helpUrl + string.Format("?p=_DA&v={0}{1}", VersionForHelp(), lang);
							case Global.HelpTypes.Custom:
								return Global.HelpURL + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
							default:
								return helpUrl + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
						}
					}

					// Send to User Help
					switch (Global.HelpType_U)
					{
						case Global.HelpTypes.Full:
							return helpUrl + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Specialized:
							return helpUrl + string.Format("?p=_USR&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
						default:
							return helpUrl + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
					}
				}
			}
			else
			{
				// Send to Domain Help
				if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin)
				{
					// Without an admin session, the same domain-admin and user rules as above
					// decide the section.
					switch (Global.HelpType_DA)
					{
						case Global.HelpTypes.Full:
							return helpUrl + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Specialized:
							return helpUrl + string.Format("?p=_DA&v={0}{1}", VersionForHelp(), lang);
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
						default:
							return helpUrl + string.Format("?p=DA&v={0}{1}", VersionForHelp(), lang);
					}
				}

				// Send to User Help
				switch (Global.HelpType_U)
				{
					case Global.HelpTypes.Full:
						return helpUrl + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
					case Global.HelpTypes.Specialized:
						return helpUrl + string.Format("?p=_USR&v={0}{1}", VersionForHelp(), lang);
					case Global.HelpTypes.Custom:
						return Global.HelpURL + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
					default:
						return helpUrl + string.Format("?p=USR&v={0}{1}", VersionForHelp(), lang);
				}
			}
		}

		public static string VersionForHelp()
		{
			// The three-part assembly version (major.minor.build) is what gets sent as the v
			// parameter.
			return System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
		}
	}
}
