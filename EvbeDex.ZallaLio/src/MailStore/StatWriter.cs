#region Using Directives
using System;
using System.IO;
#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Provides functionality for writing statistics data.
	/// </summary>
	public class StatWriter
	{
		// Always keep track of the StatData that has been gathered since the
		// last write so that a read doesn't need to be performed prior to every
		// write.
		private StatData traffic;
		/// <summary>
		/// This starts at construction time, so the current hour's totals loaded in the constructor
		/// belong to this hour.
		/// </summary>
		private DateTime lastWriteDate = DateTime.Now;
		private string directory = string.Empty;
		private StatHeader currentHeader = new StatHeader();
		private StatisticDataType[] defaultTypes = { StatisticDataType.BytesReceived, StatisticDataType.BytesSent, StatisticDataType.MessagesReceived, StatisticDataType.MessagesSent };
		/// <summary>
		/// This lock serializes file writes within this instance only. It does not guard the
		/// in-memory traffic counters or writes from other processes.
		/// </summary>
		private object statLockObj = new object();

		/// <summary>
		/// Intializes a new instance of <see cref="StatWriter"/>.
		/// </summary>
		/// <param name="directory">The directory where the stat files are being stored.</param>
		public StatWriter(string directory)
		{
			string filePath;
			FileStream fs = null;
			BinaryReader binReader = null;

			// Create the necessary directory if it doesn't already exist
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			this.directory = directory.EndsWith("\\") ? directory : directory + "\\";

			// Get the file path of the current file
			filePath = this.GetFilePath(DateTime.Now);

			// First see if we need to create the file
			if (!File.Exists(filePath))
			{
				// CreateNewStatFile writes a header with no blocks. The first write then adds the
				// blocks it needs through AddStatItem.
				this.CreateNewStatFile(filePath);

				// Create an empty stat data
				this.traffic = new StatData();
				return;
			}

			// The file exists, therefore we need to read in the data that we must always keep
			// track of; we don't want to read from the file on every write.
			try
			{
				fs = File.Open(filePath, FileMode.Open);
				binReader = new BinaryReader(fs);
				this.currentHeader.Load(binReader);
			}
			finally
			{
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}

			// Read in from the file the current hour's values
			this.traffic = this.Read(this.lastWriteDate);
		}

		/// <summary>
		/// Gets the <see cref="StatData"/> for the current <see cref="DateTime"/>.
		/// </summary>
		public StatData Traffic { get { return this.traffic; } }

		/// <summary>
		/// Used to indicate that a message has been received.
		/// </summary>
		/// <param name="size">The size (in bytes) of the message.</param>
		public void MessageReceived(int size)
		{
			// Check to see if this is the first add in the hour
			if (this.lastWriteDate.Hour != DateTime.Now.Hour
				|| this.lastWriteDate.Day != DateTime.Now.Day
				|| this.lastWriteDate.Month != DateTime.Now.Month
				|| this.lastWriteDate.Year != DateTime.Now.Year)
			{
				// Reset the totals
				this.traffic.Reset();
				// The in-memory totals cover only the current hour. When the hour changes they are
				// zeroed, so each cell holds that hour's own count.
				this.lastWriteDate = DateTime.Now;
			}

			this.traffic.bytesReceived += size;
			this.traffic.messagesReceived++;
			// This writes the full running total for the hour over the cell, not an increment.
			this.WriteReceived();
		}

		/// <summary>
		/// Used to indicate that messages have been received.
		/// </summary>
		/// <param name="messagesReceived">The number of messages received.</param>
		/// <param name="bytesReceived">The number of bytes (combined) of all messages received.</param>
		public void MessagesReceived(long bytesReceived, int messagesReceived)
		{
			// Check to see if this is the first add in the hour
			if (this.lastWriteDate.Hour != DateTime.Now.Hour
				|| this.lastWriteDate.Day != DateTime.Now.Day
				|| this.lastWriteDate.Month != DateTime.Now.Month
				|| this.lastWriteDate.Year != DateTime.Now.Year)
			{
				// Reset the totals
				this.traffic.Reset();
				this.lastWriteDate = DateTime.Now;
			}

			this.traffic.bytesReceived += bytesReceived;
			this.traffic.messagesReceived += messagesReceived;
			this.WriteReceived();

		}

		/// <summary>
		/// Used to indicate that a message has been sent.
		/// </summary>
		/// <param name="size">The size (in bytes) of the message.</param>
		public void MessageSent(int size)
		{
			// Check to see if this is the first attempt at adding in the hour
			if (this.lastWriteDate.Hour != DateTime.Now.Hour
				|| this.lastWriteDate.Day != DateTime.Now.Day
				|| this.lastWriteDate.Month != DateTime.Now.Month
				|| this.lastWriteDate.Year != DateTime.Now.Year)
			{
				// Reset the totals
				this.traffic.Reset();
				this.lastWriteDate = DateTime.Now;
			}

			this.traffic.bytesSent += size;
			this.traffic.messagesSent++;
			this.WriteSent();
		}

		/// <summary>
		/// Used to indicate that a message has been sent.
		/// </summary>
		/// <param name="messagesSent">The number of messages sent.</param>
		/// <param name="bytesSent">The number of bytes (combined) of all messages sent.</param>
		public void MessagesSent(long bytesSent, int messagesSent)
		{
			// Check to see if this is the first attempt at adding in the hour
			if (this.lastWriteDate.Hour != DateTime.Now.Hour
				|| this.lastWriteDate.Day != DateTime.Now.Day
				|| this.lastWriteDate.Month != DateTime.Now.Month
				|| this.lastWriteDate.Year != DateTime.Now.Year)
			{
				// Reset the totals
				this.traffic.Reset();
				this.lastWriteDate = DateTime.Now;
			}

			this.traffic.bytesSent += bytesSent;
			this.traffic.messagesSent += messagesSent;
			this.WriteSent();
		}


		/// <summary>
		/// Just used for debugging
		/// </summary>
		public void WriteTest()
		{
			DateTime date = DateTime.Parse("2/1/2003 00:03");
			string filePath = this.GetFilePath(date);


			int bytesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesReceived);
			int messagesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesReceived);

			if (!File.Exists(filePath))
			{
				if (!this.CreateNewStatFile(filePath))
				{
					throw new Exception("Failed to create stat file '" + filePath + "'");
				}
			}
			FileStream fs = null;
			BinaryWriter binWriter = null;
			try
			{
				fs = File.OpenWrite(filePath);
				binWriter = new BinaryWriter(fs);

				// do some dummy writes
				while (date.Month == 2)
				{
					// Bytes
					bytesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesReceived);
					binWriter.Seek(bytesReceived, SeekOrigin.Begin);
					binWriter.Write((Int64)1000);

					// Bytes
					bytesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesSent);
					binWriter.Seek(bytesReceived, SeekOrigin.Begin);
					binWriter.Write((Int64)500);

					// Messages
					messagesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesReceived);
					binWriter.Seek(messagesReceived, SeekOrigin.Begin);
					binWriter.Write((Int64)date.Day);

					// Messages
					messagesReceived = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesSent);
					binWriter.Seek(messagesReceived, SeekOrigin.Begin);
					binWriter.Write((Int64)(29 - date.Day));

					date = date.AddHours(1);
				}
			}
			finally
			{
				if(binWriter != null)
					binWriter.Close();
				else if(fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Adds a block for the specified statistic type to the current stat file
		/// if it is not already present.
		/// </summary>
		public void AddStatItem(StatisticDataType statType)
		{
			int blockSize;
			string filePath;
			FileStream fs = null;
			BinaryWriter binWriter = null;

			// If the stat type already exists, we don't need to do anything
			foreach (StatItem item in this.currentHeader.Items)
			{
				// This check runs against the in-memory header and outside the lock.
				if (statType == item.Type)
				{
					return;
				}
			}

			lock (this.statLockObj)
			{

				try
				{

					// Get the file path
					filePath = this.GetFilePath(DateTime.Now);

					// Make sure the file exists
					if (!File.Exists(filePath))
					{
						// If the month's file does not exist yet, no block is added. The caller's
						// positions then stay -1.
						return;
					}

					fs = File.Open(filePath, FileMode.Open);
					binWriter = new BinaryWriter(fs);

					// Go to the end of the file
					int position = this.currentHeader.GetNextBlockStart();
					blockSize = StatHeader.GetBlockSize(statType);
					binWriter.Seek(position, SeekOrigin.Begin);

					// Write a bunch of nonsense to the stat file to expand it
					for (int x = 0; x < blockSize; x++)
					{
						binWriter.Write((byte)0);
					}

					// Now update the header
					this.currentHeader.AddItem(statType);

					// And write it out
					this.currentHeader.Write(binWriter);
				}
				finally
				{
					if(binWriter != null)
						binWriter.Close();
					else if(fs != null)
						fs.Close();
				}
			}
		}

		private void WriteReceived()
		{
			DateTime date = DateTime.Now;
			string filePath = this.GetFilePath(date);
			lock (this.statLockObj)
			{
				// Create the month's file first so positions come from its header
				if (!File.Exists(filePath) && !this.CreateNewStatFile(filePath))
				{
					throw new Exception("Failed to create stat file '" + filePath + "'");
				}
			}
			int statPositionBytes = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesReceived);
			int statPositionMessages = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesReceived);

			// Bytes and messages blocks are always added as a pair, so a missing bytes block is
			// taken to mean the messages block is missing too.
			if (statPositionBytes == -1)
			{
				this.AddStatItem(StatisticDataType.BytesReceived);
				this.AddStatItem(StatisticDataType.MessagesReceived);
				statPositionBytes = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesReceived);
				statPositionMessages = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesReceived);
			}

			lock (this.statLockObj)
			{
				// If the file doesn't exist, make it
				if (!File.Exists(filePath))
				{
					if (!this.CreateNewStatFile(filePath))
					{
						throw new Exception("Failed to create stat file '" + filePath + "'");
					}
				}

				// Write it to the file!
				FileStream fs = null;
				BinaryWriter binWriter = null;
				try
				{
					// OpenWrite does not truncate, so only the two 8-byte cells sought below
					// change.
					fs = File.OpenWrite(filePath);
					binWriter = new BinaryWriter(fs);

					binWriter.Seek(statPositionBytes, SeekOrigin.Begin);
					binWriter.Write((Int64)this.traffic.bytesReceived);
					binWriter.Seek(statPositionMessages, SeekOrigin.Begin);
					binWriter.Write((Int64)this.traffic.messagesReceived);
				}
				finally
				{
					if(binWriter != null)
						binWriter.Close();
					else if(fs != null)
						fs.Close();
				}
			}
		}

		private void WriteSent()
		{
			DateTime date = DateTime.Now;
			string filePath = this.GetFilePath(date);
			lock (this.statLockObj)
			{
				// Create the month's file first so positions come from its header
				if (!File.Exists(filePath) && !this.CreateNewStatFile(filePath))
				{
					throw new Exception("Failed to create stat file '" + filePath + "'");
				}
			}
			int statPositionBytes = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesSent);
			int statPositionMessages = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesSent);

			if (statPositionBytes == -1)
			{
				this.AddStatItem(StatisticDataType.BytesSent);
				this.AddStatItem(StatisticDataType.MessagesSent);
				statPositionBytes = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesSent);
				statPositionMessages = this.GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesSent);
			}

			lock (this.statLockObj)
			{
				// If the file doesn't exist, make it
				if (!File.Exists(filePath))
				{
					if (!this.CreateNewStatFile(filePath))
					{
						throw new Exception("Failed to create stat file '" + filePath + "'");
					}
				}

				// Write it to the file!
				FileStream fs = null;
				BinaryWriter binWriter = null;
				try
				{
					fs = File.OpenWrite(filePath);
					binWriter = new BinaryWriter(fs);

					binWriter.Seek(statPositionBytes, SeekOrigin.Begin);
					binWriter.Write((Int64)this.traffic.bytesSent);
					binWriter.Seek(statPositionMessages, SeekOrigin.Begin);
					binWriter.Write((Int64)this.traffic.messagesSent);
				}
				finally
				{
					if(binWriter != null)
						binWriter.Close();
					else if(fs != null)
						fs.Close();
				}
			}
		}

		/// <summary>
		/// Reads the statistics from the specified <see cref="DateTime"/>.
		/// </summary>
		/// <param name="date">The date to read the statistics from.</param>
		/// <returns>The requested statistics.</returns>
		public StatData Read(DateTime date)
		{
			StatData ret = new StatData();
			string filePath = this.GetFilePath(date);

			// The file doesn't exist so return an empty StatData
			if (date > DateTime.Now)
				return ret;
			if (!File.Exists(filePath))
				return ret;

			// Try to read in all the statistics
			StatHeader header = this.LoadHeader(filePath);
			int pos = this.GetFilePosition(header, date.Day, date.Hour, StatisticDataType.BytesReceived);
			// Zero or -1 means the type has no block. A real block can never start at 0 because
			// the header comes first.
			if (pos > 0)
			{
				ret.bytesReceived = this.Read(pos, filePath);
			}

			pos = this.GetFilePosition(header, date.Day, date.Hour, StatisticDataType.BytesSent);
			if (pos > 0)
			{
				ret.bytesSent = this.Read(pos, filePath);
			}

			pos = this.GetFilePosition(header, date.Day, date.Hour, StatisticDataType.MessagesReceived);
			if (pos > 0)
			{
				ret.messagesReceived = this.Read(pos, filePath);
			}

			pos = this.GetFilePosition(header, date.Day, date.Hour, StatisticDataType.MessagesSent);
			if (pos > 0)
			{
				ret.messagesSent = this.Read(pos, filePath);
			}


			return ret;
		}

		/// <summary>
		/// The file is opened once per value, so a full Read opens it up to four times.
		/// </summary>
		private long Read(int position, string filePath)
		{
			long ret = 0;
			FileStream fs = null;
			BinaryReader binReader = null;
			try
			{
				fs = File.OpenRead(filePath);
				binReader = new BinaryReader(fs);
				binReader.BaseStream.Seek(position, SeekOrigin.Begin);
				ret = binReader.ReadInt64();
			}
			finally
			{
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}

			return ret;
		}


		private string GetFilePath(DateTime date)
		{
			// For example, March 2004 gives "200403.stat", the same name StatReader builds.
			return string.Format("{0}{1}.stat", this.directory, date.ToString("yyyyMM"));
		}

		private int GetFilePosition(int day, int hour, StatisticDataType statData)
		{
			// Offset into the specified column in the file
			int initPosition = this.currentHeader.GetBlockStart(statData);
			if (initPosition == -1)
			{
				// Stat Type not enabled.
				return -1;
			}

			// Specified hour offset into the specified day
			int hourOffset = (hour * sizeof(Int64));

			// Specified day offset into the block
			int dayOffset = (day - 1) * 24 * sizeof(Int64);

			return initPosition + dayOffset + hourOffset;
		}

		private bool CreateNewStatFile(string filePath)
		{
			return this.CreateNewStatFile(filePath, new StatisticDataType[0]);
		}

		private StatHeader LoadHeader(string filePath)
		{
			StatHeader header = new StatHeader();
			FileStream fs = null;
			BinaryReader binReader = null;
			try
			{
				fs = File.OpenRead(filePath);
				binReader = new BinaryReader(fs);
				header.Load(binReader);
			}
			finally
			{
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}
			return header;
		}

		private int GetFilePosition(StatHeader header, int day, int hour, StatisticDataType statData)
		{
			int initPosition = header.GetBlockStart(statData);
			if (initPosition == -1)
			{
				return -1;
			}
			return initPosition + (day - 1) * 24 * sizeof(Int64) + hour * sizeof(Int64);
		}
		
		private bool CreateNewStatFile(string filePath, StatisticDataType[] typeArr)
		{
			FileStream fs = null;
			BinaryWriter binWriter = null;
			bool success = true;
			// The in-memory header is replaced, so after a new month's file is created, positions
			// come from the empty header until blocks are added again.
			this.currentHeader = new StatHeader();
			
			try
			{
				fs = File.Create(filePath);
				binWriter = new BinaryWriter(fs);

				// Put some empty bytes where the StatHeader goes, and
				// to fill up all the known space.
				for (int x = 0; x < StatHeader.headerSize; x++)
				{
					binWriter.Write((byte)0);
				}


				// Now write out the specified type of header stuffs

				// Loop through all the specified types and write them out
				for (int x = 0; x < typeArr.Length; x++)
				{
					this.currentHeader.AddItem(typeArr[x]);

					// Write a bunch of nonsense to the stat file to expand it
					int blockSize = StatHeader.GetBlockSize(typeArr[x]);
					for (int y = 0; y < blockSize; y++)
					{
						binWriter.Write((byte)0);
					}
				}

				// The header is written last. It seeks back to offset 0, so the count and items
				// overwrite the zeros written above.
				this.currentHeader.Write(binWriter);
			}
			catch
			{
				// Any failure while creating the file is reported only through the false return.
				success = false;
			}
			finally
			{
				if(binWriter != null)
					binWriter.Close();
				else if(fs != null)
					fs.Close();
			}

			return success;
		}
	}
}
