/********************************************************************
 * Header file format definition (metadata):
 * [--2 bytes : number of blocks types (1-n)--]
   [--2 bytes : type 1--]
   [--4 bytes : offset from file start to type 1 block--]
   [--2 bytes : type 2--]
   [--4 bytes : offset from file start to type 2 block--]
   [--more types and offsets--]
 ********************************************************************/
using System;
using System.Collections;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Keeps track of the types of blocks that are in the stat file
	/// and the offset in the file to each block.
	/// </summary>
	public class StatHeader
	{
		/// <summary>
		/// This includes 2 byte int for number of item types (100 items max)
		/// and 6 byte (short[2 bytes], int[4 bytes]) for each of those
		/// types with 2 bytes representing the type and 4 bytes representing
		/// the offset of the beginning of that block.
		/// </summary>
		public const int headerSize = (100 * 6) + 2;
		/// <summary>
		/// Indexed by the numeric value of StatisticDataType, so index 0 stays as a zero-size slot.
		/// Each data block holds 31 days by 24 hours by 8 bytes, which is 5952 bytes, so short
		/// months leave their trailing days unused.
		/// </summary>
		private static int[] blockSizes = { 0, 31 * 24 * 8, 31 * 24 * 8, 31 * 24 * 8, 31 * 24 * 8 };
		private ArrayList items = new ArrayList();
		
		/// <summary>
		/// The <see cref="ArrayList"/> of items in the header file.
		/// </summary>
		public ArrayList Items { get { return items; } }

		/// <summary>
		/// Adds a new item of the specified <see cref="StatisticDataType"/>.
		/// </summary>
		/// <param name="statType">The <see cref="StatisticDataType"/> for the new item.</param>
		public void AddItem(StatisticDataType statType)
		{
			// New blocks are always laid end to end after the last recorded one, so the order of
			// items is also the physical order of blocks in the file.
			int offset = this.GetNextBlockStart();
			this.items.Add(new StatItem(statType, offset));
		}

		/// <summary>
		/// Gets the offset to the beginning of the specified type's data block.
		/// </summary>
		/// <param name="statType">The file type.</param>
		/// <returns>The offset to the beginning of the specified type's data block.</returns>
		public int GetBlockStart(StatisticDataType statType)
		{
			// Stays at -1 when the type has no block; callers treat -1 as "type not enabled". If a
			// type appears more than once, the last match wins.
			int statPosition = -1;
			foreach(StatItem item in this.items)
			{
				if(statType == item.Type)
				{
					statPosition = item.Offset;
				}
			}

			return statPosition;
		}

		/// <summary>
		/// Determines where the next block starts in the file.
		/// </summary>
		/// <returns>The offset to the beginning of the next block.</returns>
		public int GetNextBlockStart()
		{
			// With no items, the first block starts right after the fixed 602-byte header,
			// whatever the number of items recorded.
			int ret = StatHeader.headerSize;

			if(this.items.Count > 0)
			{
				StatItem lastItem = (StatItem)this.items[this.items.Count - 1];
				// This relies on the last item in the list having the highest offset, which holds
				// because AddItem only appends.
				ret = lastItem.Offset + StatHeader.GetBlockSize(lastItem.Type);
			}

			return ret;
		}

		/// <summary>
		/// Loads the header information from a file.
		/// </summary>
		/// <param name="filePath">The path to the file from which to load the header information.</param>
		public void Load(string filePath)
		{
			FileStream fs = null;
			BinaryReader binReader = null;
			try
			{
				fs = File.Open(filePath, FileMode.Open);
				binReader = new BinaryReader(fs);
				this.Load(binReader);
			}
			finally
			{
				// Closing the reader also closes the underlying stream, so the stream is closed
				// directly only when the reader was never created.
				if(binReader != null)
					binReader.Close();
				else if(fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Loads the header information from a <see cref="BinaryReader"/>.
		/// </summary>
		/// <param name="binReader"></param>
		public void Load(BinaryReader binReader)
		{
			int type = -1;
			int offset = 0;

			// Go to beginning of file.
			binReader.BaseStream.Seek(0, SeekOrigin.Begin);

			// Clear the array list.
			this.items.Clear();

			// Get the number of header file items.
			int headerItemCount = binReader.ReadInt16();

			// Loop through the header items and load each.
			for(int x = 0; x < headerItemCount; x++)
			{
				type = binReader.ReadInt16();
				offset = binReader.ReadInt32();
				// Type 0 has a zero block size and no meaning as a statistic, so a zero here is
				// taken as a corrupt header.
				if (type == 0)
				{
					throw new Exception("Bad stat file header. Item type does not exist.");
				}
				this.items.Add(new StatItem((StatisticDataType)type, offset));
			}
		}

		/// <summary>
		/// Writes the <see cref="StatHeader"/> to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		/// <param name="binWriter">The <see cref="BinaryWriter"/> where to write the header.</param>
		public void Write(BinaryWriter binWriter)
		{
			// Go to beginning of file.
			binWriter.BaseStream.Seek(0, SeekOrigin.Begin);

			// Write out the StatHeader items count.
			binWriter.Write((Int16)this.items.Count);

			// Loop through the stat items and write each.
			foreach(StatItem item in this.items)
			{
				binWriter.Write((Int16)item.Type);
				binWriter.Write(item.Offset);
			}
		}

		/// <summary>
		/// Determines the block size that is used to record the stats for the specified type.
		/// </summary>
		/// <param name="statType">The type of stat for which to determine the block size.</param>
		/// <returns>The block size used to record the stats for the specified type.</returns>
		public static int GetBlockSize(StatisticDataType statType)
		{
			// Throws IndexOutOfRangeException for a type value outside the table.
			return StatHeader.blockSizes[(int)statType];
		}
	}
}
