using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using EvbeDex.Common;
using EvbeDex.Standards;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	//--------------------------------------------------------------------------------------------------------------------------------------------------------
	/// <summary>
	/// GroupFile provides access to a group of files that otherwise would have been
	/// separate files.
	/// </summary>
	public class GroupFile
	{
		//----------------------------------------------------------------------------------------------------------------------------------------------------
		#region Properties and Data Members
		private static char[] trimChars = {'\r', '\n'};
		//file version properties & data
		private string filePath = "";
		private string directory = "";
		private DateTime date = DateTime.MinValue;
		
		//file length
		private long size = 0;

		//Offsets & Item Info
		private long currentBlockOffset = 0;
		private GroupFileItem[] items = null;
		private int nextBlockIndex = 0;	//next open index in the current GroupFileBlock
		private int nextItemIndex = 0;	//next open index in the items array

		//Lock Obj
		private object fileLockObj = new object();
		private long nextLockCheck = -1;

		//CACHES
		private static Hashtable htHashKeys = new Hashtable(3650);
		private const string fmtHashKey = "{0}_{1}_{2}";

		/// <summary>
		/// Gets the items that this group file contains.
		/// </summary>
		public GroupFileItem[] Items
		{
			get
			{
				// Items are loaded on first access.
				if (items == null)
					Load();
				return items;
			}
		}

		/// <summary>
		/// Gets the size of the actual group file on disk.
		/// </summary>
		public long Size
		{
			get{return size;}
		}

		/// <summary>
		/// Gets the date of the group file.
		/// </summary>
		public DateTime Date
		{
			get { return date; }
		}

		#endregion
		//----------------------------------------------------------------------------------------------------------------------------------------------------
		#region Create File Instances
		/// <summary>
		/// Creates an instance of a new group file class bsaed on the properties of existing file versions.
		/// </summary>
		public GroupFile(string directory, DateTime date)
		{
			// File names come from GetHashKey, so each date maps to a single .grp file in the
			// directory.
			string fileName = GroupFile.GetHashKey(date) + ".grp";

			this.directory = directory;
			this.date = date;

			filePath = Path.Combine(directory, fileName);
		}

		/// <summary>
		/// Creates an instance of a new group file class based on path information.
		/// If the file is not found, it is assumed that the file is still being generated
		/// and item properties will be assigned on the fly.
		/// </summary>
		public GroupFile(string filePath)
		{
			this.filePath = filePath;
			this.directory = System.IO.Path.GetDirectoryName( filePath );
			this.date = GetDateFromFilePath( filePath );
		}
		#endregion
		//----------------------------------------------------------------------------------------------------------------------------------------------------
		#region Methods
		/// <summary>
		/// Gets the key of the grouping.
		/// </summary>
		public string GetHashKey()
		{
			return GroupFile.GetHashKey( date );
		}

		/// <summary>
		/// Adds an item to the group file.
		/// </summary>
		public bool Add(string emailFilePath, uint uid, bool wait)
		{
			string str = "";
			int size;
			return AddMessage(emailFilePath, uid, wait, ref str, out size);
		}

		/// <summary>
		/// Adds an item to the group file.
		/// </summary>
		public bool Add(string emailFilePath, uint uid, bool wait, ref string headerText, out int size)
		{
			return AddMessage(emailFilePath, uid, wait, ref headerText, out size);
		}


		/// <summary>
		/// Adds the a file from the specified path to it's group file with
		/// a particular UID
		/// </summary>
		private bool AddMessage(string emailFilePath, uint uid, bool wait, ref string headerText, out int size)
		{
			size = 0;
			long	endOffset;
			long	startOffset;
			byte[]	buffer = new byte[8192];
			bool	aquiredBlock = false;

			if (items == null)
				Load();

			try
			{
				if (wait)
				{
					Monitor.Enter(this.fileLockObj);
					aquiredBlock = true;
				}
				else
				{
					// After a failed TryEnter, later non-waiting calls return false straight away
					// for two seconds without touching the lock, so busy callers do not keep
					// contending for it.
					const int TWO_SECONDS_INTO_FUTURE = 2;
				
					//try to get the lock but don't wait

					if (nextLockCheck != -1)
					{
						// nextLockCheck is in UTC ticks; -1 means no back-off is pending.
						if (nextLockCheck > DateTime.UtcNow.Ticks)
							return false;
					}

					if (!Monitor.TryEnter(this.fileLockObj))
					{
						this.nextLockCheck = DateTime.UtcNow.AddSeconds(TWO_SECONDS_INTO_FUTURE).Ticks;
						return false;
					}
				}
				
				aquiredBlock = true;
				
				try
				{
					using (BufferedStream 	bs = new BufferedStream(new FileStream(emailFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
					using (BinaryReader 	br = new BinaryReader(bs))
					using (BinaryWriter 	bw = new BinaryWriter(File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)))
					{
						// A zero-length file has no index yet, so the in-memory state is reset;
						// AddHeaderItemAlreadyLocked then sees an empty items array and writes the
						// first block at offset 0.
						if (bw.BaseStream.Length == 0)
							Initialize();

						// Reserves the next 12-byte index slot (4-byte uid plus 8-byte offset) and
						// returns the current file end, where this message's bytes will begin.
						startOffset = AddHeaderItemAlreadyLocked(uid, bw);

						bw.BaseStream.Seek(0, SeekOrigin.End);

						//Added to replace the headers if required
						if (headerText.Length > 0)
						{
							byte[] headerBytes = System.Text.Encoding.Default.GetBytes(headerText.Trim());
							bw.Write(headerBytes);
							// The blank line that ends the header. These chars go through the
							// BinaryWriter's own encoding, not Encoding.Default.
							bw.Write(new char[]{'\r','\n', '\r', '\n'});

							string str = "";
							MessageLineFeeder mlf = new MessageLineFeeder(br);
							while (mlf.ReadLine(out str))
							{
								if (str.Trim().Length == 0)
									break;
							}
							// Re-seeks the reader to the feeder's position so the body copy starts
							// just after the skipped header, whatever the feeder may have
							// buffered.
							br.BaseStream.Seek(mlf.FilePosition, SeekOrigin.Begin);
						}
					
						int bytesRead = br.Read(buffer, 0, buffer.Length);
						while (bytesRead > 0)
						{
							bw.Write(buffer, 0, bytesRead);
							bytesRead = br.Read(buffer, 0, buffer.Length);
						}

						bw.Flush();

                        //Seek to the end to get the end offset without closing the writer.
                        //This avoids the need to re-open multiple times, which
                        //significantly slows things down when saturated.
                        bw.BaseStream.Seek(0, SeekOrigin.End);
						endOffset = bw.BaseStream.Position;

					}//file closed.
					

				}
				catch ( FileNotFoundException )
				{
					throw new Exception( String.Format( "Failed to add message to group file.  '{0}' does not exist.", emailFilePath ) );
				}

				if (nextItemIndex >= items.Length)
					GrowItemsArray(100);

				// The stored size covers the bytes written from startOffset to the file end,
				// including any replacement header.
				size = (int)(endOffset - startOffset);
				this.items[ nextItemIndex++ ] = new GroupFileItem( uid, startOffset, endOffset ) ;
				
			}
			finally
			{
				if ( aquiredBlock)
					Monitor.Exit( this.fileLockObj );
			}

			return true;

		}

		/// <summary>
		/// Adds a file to the email group.
		/// </summary>
		public void AddFromText(ref string messageText, uint uid)
		{
			if (items == null)
				Load();

			long endOffset;
			
			long startOffset;
			
			lock (this.fileLockObj)
			{
				startOffset = this.AddHeaderItem( uid );

				using (StreamWriter sw = new StreamWriter(this.filePath, true, System.Text.Encoding.Default))
					sw.Write(messageText);

                FileInfo fi = new FileInfo(this.filePath);
                endOffset = fi.Length;

				if ( nextItemIndex >= items.Length ) 
					GrowItemsArray( 100 );
				
				this.items[nextItemIndex++] = new GroupFileItem( uid, startOffset, endOffset);
			}
		}

		

		/// <summary>
		/// Adds all messages from a group file to this group file.
		/// Each message is treated as though it is completely new.
		/// </summary>
		/// <param name="uids">The uids of messages to be preserved, the rest will be dropped.</param>
		public void AddForRewrite(GroupFile srcGroupFile, uint [] uids)
		{
			long current, startOffset;
			try
			{
				lock (this.fileLockObj)
				{
					if (this.items == null)
						Load();

					using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
					{
						// Every uid gets a fresh slot in this file, and its bytes are appended
						// right after, so offsets come from this file only.
						foreach ( uint uid in uids )
						{

							//add the header, save the offset to this header.
							startOffset = AddHeaderItemAlreadyLocked( uid, bw );

							//add the message to this group.
							srcGroupFile.AppendMessageRewrite( uid, bw );

							// The end offset is taken after the copy, so a uid missing in the
							// source gives an item with no bytes.
							bw.BaseStream.Seek(0, SeekOrigin.End);
							current = bw.BaseStream.Position;

							//add an item to the item array
							if (nextItemIndex >= items.Length)
								GrowItemsArray(100);

							this.items[nextItemIndex++] = new GroupFileItem( uid, startOffset, current );
								
						}
					}
				}
			}
			catch (Exception e)
			{
				string str = e.Message + "\r\n" + e.StackTrace;
				str.Trim();
			}
		}

		/// <summary>
		/// Adds a file to the email group.
		/// </summary>
		public void Add(GroupFile srcGroupFile, uint srcUid, uint uid)
		{
			long current, startOffset;
			try
			{
				lock (this.fileLockObj)
				{
					if (this.items == null)
						Load();

					//add the header, save the offset to this header.
					startOffset = AddHeaderItem( uid );

					using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
					{
						//add the message to this group.
						srcGroupFile.AppendMessage( srcUid, bw );

						bw.BaseStream.Seek(0, SeekOrigin.End);
						current = bw.BaseStream.Position;
					}

					//add an item to the item array
					if (nextItemIndex >= items.Length)
						GrowItemsArray(100);

					this.items[nextItemIndex++] = new GroupFileItem( uid, startOffset, current );
				}
			}
			catch (Exception e)
			{
				string str = e.Message + "\r\n" + e.StackTrace;
				str.Trim();
			}
		}



		/// <summary>
		/// Appends the message content to the end of the current group file
		/// on which AppendMessage() is called.  This used when both files
		/// have been locked beforehand.
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="bw"></param>
		public void AppendMessageRewrite( uint uid, BinaryWriter bw )
		{

			int bytesRead = 0;
			long bytesTotal = 0;
			byte [] buff = new byte[8192];
			//find the group file item that has this uid.
			GroupFileItem gfi = this.GetHeaderItem( uid );
			if (gfi == null)
				return;

			lock ( this.fileLockObj )
			{

				//open the group file as this messages group file.
				bytesTotal = gfi.Size;
				try
				{
					using (BinaryReader br = new BinaryReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
					{
						//position in the file where this message exists.
						br.BaseStream.Seek(gfi.startOffset, SeekOrigin.Begin);
						//let's position the file to the end of the file where this messageS
						bw.BaseStream.Seek(0, SeekOrigin.End);
						// Copies exactly the recorded size, in reads of up to 8 KB; a short file
						// stops the copy early.
						bytesTotal = gfi.Size;
						while (bytesTotal > 0)
						{
							bytesRead = br.Read( buff, 0, (int)System.Math.Min(bytesTotal, buff.Length) );
							if (bytesRead == 0)
								break;
							
							bytesTotal -= bytesRead;
							bw.Write(buff, 0, bytesRead);
						}
					}

				}
				catch (Exception e)
				{
					string str = e.Message + "\r\n" + e.StackTrace;
					str.Trim();
				}
			}
		}


		/// <summary>
		/// Appends the message to the end of the current group file
		/// on which AppendMessage() is called.
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="bw"></param>
		public void AppendMessage( uint uid, BinaryWriter bw )
		{

			int bytesRead = 0;
			long bytesTotal = 0;
			byte [] buff = new byte[1024], tempBuff;
			//find the group file item that has this uid.
			GroupFileItem gfi = this.GetHeaderItem( uid );
			if (gfi == null)
				return ;

			lock ( this.fileLockObj )
			{

				//open the group file as this messages group file.
				bytesTotal = gfi.Size;
				try
				{
					using (BinaryReader br = new BinaryReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
					{
						//position in the file where this message exists.
						br.BaseStream.Seek(gfi.startOffset, SeekOrigin.Begin);
						//let's position the file to the end of the file where this messageS
						bw.BaseStream.Seek(0, SeekOrigin.End);
						bytesTotal = gfi.Size;
						while (bytesTotal > 0)
						{
							bytesRead = br.Read( buff, 0, (int)System.Math.Min(bytesTotal, buff.Length) );
							if (bytesRead == 0)
								break;
							
							bytesTotal -= bytesRead;
							// A short read is copied into an exact-length array before writing.
							if (bytesRead < buff.Length)
							{
								tempBuff = new byte[bytesRead];
								for (int i = 0; i < tempBuff.Length; i++)
									tempBuff[i] = buff[i];
							}
							else
								tempBuff = buff;
							bw.Write(tempBuff, 0, tempBuff.Length);

						}
					}

				}
				catch (Exception e)
				{
					string str = e.Message + "\r\n" + e.StackTrace;
					str.Trim();
				}
			}
		}

		/// <summary>
		/// Adds a particular file to this IMailGroup. A valid value is returned if the operation was successful.
		/// This function also assumes that this particular message doesn't exist in this Mailgroup.
		/// </summary>
		/// <param name="sr"></param>
		/// <param name="uid"></param>
		/// <param name="returnPathLine"></param>
		/// <returns></returns>
		public int AddFromIMailMBox( StreamReader sr, uint uid, string returnPathLine)
		{
			long	endOffset;
			long	startOffset;
			string	line = "";
			int		bytesAdded = 0;

			if (items == null)
				Load();

			//get the current timestamp and make the header.
			//open group file, get end of group file.
			//make header from data gotton above.
			//write header to group file - first write puts header at end of group file
			//log the group file header's position in the array.
			lock (fileLockObj)
			{
				startOffset = AddHeaderItem( uid );

				using (StreamWriter sw = new StreamWriter(this.filePath, true, System.Text.Encoding.Default))
				{
					sw.WriteLine(returnPathLine);
					// Counts characters plus CR/LF, not encoded bytes.
					bytesAdded += returnPathLine.Length + 2;

					line = sr.ReadLine();
					while (line != null)
					{
						// A "From <" line starts the next message in the mailbox, so copying stops
						// there. That line has already been read from sr and is not written.
						if (line.StartsWith("From <"))
							break;
						sw.WriteLine(line);
						bytesAdded += line.Length + 2;
						line = sr.ReadLine();
					}
				}

				

				FileInfo fi = new FileInfo(this.filePath);
				endOffset = fi.Length;

				if ( nextItemIndex >= items.Length ) 
					GrowItemsArray( 100 );
				
				this.items[nextItemIndex++] = new GroupFileItem( uid, startOffset, endOffset);
			}

			return bytesAdded;
		}

		/// <summary>
		/// Adds the header item prior to being known if the message will actually be written.
		/// </summary>
		public long AddHeaderItem( uint uid )
		{
			long endOffset;
			long startOffset;

			lock ( this.fileLockObj )
			{
				// A full block (100 slots) chains a new one at the end of the file before this
				// slot is used.
				if (this.nextBlockIndex >= 100)
					this.StartNewBlock();

				// File position of the next free slot. Each block holds 100 slots of 12 bytes, so
				// with the block at 0 and nextBlockIndex 3 the slot is at byte 36.
				endOffset = this.currentBlockOffset + (this.nextBlockIndex * 12);
				using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
				{
					if (bw.BaseStream.Length == 0)
					{
						Initialize();
						endOffset = 0;
					}

					if (items.Length == 0)
						StartNewBlock( bw );

					// The message will start at the current end of file, which is the offset
					// recorded in the slot.
					startOffset = bw.Seek(0, SeekOrigin.End);
					// Seek takes an int here, so slot positions must stay below 2 GB.
					bw.Seek((int)endOffset, SeekOrigin.Begin);
									
					bw.Write(uid);
					bw.Write(startOffset);
				}

				nextBlockIndex++;

				return startOffset;
			}


		}

		/// <summary>
		/// Adds the header item prior to being known if the message will actually be written.
		/// </summary>
		public long AddHeaderItemAlreadyLocked( uint uid, BinaryWriter bw )
		{
			long endOffset;

			// Same slot logic as AddHeaderItem, using the caller's open writer. The caller must
			// already hold fileLockObj.
			if (this.nextBlockIndex >= 100)
				this.StartNewBlock( bw );

			endOffset = this.currentBlockOffset + (this.nextBlockIndex * 12);

			if (items.Length == 0)
				StartNewBlock( bw );

			long startOffset;
			startOffset = bw.Seek(0, SeekOrigin.End);
			bw.Seek((int)endOffset, SeekOrigin.Begin);
							
			bw.Write(uid);
			bw.Write(startOffset);
												
			nextBlockIndex++;

			return startOffset;

		}


		/// <summary>
		/// Removes messages from this group file where the uid is not contained
		/// within the uid array.
		/// </summary>
		/// <param name="uidsToKeep">The uids to keep in this GroupFile</param>
		public void Rewrite(uint[] uidsToKeep)
		{
			lock (fileLockObj)
			{
				if (this.items == null)
					Load();

				// Keeping nothing deletes the file and clears state, so the next access loads it
				// as empty.
				if (uidsToKeep.Length == 0)
				{
					System.IO.File.Delete(this.filePath);					
					Unload();
					return;
				}
					

				// The kept messages are copied into a temporary file, which then replaces the
				// original through a .grpold step; the temporary file is removed if copying fails.
				string tempPath = this.filePath.Replace(".grp", ".grptemp");

				if (File.Exists(tempPath))
					File.Delete(tempPath);

				GroupFile tempGroupFile = new GroupFile(tempPath);

				try
				{
					//copy uid,msg pairs to a new file.
                    List<uint> q = new List<uint>();

					bool deleteMessage = false;

					//go over the items array in reverse to get the most recent first.
					for (int i = this.items.Length - 1; i >= 0; i--)
					{
						// Items with a null entry or a zero start offset are skipped.
						if (this.items[i] != null && this.items[i].startOffset != 0)
						{
							deleteMessage = false;
							for (int j = 0; j < uidsToKeep.Length; j++)
							{
								if (this.items[i].uid == uidsToKeep[j])
								{
									// The flag is set when the uid is in the keep list, and the
									// item is then queued for copying.
									deleteMessage = true;
									break;
								}
							}

							if (deleteMessage)
								q.Add(this.items[i].uid);
						}
					}

					//add it.
					tempGroupFile.AddForRewrite(this, q.ToArray());

					string oldFilePath = this.filePath.Replace(".grp", ".grpold");
					if (File.Exists(oldFilePath))
						File.Delete(oldFilePath);

					System.IO.File.Move(this.filePath, oldFilePath);

					System.IO.File.Move(tempPath, this.filePath);

					System.IO.File.Delete(oldFilePath);


					// Cached offsets refer to the old file, so state is cleared and reloaded from
					// the new file on next access.
					Unload();
				}
				catch (Exception e)
				{
					System.IO.File.Delete(tempPath);
					throw e;
				}
			}
		}
		#endregion
		//----------------------------------------------------------------------------------------------------------------------------------------------------
		#region Protected Utility Methods
		/// <summary>
		/// Loads the headers from the hive.
		/// </summary>
		private void Load()
		{
			try
			{
				lock (this.fileLockObj)
				{
					if (this.items != null)
						return;

					// A file that does not exist yet loads as empty; it is created by the first
					// add.
					if (!System.IO.File.Exists(this.filePath))
					{
						Initialize();
						return;
					}

					//the file must exist.
					//open the file.  We must use a file stream so that we can use the seek() function.
					using (BinaryReader br = new BinaryReader(System.IO.File.OpenRead(this.filePath)))
					{
						//initialize the items array.
						this.items = new GroupFileItem[100];

						long blockOffset;
						while (true)
						{
							//let's start collecting header and offset data.
							blockOffset = this.ReadHeaderBlock(br);

							//stop at the end of the chain or when a block points back.
							if (blockOffset == 0 || this.currentBlockOffset >= blockOffset)
								return;

							this.currentBlockOffset = blockOffset;
						}
					}
				}
			}
			catch
			{
				this.items = null;
				throw new GroupFileCorruptException( this.filePath );
			}
		}

		/// <summary>
		/// Reads the data from the group file from the current position.
		/// If there is another pointer to another block, it is returned.
		/// </summary>
		/// <param name="br">The binary reader reading this group file.</param>
		private long ReadHeaderBlock(BinaryReader br)
		{
			// Block layout: 100 entries of uid (4 bytes) and offset (8 bytes), then an 8-byte link
			// to the next block at +1200, 1208 bytes in all.
			br.BaseStream.Seek(this.currentBlockOffset, SeekOrigin.Begin);

			uint	currentUID;
			uint	nextUID = br.ReadUInt32();
			long	currentOffset;
			long	nextOffset = br.ReadInt64();
			long	retVal;

			// A first entry with offset 0 means the block has no messages.
			if ( nextOffset == 0 )
					return 0;

			//read all line items
			for ( int i = 0; i < 99; i++ ) 
			{
				currentUID = nextUID;
				currentOffset = nextOffset;
				nextUID = br.ReadUInt32();
				nextOffset = br.ReadInt64();

				// A message ends where the next entry's message starts; a zero offset marks the
				// first unused slot, so the current message runs to the file end.
				if (nextOffset > 0)
				{
					this.items[nextItemIndex++] = new GroupFileItem( currentUID, currentOffset, nextOffset);
					if (nextItemIndex >= this.items.Length)
						this.GrowItemsArray(100);

					// Entry i+1 has been consumed, so the next free slot is i+2.
					this.nextBlockIndex = i + 2;
				}
				else
				{
					br.BaseStream.Seek(0, SeekOrigin.End);
					this.items[nextItemIndex++] = new GroupFileItem(currentUID, currentOffset, br.BaseStream.Position);
					if (nextItemIndex >= this.items.Length)
						this.GrowItemsArray(100);

					this.nextBlockIndex = i + 1;
					return 0;
				}

			}

			//read the last header
			retVal = br.ReadInt64();
			if ( retVal == 0 )
			{
				br.BaseStream.Seek(0, SeekOrigin.End);
				this.items[this.nextItemIndex++] = new GroupFileItem( nextUID, nextOffset, br.BaseStream.Position);
			}
			else
			{
				this.items[this.nextItemIndex++] = new GroupFileItem( nextUID, nextOffset, retVal);
			}

			if ( this.nextItemIndex >= this.items.Length ) 
				this.GrowItemsArray( 100 );

			return retVal;

		}

		/// <summary>
		/// Clears all file references (probably because the file is deleted.)
		/// </summary>
		private void Unload()
		{
			this.items = null;
			this.size = 0;
			this.currentBlockOffset = 0;
			this.nextItemIndex = 0;
			this.nextBlockIndex = 0;
		}

		/// <summary>
		/// Initializes the header array with an empty receipt array.
		/// </summary>
		private void Initialize()
		{
			//just assign it nothing.
			this.items = new GroupFileItem[0];
			this.size = 0;
			this.currentBlockOffset = 0;
			this.nextBlockIndex = 0;
			this.nextItemIndex = 0;

		}

		/// <summary>
		/// Changes the uid of a particular message in the group file.
		/// Returns true on success.  
		/// </summary>
		public bool ChangeUid( int index, uint newUid )
		{
			if ( index >= this.Items.Length )
				return false;

			GroupFileItem gfi = this.Items[index];
			if (gfi == null)
				return false;

			//algorithm:
			// 1. find the particular header in each block
			// 2. change the uid there.
			// 3. change the uid in the items array.
			long bytesTravelled = 0, offset = 0;

			int group, item;
			lock ( this.fileLockObj )
			{
				try
				{
					using ( BinaryReader br = new BinaryReader( File.OpenRead( this.filePath ) ) )
					{
						// Index 250 is in block 2 at slot 50: skip two blocks by reading each
						// block's link at +1200, then move 50 * 12 = 600 bytes.
						group = index / 100;
						item = index % 100;

						for ( int i = 0; i < group; i++ )
						{
							//read all the offsets, no need to read anything else.
							br.BaseStream.Seek( 1200, SeekOrigin.Current );
							bytesTravelled = br.ReadInt64();
							br.BaseStream.Seek( bytesTravelled, SeekOrigin.Begin );
						}

						//we should now be in the right group, find the header
						br.BaseStream.Seek( item * 12, SeekOrigin.Current );
						offset = br.BaseStream.Position;
					}

					// Only the 4-byte uid is overwritten; the message offset after it stays as it
					// is.
					using ( BinaryWriter bw = new BinaryWriter( File.OpenWrite( this.filePath ) ) )
					{
						bw.BaseStream.Seek( offset, SeekOrigin.Begin );
						bw.Write( newUid );
					}

					gfi.uid = newUid;
				}
				catch
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the GroupFileItem in this group file that relates to the uid.
		/// </summary>
		public GroupFileItem GetHeaderItem( uint uid )
		{
			if (items == null)
				Load();

			lock ( this.fileLockObj )
			{
				for ( int i = 0; i < items.Length; i++ )
					if (items[i] != null && items[i].uid == uid)
						return items[i];
			}

			return null;
		}

		/// <summary>
		/// Grows the items array in this file.
		/// <param name="growthSize">Number of slots to add to the items array.</param>
		/// </summary>
		private void GrowItemsArray(int growthSize)
		{
			GroupFileItem[] newItems = new GroupFileItem[this.items.Length + growthSize];
			for (int i = 0; i < items.Length; i++)
				newItems[i] = items[i];

			items = newItems;
		}

		/// <summary>
		/// Starts a new block because the current one was filled.
		/// </summary>
		private void StartNewBlock()
		{
			using ( BinaryWriter bw = new BinaryWriter( File.Open(this.filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None) ))
			{
				this.StartNewBlock(bw);
			}
		}

		
		/// <summary>
		/// Starts a new block because the current one was filled, this function uses an existing binary writer.
		/// </summary>
		private void StartNewBlock(BinaryWriter bw)
		{
			// The new block is appended at the end of the file, zero-filled, so every slot reads
			// as unused until it is written.
			bw.Seek(0, SeekOrigin.End);
			long blockOffset = bw.BaseStream.Position;

			this.nextBlockIndex = 0;
			for (int i = 0; i < 100; i++ )
			{
				bw.Write((uint)0);
				bw.Write((ulong)0);

			}

			//finish with an eof marker
			bw.Write((long)0);

			//free storage now exists here for the new block.
			//so let's write that file position.
			bw.Seek(((int)this.currentBlockOffset + 1200 ), SeekOrigin.Begin);
			bw.Write(blockOffset);

			this.currentBlockOffset = blockOffset;

		}


		//get the date from the file, it is represented by the file's file name
		private DateTime GetDateFromFilePath( string filePath )
		{
			string fileName = System.IO.Path.GetFileNameWithoutExtension( filePath );
			int year, month, day;

			string [] data = fileName.Split('_');
			year = Convert.ToInt32(data[0]);
			month = Convert.ToInt32(data[1]);
			day = Convert.ToInt32(data[2]);

			return new DateTime( year, month, day );
		}
		#endregion
		//----------------------------------------------------------------------------------------------------------------------------------------------------
		#region Methods That Operate on an Item
		/// <summary>
		/// Feeds a message from one position to antoher to a particular class.
		/// </summary>
		/// <param name="startPosition"></param>
		/// <param name="endPosition"></param>
		/// <param name="messageFeeder"></param>
		public void FeedMessage(long startPosition, long endPosition, MessageLineFeederDelegate messageFeeder)
		{
			string line;

			lock ( this.fileLockObj )
			{
				using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
				{
					MessageLineFeeder mlf = new MessageLineFeeder(br, (int)startPosition, (int)endPosition);
					while (mlf.ReadLine(out line))
					{
						line = line.TrimEnd(trimChars);
						messageFeeder(ref line);
					}
				}
			}
		}



		/// <summary>
		/// Feeds the header and up to a number of body lines of a message in this group file to a line feeder.
		/// </summary>
		/// <param name="messageBoundary"></param>
		/// <param name="bodyLinesRequested"></param>
		/// <param name="messageFeeder"></param>
		public void FeedMessageHeaderAndLines(GroupFileItem messageBoundary, int bodyLinesRequested, MessageLineFeederDelegate messageFeeder)
		{
			string line;
			bool headerWritten = false;
			int bodyLinesWritten = 0;

			lock ( this.fileLockObj )
			{
				using ( BinaryReader br = new BinaryReader( File.OpenRead( this.filePath )) )
				{
					MessageLineFeeder mlf = new MessageLineFeeder(br, (int)messageBoundary.startOffset, (int)messageBoundary.endOffset);
					while (mlf.ReadLine( out line ))
					{
						line = line.TrimEnd(trimChars);

						//This feeds the body
						if (headerWritten)
						{
							// Header lines and the blank line that ends them are always fed; after
							// that, at most bodyLinesRequested body lines are fed.
							if (++bodyLinesWritten > bodyLinesRequested)
								break;
						}
						else
							if (line.Trim().Length == 0)
								headerWritten = true;

						messageFeeder(ref line);
					}
				}

			}


			//now we force an empty string to be added to the end.
			if ( headerWritten == false )
			{
				line = "";
				messageFeeder(ref line);
			}
		}

		/// <summary>
		/// Feeds a message from one position to antoher to a particular class.
		/// </summary>
		/// <param name="startPosition"></param>
		/// <param name="endPosition"></param>
		/// <param name="messageFeeder"></param>
		public void FeedMessage(long startPosition, long endPosition, MessageByteFeederDelegate messageFeeder)
		{
			byte[] buffer = new byte[1024];
			byte[] temp;
			long current = startPosition;
			int bytesRead;
			int bytesToRead = 0;

			lock ( this.fileLockObj )
			{
				using ( Stream bs = new BufferedStream(File.OpenRead(filePath)) )
				{
					using ( BinaryReader br = new BinaryReader(bs, System.Text.Encoding.Default) )
					{
						//set the position to the start position.
						br.BaseStream.Seek(startPosition, SeekOrigin.Begin);

						//check to see if we are in bound.
						bytesToRead = (int)System.Math.Min(endPosition - current, buffer.Length);

						bytesRead = br.Read(buffer, 0, bytesToRead);
						while (bytesRead > 0)
						{
							current = br.BaseStream.Position;

							// A partial read is passed as an exact-length copy; a full read passes
							// the shared buffer, which is overwritten by the next read, so the
							// delegate must not keep it.
							if (bytesRead < buffer.Length)
							{
								temp = new byte[bytesRead];
								for (int t = 0; t < temp.Length; t++)
									temp[t] = buffer[t];
							}
                            else
                                temp = buffer;

							//feed the bytes.
							messageFeeder(temp);

							//get new bytesToRead value
							bytesToRead = (int)System.Math.Min(endPosition - current, buffer.Length);
							bytesRead = br.Read(buffer, 0, bytesToRead);
						}
					}
				}
			}
		}


		/// <summary>
		/// Loads the RFC 2822 header for a particular message within this group file.
		/// </summary>
		/// <param name="messageBoundary">The header item for that message.</param>
		/// <returns>A parsed rfc2822 header.</returns>
		public RFC2822Header LoadHeader(GroupFileItem messageBoundary)
		{
			string line;
			StringBuilder sb = new StringBuilder();

			lock ( this.fileLockObj )
			{
				using ( Stream s = new BufferedStream(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)) )
				using ( StreamReader sw = new StreamReader(s, System.Text.Encoding.Default))
				{
					
					sw.BaseStream.Seek(messageBoundary.startOffset, SeekOrigin.Begin);

					line = sw.ReadLine();
					// The header ends at the first empty line or at end of file; the blank line is
					// added back below.
					while (line != "" && line != null)
					{
						sb.AppendFormat("{0}\r\n", line);
						line = sw.ReadLine();
					}
					//the last new line
					sb.Append("\r\n");
				}
			}

			return new RFC2822Header(sb.ToString() );

		}

		/// <summary>
		/// Gets a message in it's entirety and returns it to text.
		/// </summary>
		/// <param name="messageBoundary"></param>
		/// <param name="text"></param>
		public void GetText(GroupFileItem messageBoundary, ref string text)
		{
			// Capacity is the message size plus a small margin, to avoid regrowth while appending.
			StringBuilder sb = new StringBuilder((int)messageBoundary.Size + 50);
			string temp;

			lock ( this.fileLockObj )
			{
				using (BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
				{
					MessageLineFeeder mlf = new MessageLineFeeder(br, (int)messageBoundary.startOffset, (int)messageBoundary.endOffset);
					while (mlf.ReadLine(out temp))
					{
						sb.Append(temp);
					}
				}
			}

			text = sb.ToString();
		}

		/// <summary>
		/// Parses message parts for a particular message in this group file.
		/// </summary>
		public MimePart GetParts(GroupFileItem fileItem)
		{
			MimePart mimePart = null;
			lock ( this.fileLockObj )
			{
				using ( BinaryReader br = new BinaryReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.None)) )
				{
					MessageLineFeeder messageFeeder = new MessageLineFeeder(br, (int)fileItem.startOffset, (int)fileItem.endOffset);
					MimeParser parser = new MimeParser();
					mimePart = parser.Parse( messageFeeder );
				}
			}
			return mimePart;
		}

		/// <summary>
		/// Feed a particular message part an array of bytes.
		/// </summary>
		/// <param name="partFeeder"></param>
		/// <param name="startByte"></param>
		/// <param name="readCount"></param>
		public void FeedMessagePart(MessageByteFeederDelegate partFeeder, int startByte, int readCount)
		{
			byte[] buff = null;
			int bytesRead = 0;

			//open up the file stream
			lock ( this.fileLockObj )
			{
				using (BinaryReader br = new BinaryReader(File.OpenRead(filePath), System.Text.Encoding.Default))
				{
					br.BaseStream.Seek(startByte, SeekOrigin.Begin);
					while (br.PeekChar() != -1)
					{
						// Chunks are 200 bytes until fewer than 200 remain. With readCount 450
						// this gives 200, 200, 50; with 400 it gives 200, 200.
						if (bytesRead + 200 < readCount)
						{
							buff = br.ReadBytes(200);
							partFeeder(buff);
							bytesRead += 200;
						}
						else
						{
							buff = br.ReadBytes(readCount - bytesRead);
							partFeeder(buff);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Feed a particular message part to a line feeder delegate.
		/// </summary>
		/// <param name="partFeeder"></param>
		/// <param name="messagePart"></param>
		public void FeedMessagePart(MessageLineFeederDelegate partFeeder, MimePart messagePart)
		{
			string line;
			lock (fileLockObj)
			{
				using (Stream s = new BufferedStream(File.OpenRead(filePath)))
				{
					using (StreamReader sw = new StreamReader(s, System.Text.Encoding.Default))
					{
						s.Seek(messagePart.BodyStartFilePosition, SeekOrigin.Begin);
						for (int i = 0; i < messagePart.BodyLineCount; i++ )
						{
							line = sw.ReadLine();
							partFeeder(ref line);
						}
					}
				}
			}
		}

		public string ExtractPart(MimePart messagePart)
		{
			StringBuilder sb = new StringBuilder();
			lock (fileLockObj)
			{
				using (Stream s = new BufferedStream(File.OpenRead(filePath)))
				{
					using (StreamReader sw = new StreamReader(s, System.Text.Encoding.Default))
					{
						s.Seek(messagePart.BodyStartFilePosition, SeekOrigin.Begin);
						for (int i = 0; i < messagePart.BodyLineCount; i++)
						{
							sb.AppendFormat("{0}\r\n", sw.ReadLine());
						}
					}
				}
			}
			return sb.ToString();
		}



		/// <summary>
		/// Determines if a particular mime part in this group file contains a string.
		/// </summary>
		/// <param name="mimePart"></param>
		/// <param name="matchStr"></param>
		/// <returns>True if the match is found in this particular mimepart and the descendents.</returns>
		public bool Contains(MimePart mimePart, string matchStr)
		{
			lock (fileLockObj)
			{
				if (mimePart.Header.ContentType.ToLowerInvariant() == "text")
				{
					using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default))
					{
						sr.BaseStream.Seek(mimePart.BodyStartFilePosition, SeekOrigin.Begin);

						// Parts under 5000 lines are searched as a whole. Longer ones are scanned
						// line by line, so a match that spans two lines is not found.
						if (mimePart.BodyLineCount < 5000)
                            return mimePart.GetSearchableText(sr).ContainsInvariant(matchStr);

						int bodyLines = 0;
						string searchLine = sr.ReadLine();

						while (searchLine != null && bodyLines++ < mimePart.BodyLineCount)
						{
							if (searchLine.ContainsInvariant(matchStr))
								return true;
							searchLine = sr.ReadLine();
						}


						return false;
					}
				}
				else if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
				{
					for (int i = 0; i < mimePart.Parts.Count; i++)
					{
						if (Contains(mimePart.Parts[i], matchStr))
							return true;
					}
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Gets the hash key for a particular date string.
		/// </summary>
		/// <param name="date">Date of the particular email.</param>
		/// <returns></returns>
		public static string GetHashKey( DateTime date )
		{
			// Lookups run without the lock; only inserts take SyncRoot, which Hashtable allows for
			// one writer with many readers.
			object hashKey = htHashKeys[date.Date];
			if ( hashKey == null )
			{
				// Year, month and day without zero padding, joined by '_'. GetDateFromFilePath
				// splits the file name on '_' to read them back.
				hashKey = string.Format( fmtHashKey, date.Year, date.Month, date.Day );
				lock ( htHashKeys.SyncRoot ) htHashKeys[date.Date] = hashKey;
			}

			return (string)hashKey;
		}
	}
}
