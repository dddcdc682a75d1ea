#region Using Directives
using System;
using System.IO;
using System.Text;
#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Provides functionality to read from a statistics (*.stat) file.
	/// </summary>
	public class StatReader
	{
		private int year;
		private int month;
		private StatHeader header;
		private string filePath;
		private string directory;

		/// <summary>
		/// Intializes a new instance of <see cref="StatReader"/>.
		/// </summary>
		/// <param name="directory">The directory where the stat files are stored.</param>
		/// <param name="year">The year for which to load the stats. (Example: 2004)</param>
		/// <param name="month">The month for which to load the stats. (January = 1)</param>
		public StatReader(string directory, int year, int month)
		{
			// The constructor throws if the month's file is missing, because the header is loaded
			// here. ReadRange relies on that throw to skip absent months.
			DateTime now = DateTime.Now;

			// Check parameters
			if (year <= 2001 || year > now.Year || month < 1 || month > 12)
				throw new Exception("Year or month fields are out of bounds. 2001 <= year <= current year. 1 <= month <= 12.");

			// Set local variables
			this.year = year;
			this.month = month;
			// The file name matches StatWriter.GetFilePath; for example year 2004 and month 3 give
			// "200403.stat".
			this.directory = directory.EndsWith("\\") ? directory : directory + "\\";
			this.filePath = string.Format("{0}{1}{2:00}.stat", this.directory, year, month);

			// Load header
			this.header = new StatHeader();
			this.header.Load(this.filePath);
		}
		
		/// <summary>
		/// Builds useful string for debugging.
		/// </summary>
		/// <returns>Useful string for debugging.</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			FileStream fs = null;
			BinaryReader binReader = null;

			// If the file does not exist, return the appropriate string.
			if(!File.Exists(this.filePath))
				return "File does not exist";

			try
			{
				fs = File.Open(this.filePath, FileMode.Open);
				binReader = new BinaryReader(fs);

				// first add the header
				s.Append("***** HEADER *****\r\n\r\n");
				s.AppendFormat("{0} items\r\n", binReader.ReadInt16());
				// This dumps all 100 header slots, including unused ones, so the read stays
				// aligned with the fixed header size.
				int i;
				for(i = 0; i < 100; i++)
				{
					if ((i % 10) == 0)
					{
						s.Append("\r\n");
					}
					s.AppendFormat("[{0,-2},{1,-7}]  ", binReader.ReadInt16(), binReader.ReadInt32());
				}
				s.Append("\r\n\r\n");

				// Seek the beginning of the actual data
				binReader.BaseStream.Seek(StatHeader.headerSize, SeekOrigin.Begin);

				// Loop through the items and add the data to the string
				foreach(StatItem item in this.header.Items)
				{
					s.AppendFormat("***** {0} *****\r\n\r\n", item.Type.ToString());
					// This walks each block in item order from the end of the header. It assumes
					// the blocks are contiguous, which holds for files built by
					// StatHeader.AddItem.
					for(i = 1; i <= 31; i++)
					{
						for(int j = 0; j < 24; j++)
						{
							s.AppendFormat(" {0,-7}", binReader.ReadInt64());
						}
						s.Append("\r\n");
					}
					s.Append("\r\n");
				}
			}
			finally
			{
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}

			return s.ToString();
		}

		/// <summary>
		/// Reads all statistics between the specified <see cref="DateTime"/>s.
		/// </summary>
		/// <param name="dateStart"><see cref="DateTime"/> start. (Earliest time)</param>
		/// <param name="dateEnd"><see cref="DateTime"/> end. (Latest time)</param>
		/// <returns>All statistics between the <see cref="DateTime"/>s.</returns>
		public StatData Read(DateTime dateStart, DateTime dateEnd)
		{
			// Both dates must lie in the month this reader was opened for. Ranges across several
			// months go through ReadRange.
			if (dateStart > dateEnd)
				throw new Exception("The dateStart parameter must be earlier then the dateEnd parameter.");
			if (dateStart.Year != this.year || dateStart.Month != this.month || dateEnd.Year != this.year || dateEnd.Month != this.month)
				throw new Exception("A date parameter is outside the search range.");

			return Read(dateStart.Day, dateStart.Hour, dateEnd.Day, dateEnd.Hour);
		}

		/// <summary>
		/// Reads the statistics between the specified day & hour interval.
		/// </summary>
		/// <param name="dayStart">The starting day (day = 2:08:00 has day = 2)</param>
		/// <param name="hourStart">The starting hour (day = 2:08:00 has hour = 8)</param>
		/// <param name="dayEnd">The ending day</param>
		/// <param name="hourEnd">The ending hour</param>
		/// <returns>The requested statistics.</returns>
		public StatData Read(int dayStart, int hourStart, int dayEnd, int hourEnd)
		{
			StatData total = new StatData();
			StatData data;
			int curDay;
			int curHour;
			int statPosition;
			BinaryReader binReader = null;
			FileStream fs = null;

			// Check parameters
			if (dayStart > dayEnd || (dayStart == dayEnd && hourStart > hourEnd))
				throw new Exception("The start day/hour parameters must be earlier then the end day/hour parameters.");


			// This loop will be run once for every value between the given times

			curDay = dayStart;
			// The range includes both ends. For example day 2 hour 22 through day 3 hour 1 visits
			// four hours: 2/22, 2/23, 3/0 and 3/1.
			curHour = hourStart;
			try
			{
				// The file is opened read-only with FileShare.Read, so the header loaded in the
				// constructor may be older than the file if a writer has added blocks since.
				fs = File.Open(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				binReader = new BinaryReader(fs);
				while (curDay < dayEnd || (curDay == dayEnd && curHour <= hourEnd))
				{
					data = new StatData();

					// Receiving Bytes
					statPosition = this.GetFilePosition(curDay, curHour, StatisticDataType.BytesReceived);
					// A type with no block is left at zero in this hour's data instead of failing.
					if (statPosition != -1)
					{
						binReader.BaseStream.Seek(statPosition, SeekOrigin.Begin);
						data.bytesReceived = binReader.ReadInt64();
					}

					// Sending bytes
					statPosition = this.GetFilePosition(curDay, curHour, StatisticDataType.BytesSent);
					if (statPosition != -1)
					{
						binReader.BaseStream.Seek(statPosition, SeekOrigin.Begin);
						data.bytesSent = binReader.ReadInt64();
					}

					// Messages received
					statPosition = this.GetFilePosition(curDay, curHour, StatisticDataType.MessagesReceived);
					if (statPosition != -1)
					{
						binReader.BaseStream.Seek(statPosition, SeekOrigin.Begin);
						data.messagesReceived = binReader.ReadInt64();
					}

					// Messages sent
					statPosition = this.GetFilePosition(curDay, curHour, StatisticDataType.MessagesSent);
					if (statPosition != -1)
					{
						binReader.BaseStream.Seek(statPosition, SeekOrigin.Begin);
						data.messagesSent = binReader.ReadInt64();
					}

					// Add the hour's values to the total
					total += data;

					// Increment the hour/day
					if (++curHour > 23)
					{
						curHour = 0;
						curDay++;
					}
				}
			}
			finally
			{
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}
			return total;
		}

		private int GetFilePosition(int day, int hour, StatisticDataType statData)
		{
			int initPosition = this.header.GetBlockStart(statData);
			if (initPosition == -1)
			{
				// Stat type not enabled.
				return -1;
			}
			
			// Offset of a cell is block start plus ((day - 1) * 24 + hour) * 8. For example day 2
			// hour 3 gives (24 + 3) * 8 = 216 bytes into the block.
			int hourOffset = (hour * sizeof(Int64));
			int dayOffset = (day - 1) * 24 * sizeof(Int64);

			return initPosition + dayOffset + hourOffset;
		}

		/// <summary>
		/// Builds and returns a <see cref="StatData"/> for the specified <see cref="DateTime"/> range
		/// from data that is contained within the statistics files in the specified directory.
		/// </summary>
		/// <param name="directory">The directory containing the statistics files.</param>
		/// <param name="dateStart"><see cref="DateTime"/> start. (Earliest time)</param>
		/// <param name="dateEnd"><see cref="DateTime"/> end. (Latest time)</param>
		/// <returns>The <see cref="StatData"/> type containing the summed data from the specified range.</returns>
		public static StatData ReadRange(string directory, DateTime dateStart, DateTime dateEnd)
		{
			StatData ret = new StatData();
			StatData tempData = new StatData();
			StatReader sr;

			// Check for valid parameters
			if (dateStart > dateEnd)
				throw new Exception("dateStart parameter must be earlier then dateEnd parameter.");

			// If they're requesting all within this month
			if (dateStart.Year == dateEnd.Year && dateStart.Month == dateEnd.Month)
			{
				// Any failure, such as a missing file or an out-of-range year, is swallowed and
				// leaves the total at zero.
				try
				{
					sr = new StatReader(directory, dateStart.Year, dateStart.Month);
					ret = sr.Read(dateStart, dateEnd);
				}
				catch{}
			}
				// Otherwise they're requesting more then one month
			else
			{
				// This model always starts with the dateStart

				DateTime curDate = dateStart;

				// The loop steps one month at a time from dateStart. It exits only through the
				// branch for the month of dateEnd, and failures in a month are swallowed so that
				// month counts as zero.
				while (true)
				{
					DateTime date;

					// If on the first month, this will be a partial month
					if (curDate == dateStart)
					{
						try
						{
							sr = new StatReader(directory, dateStart.Year, dateStart.Month);
							date = StatReader.GetMonthEnd(dateStart);
							tempData = sr.Read(dateStart, date);
							ret += tempData;
						}
						catch{}
					}
					else
					{
						// If on a middle month, this will be a whole month to get all data
						if (curDate.Year < dateEnd.Year || (curDate.Year == dateEnd.Year && curDate.Month < dateEnd.Month))
						{
							try
							{
								sr = new StatReader(directory, curDate.Year, curDate.Month);
								date = StatReader.GetMonthStart(curDate);
								DateTime tempDate = StatReader.GetMonthEnd(curDate);
								tempData = sr.Read(date, tempDate);
								ret += tempData;
							}
							catch{}
						}
						// Otherwise we are on the end date and the data will only retrieved until the dateEnd
						else
						{
							try
							{
								sr = new StatReader(directory, dateEnd.Year, dateEnd.Month);
								date = StatReader.GetMonthStart(dateEnd);
								tempData = sr.Read(date, dateEnd);
								ret += tempData;
							}
							catch{}
							break;
						}
					}
					// AddMonths clamps the day; for example Jan 31 becomes Feb 28 or 29. Only year
					// and month are used after the first pass, so the clamping does not matter.
					curDate = curDate.AddMonths(1);
				}
			}
			return ret;
		}

		private static DateTime GetMonthEnd(DateTime date)
		{
			// Only the day and hour 23 matter to Read; the minutes and seconds have no effect.
			return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59, 59);
		}

		private static DateTime GetMonthStart(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}
	}
}
