using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Threading;
using System.DirectoryServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using EvbeDex.Common;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Mailbox
    /// 
    /// Mailbox summary: 
    ///     Intialize Key    8 bytes
    ///     UidValidityValue 4 bytes
    ///     LastUid          4 bytes
    ///     noSelect         1 byte
    ///     Size             8 bytes
    ///     Message count    4 bytes
    ///     
    /// Message format:
    ///     Uid      4 bytes
    ///     Size     4 bytes
    ///     DateTime 8 bytes
    ///     Flags    4 bytes
    /// 
    /// </summary>
    [Serializable]
    public class Mailbox
    {
        #region fields

        private static int messageCacheTimeout = 300000;
        public static int calledTimes = 0;

        private string rootDirectory = ""; // root path
        private string configFilePath = ""; // messageArr storage location
        private string name = ""; // name or mail folder

        private bool isDirty = true; // not used right now

        private MailboxAccessType accessState = MailboxAccessType.None;
        
        // private data members
        private Dictionary<uint, MailMessage> messageHash = new Dictionary<uint, MailMessage>(); // key: UID, value: MailMessage object
        private List<MailMessage> messageArr = new List<MailMessage> (); // ordered list of messages in mailbox. MailMessage objects
        private Dictionary<string, GroupFile> groupFileHT = new Dictionary<string, GroupFile>(); // not serialized, used for collecting messages in like groups for optimization and faster message retrieval.

        // Constant Identifier
        private long ID = 1098820046022180099;
        private long IDOld = 1144920696791929707;

        private object serialLockObj = new object();

        private uint uidValidityValue;
        private long size;
        private uint lastUid;
        private bool noSelect;
        private int connectedSessions;
        private bool messagesAccessed;
        private bool sharesLoaded;
        private long lastMessageAccess = Environment.TickCount;
        private object sharingFileLockObject = new object();
        private Hashtable sharesHT = new Hashtable();

        #endregion


        #region delegates

        public MailboxSizeUpdateDelegate sizeUpdateEvent; // raised when the size of the mailbox changes
        public ImapIdleNewMessageDelegate newMessageEvent;
        public ImapIdleExpungeDelegate expungeEvent;
        public ImapIdleStatusDelegate statusEvent;

        #endregion


        #region accessors

        /// <summary>
        /// Timeout for message caches
        /// </summary>
        public static int MessageCacheTimeout
        {
            // The field holds milliseconds, while the property reads and writes minutes. Example:
            // setting 5 stores 300000, and reading then returns 5. Negative values store 0, and
            // values above about 35791 minutes overflow int.
            get { return Mailbox.messageCacheTimeout / 60000; }
            set
            {
                if (value < 0)
                    Mailbox.messageCacheTimeout = 0;
                else
                    Mailbox.messageCacheTimeout = value * 60000;
            }
        }

        public string Name { get { return name; } }

        /// <summary>
        /// This is true when no session holds the folder.
        /// </summary>
        public bool IsAccessed { get { return accessState == MailboxAccessType.None ? true : false; } }

        public bool IsDirty { get { return isDirty; } }

        public uint UidValidityValue
        {
            get { return uidValidityValue; }
            set { uidValidityValue = value; }
        }

        public uint LastUid
        {
            get { return lastUid; }
            set { lastUid = value; }
        }

        public uint NextUid { get { return lastUid + 1; } }

        /// <summary>
        /// Total ammounts of the mailbox
        /// </summary>
        public long Size { get { return size; } }

        public string RootDirectory
        {
            get { return rootDirectory; }
            set { rootDirectory = value; }
        }

        public List<MailMessage> MessageArr { get {return messageArr; } }


        /// <summary>
        /// The path is computed once from rootDirectory and then cached. A later change to
        /// RootDirectory does not move it.
        /// </summary>
        private string ConfigFilePath
        {
            get
            {
                if (configFilePath.Length == 0)
                    configFilePath = Path.Combine(rootDirectory, "mailbox.cfg");

                return configFilePath;
            }
        }

        public bool IsMarked { get { return GetRecentCount() > 0; } }

        public bool NoSelect
        {
            get { return noSelect; }
            set { noSelect = value; }
        }

        #endregion


        /// <summary>
        /// Both locks are held while the index loads, so no other call on this instance can see a
        /// half-filled list.
        /// </summary>
        public Mailbox(string rootDirectory, string name)
        {
            lock (serialLockObj)
            {
                lock (messageArr)
                {
                    this.rootDirectory = rootDirectory;
                    this.name = name;

                    // The root directory is created if it does not exist. Deserialize then falls
                    // back to Rebuild when there is no index file.
                    if (!Directory.Exists(rootDirectory))
                        Directory.CreateDirectory(rootDirectory);

                    Deserialize();
                }
            }
        }

        #region delegate members

        // when new message is added to the mailbox
        public void AddIdleNewMessageDelegate(ImapIdleNewMessageDelegate del)
        {
            newMessageEvent += del;
        }

        public void AddIdleExpungeDelegate(ImapIdleExpungeDelegate del)
        {
            expungeEvent += del;
        }

        public void AddIdleStatusDelegate(ImapIdleStatusDelegate del)
        {
            statusEvent += del;
        }

        public void RemoveIdleNewMessageDelegate(ImapIdleNewMessageDelegate del)
        {
            newMessageEvent -= del;
        }

        public void RemoveIdleExpungeDelegate(ImapIdleExpungeDelegate del)
        {
            expungeEvent -= del;
        }

        public void RemoveIdleStatusDelegate(ImapIdleStatusDelegate del)
        {
            statusEvent -= del;
        }

        #endregion


        #region Mailstore Binary data I/O

        /// <summary>
        /// This rewrites the whole index from a snapshot of the message list. All exceptions are
        /// swallowed, so a failed write leaves no sign apart from messages that still report
        /// HasChanged.
        /// </summary>
        private void Serialize()
        {
            try
            {
                object sLocker = serialLockObj;
                lock (messageArr)
                {
                    MailMessage curMessage;
                    // The snapshot fixes the count written in the header, so the number of records
                    // that follow always matches it.
                    List<MailMessage> tmpMessageArr = new List<MailMessage>(messageArr);
                    
                    BinaryWriter writer;

                    // Write the mailbox config and all the messages to a binary file
                    lock (sLocker)
                    {
                        // FileMode.Create truncates the file, so records appended earlier by
                        // SerializeNewMessage are folded into the new count.
                        using (Stream stream = new BufferedStream(new FileStream(ConfigFilePath, FileMode.Create, FileAccess.Write, FileShare.None)))
                        {
                            using (writer = new BinaryWriter(stream, Encoding.Default))
                            {
                                writer.Write(ID);
                                writer.Write(uidValidityValue);
                                writer.Write(lastUid);
                                writer.Write(noSelect);
                                writer.Write(size);
                                writer.Write(tmpMessageArr.Count);

                                // write messages from the tmpMessageArr list to the file
                                for (int i = 0; i < tmpMessageArr.Count; i++)
                                {
                                    curMessage = tmpMessageArr[i];

                                    writer.Write(curMessage.Uid);
                                    writer.Write(curMessage.Size);
                                    writer.Write(curMessage.InternalDate.ToFileTime());
                                    writer.Write(curMessage.Flags.FullValue);

                                    curMessage.HasChanged = false;
                                }
                            } // Using_3
                        } // Using_2
                    } // Lock_1
                } // Lock_0
            }
            catch
            {
            }
        }

        /// <summary>
        /// This writes a new header in place and then appends one 20-byte record at the end of the
        /// file. The count written here is the size of the list snapshot, which already includes
        /// the new message, so the header count grows by one with each append. If the file is
        /// missing or cannot be opened, this falls back to a full rewrite through Serialize.
        /// </summary>
        private void SerializeNewMessage(MailMessage message)
        {
            try
            {
                List<MailMessage> tmpMessageArr;

                lock (messageArr)
                    tmpMessageArr = new List<MailMessage>(messageArr);

                BinaryWriter writer;

                // Update the mailbox header and append the new message to the binary file
                lock (serialLockObj)
                {
                    // FileMode.Open is used because the index must already exist. A missing index
                    // throws here, and the catch then writes the whole file.
                    using (Stream stream = new FileStream(ConfigFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        using (writer = new BinaryWriter(stream, Encoding.Default))
                        {
                            writer.Write(ID);
                            writer.Write(uidValidityValue);
                            writer.Write(lastUid);
                            writer.Write(noSelect);
                            writer.Write(size);
                            writer.Write(tmpMessageArr.Count);

                            // append the new message to the end of the file
                            writer.Seek(0, SeekOrigin.End);
                            writer.Write(message.Uid);
                            writer.Write(message.Size);
                            writer.Write(message.InternalDate.ToFileTime());
                            writer.Write(message.Flags.FullValue);
                        } // Using_3
                    } // Using_2
                } // Lock_1
            } // Try
            catch
            {
                Serialize();
            }
        }


        private void Deserialize()
        {
            // Fields read
            long tmpID = 0;
            bool isOldID = false;
            MailMessage message;
            MessageFlags flags;
            int msgLength;
            uint msgUid;
            string messageFilename;
            DateTime internalDate;
            long calcedSize = 0;

            try
            {
                lock (serialLockObj) // Lock_0
                {                    
                    using (Stream stream = new BufferedStream(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read))) // Using_1
                    {
                        using (BinaryReader reader = new BinaryReader(stream, Encoding.GetEncoding(28591))) // Using_0
                        {
                            tmpID = reader.ReadInt64();

                            // An eight-byte key that matches neither known key means the file is
                            // in the older formatter layout. It is loaded through Deserialize_old
                            // and saved again in the current layout, and the reader is then
                            // rewound. From that point on the file is treated like an old-key
                            // file, so the message loop below imports loose .eml files into group
                            // files.
                            if( tmpID != ID && tmpID != IDOld )
                            {
                                reader.Close();                               
                                Deserialize_old();
                                SaveState(true);
                                isOldID = true;
                                stream.Seek(0, SeekOrigin.Begin);
                            }
                            else if (tmpID == IDOld)
                                isOldID = true;

                            uidValidityValue = reader.ReadUInt32();
                            lastUid = reader.ReadUInt32();
                            noSelect = reader.ReadBoolean();
                            size = reader.ReadInt64();
                            int numMessages = reader.ReadInt32();
                            bool hasMore = reader.PeekChar() != -1;

                            // compile a list of MailMessage objets 
                            lock (messageArr)
                            {
                                // The header count is not the whole story. SerializeNewMessage
                                // appends records after the count, so the loop keeps reading while
                                // data remains past the counted records. Each record is 20 bytes:
                                // uid 4, size 4, file time 8, flags 4.
                                for (int i = 0; i < numMessages || hasMore; i++)
                                {
                                    // PeekChar is called once every 200 records and its result is
                                    // discarded. Only the read position and the later end-of-data
                                    // checks depend on it.
                                    if (i % 200 == 199)
                                        reader.PeekChar();

                                    msgUid = reader.ReadUInt32();
                                    msgLength = reader.ReadInt32();
                                    internalDate = DateTime.FromFileTime(reader.ReadInt64());
                                    flags = new MessageFlags();
                                    flags.FullValue = reader.ReadUInt32();

                                    // The end-of-data check runs only from the last counted record
                                    // onward. Records inside the counted range are read without
                                    // testing for more data.
                                    if (i >= numMessages - 1)
                                        hasMore = reader.PeekChar() != -1;

                                    string gfHashKey = GroupFile.GetHashKey(internalDate);
                                    GroupFile groupF;

                                    // groupFileHT stores one group file for one date
                                    if (groupFileHT.ContainsKey(gfHashKey))
                                        groupF = groupFileHT[gfHashKey];
                                    else
                                    {
                                        groupF = new GroupFile(rootDirectory, internalDate);
                                        groupFileHT[groupF.GetHashKey()] = groupF;
                                    }

                                    // check if message file exists. If so, the file is a message (eml) file
                                    if (isOldID)
                                    {
                                        messageFilename = Path.Combine(rootDirectory, GetMessageFileName(msgUid));

                                        // if the message file doesn't exist, don't count the message - ghost message
                                        if (!File.Exists(messageFilename))
                                            continue;

                                        // add message to groupfile, and delete the message file
                                        groupF.Add(messageFilename, msgUid, true);
                                        File.Delete(messageFilename);
                                    }

                                    // add the message to the message array and hash
                                    message = new MailMessage(groupF, msgUid, internalDate, msgLength, flags);
                                    message.HasChanged = false;
                                    messageArr.Add(message);
                                    messageHash[message.GetHashKey()] = message;

                                    // calc the size of all eml files
                                    if (msgLength > 0)
                                        calcedSize += msgLength;

                                    // track the largest uid of this mailbox. Important in case
                                    // the config file is corrupted when doing rebuild() and
                                    // we don't know the true uid of the next email message 
                                    if (msgUid > lastUid)
                                        lastUid = msgUid;
                                }
                            }

                            // close file if rebuilding from old index file
                            if (isOldID)
                            {
                                // After an old-key import the first eight bytes are overwritten
                                // with the current key. The next load then skips the import
                                // branch.
                                reader.Close();
                                
                                using (BinaryWriter writer = new BinaryWriter(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Write, FileShare.Read)))
                                {
                                    writer.BaseStream.Seek(0, SeekOrigin.Begin);
                                    writer.Write(ID);
                                }
                            }
                        }
                    }                   
                }
            } // Lock
            catch
            {
                // if there was any problem, try to just rebuild the entire mailbox
                Rebuild();                
            }

            // The stored size is always replaced by the sum of the message lengths that were
            // actually loaded, including when Rebuild ran after a failure. Negative lengths are
            // left out of the sum.
            size = calcedSize;

            if (sizeUpdateEvent != null)
                sizeUpdateEvent(name, size);
        }

        // when deserialize() doesn't work, try this first
        private void Deserialize_old()
        {
            IFormatter formatter = new BinaryFormatter();
            // The binder only lets the old formatter build uint, int, long, bool, DateTime and
            // MessageFlags. Any other type in the stream throws, and the catch below then resets
            // the folder to an empty state.
            formatter.Binder = new LegacyConfigBinder();
            Stream stream = null;
            MailMessage message;
            MessageFlags flags;
            int msgLength;
            uint msgUid;
            DateTime internalDate;
            long calcedSize = 0;

            try
            {
                lock (serialLockObj)
                {
                    stream = new BufferedStream(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read));
                    uidValidityValue = (uint)formatter.Deserialize(stream);                                       
                    lastUid = (uint)formatter.Deserialize(stream);
                    noSelect = (bool)formatter.Deserialize(stream);
                    size = (long)formatter.Deserialize(stream);
                    int numMessages = (int)formatter.Deserialize(stream);

                    lock (messageArr)
                    {
                        for (int i = 0; i < numMessages; i++)
                        {
                            msgUid = (uint)formatter.Deserialize(stream);
                            msgLength = (int)formatter.Deserialize(stream);
                            internalDate = (DateTime)formatter.Deserialize(stream);
                            flags = (MessageFlags)formatter.Deserialize(stream);
                            message = new MailMessage(null, msgUid, internalDate, msgLength, flags);
                            messageArr.Add(message);
                            messageHash[message.GetHashKey()] = message;

                            calcedSize += msgLength;
                        }
                    }
                }
            }
            catch
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                // These are the reset values for an unreadable old file: UID validity 10, last UID
                // 1, no messages. The finally block closes the stream only when this catch has not
                // already set it to null.
                uidValidityValue = 10;
                lastUid = 1;
                noSelect = false;
                size = 0;
                messageArr.Clear();
                messageHash.Clear();
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            // After the catch has reset the folder, calcedSize holds whatever was summed before
            // the failure.
            size = calcedSize;

            if (sizeUpdateEvent != null)
                sizeUpdateEvent(name, size);
        }

        // restricts the legacy config file to the value types it is made of
        private sealed class LegacyConfigBinder : SerializationBinder
        {
            private static readonly Type[] allowedTypes = new Type[] { typeof(uint), typeof(int), typeof(long), typeof(bool), typeof(DateTime), typeof(MessageFlags) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in allowedTypes)
                {
                    if (type.FullName == typeName)
                        return type;
                }

                throw new SerializationException("Unexpected type in mailbox configuration: " + typeName);
            }
        }

        #endregion


        private string GetMessageFileName(uint uid)
        {
            return String.Format(CultureInfo.InvariantCulture, "message_{0}_{1}.eml", uidValidityValue, uid);
        }


        /// <summary>
        /// Events are raised and the index record appended while the list lock is still held.
        /// Handlers therefore run inside that lock.
        /// </summary>
        public void AddMessage(MailMessage newMessage)
        {
            lock (messageArr)
            {
                messageArr.Add(newMessage);
                messageHash[newMessage.GetHashKey()] = newMessage;

                // The size grows by the value the message reports, which for most callers is the
                // character or byte count passed in.
                size += newMessage.Size;

                if (sizeUpdateEvent != null)
                    sizeUpdateEvent(name, size);

                if (newMessageEvent != null)
                    newMessageEvent();

                SerializeNewMessage(newMessage);
            }
        }

        /// <summary>
        /// The returned uid is the one allocated here. The returnT argument does not change the
        /// behavior.
        /// </summary>
        public uint AddMessage(ref string messageText, MessageFlags flags, bool returnT)
        {
            uint uid = GetUid();
            DateTime date = System.DateTime.Now;

            lock (messageArr)
            {
                GroupFile groupFile = GetGroupFile(date);
                groupFile.AddFromText(ref messageText, uid);

                MailMessage message = new MailMessage(groupFile, uid,
                                                    date,
                                                    messageText.Length, flags);

                AddMessage(message);
            }

            return uid;
        }

        public void AddMessage(ref string messageText, MessageFlags flags)
        {
            uint uid = GetUid();
            DateTime date = System.DateTime.Now;

            lock (messageArr)
            {
                GroupFile groupFile = GetGroupFile(date);
                groupFile.AddFromText(ref messageText, uid);
                MailMessage message = new MailMessage(groupFile, uid, 
                                                    date, 
                                                    messageText.Length, flags);
                AddMessage(message);
            }
            
        }

        public bool AddMessage(string messagePath, MessageFlags flags, int size)
        {
            uint uid = GetUid();
            DateTime date = System.DateTime.Now;
            // The group file is looked up before the list lock is taken. If Add fails, the uid has
            // already been used and is not reused.
            GroupFile groupFile = GetGroupFile(date);

            lock (messageArr)
            {
                if (!groupFile.Add(messagePath, uid, false))
                    return false;

                MailMessage message = new MailMessage(groupFile, uid, date, size, flags);

                AddMessage(message);
            }

            return true;
        }

        public bool AddMessageWithDate(string messagePath, MessageFlags flags, int size, DateTime date)
        {
            uint uid = GetUid();
            GroupFile groupFile = GetGroupFile(date);

            lock (messageArr)
            {
                if (!groupFile.Add(messagePath, uid, false))
                    return false;

                MailMessage message = new MailMessage(groupFile, uid, date, size, flags);
                AddMessage(message);
            }

            return true;
        }

        /// <summary>
        /// The message size recorded here is the headerSize reported by the group file, not the
        /// size argument.
        /// </summary>
        public bool AddMessage(string messagePath, MessageFlags flags, int size, ref string headerText)
        {
            uint uid = GetUid();
            DateTime date = System.DateTime.Now;
            GroupFile groupFile = GetGroupFile(date);

            lock (messageArr)
            {
                int headerSize = 0;
                if (!groupFile.Add(messagePath, uid, false, ref headerText, out headerSize))
                    return false;

                MailMessage message = new MailMessage(groupFile, uid, date, headerSize, flags);

                AddMessage(message);
            }

            return true;
        }

        /// <summary>
        /// This copies into this folder under a new uid and keeps the original date, size and
        /// flags, including the forwarded and replied flags.
        /// </summary>
        public void AddMessageCopy(MailMessage messageToCopy)
        {
            uint uid = GetUid();
            MessageFlags oldFlags= messageToCopy.Flags;

            GroupFile groupFile = GetGroupFile(messageToCopy.InternalDate);

            if (groupFile == null)
                return;

            lock (messageArr)
            {
                // The group file copies the bytes straight from the source message's group file.
                groupFile.Add(messageToCopy.GroupFile, messageToCopy.Uid, uid);

                MessageFlags newFlags = new MessageFlags(oldFlags.isSeen,
                                                         oldFlags.isReceiptChecked,
                                                         oldFlags.isAnswered,
                                                         oldFlags.isFlagged,
                                                         oldFlags.isDeleted,
                                                         oldFlags.isDraft,
                                                         oldFlags.isRecent);

                newFlags.isForwarded = oldFlags.isForwarded;
                newFlags.isReplied = oldFlags.isReplied;

                MailMessage message = new MailMessage(groupFile, uid,
                                            messageToCopy.InternalDate,
                                            messageToCopy.Size,
                                            newFlags);

                AddMessage(message);
            }
        }

        /// <summary>
        /// The in-memory state is cleared and the empty index is saved before the .grp files are
        /// deleted. A failed delete leaves orphaned files, but the index still shows no messages.
        /// </summary>
        public void ClearMessages()
        {
            lock (messageArr)
            {
                messageArr.Clear();
                messageHash.Clear();
            }

            lock (groupFileHT)
            {
                groupFileHT.Clear();
            }

            size = 0;
            SaveState(true);

            // delete all group files
            try
            {
                string[] groupFiles = Directory.GetFiles(rootDirectory, "*.grp");
                foreach (string groupFile in groupFiles)
                {
                    File.Delete(groupFile);                    
                }
            }
            catch
            { 
                //oh well, at least we deleted everything else, its probably fine...
            }

            if (sizeUpdateEvent != null)
                sizeUpdateEvent(name, size);
        }

        public void Expunge()
        {
            Expunge(new ArrayList());
        }

        /// <summary>
        /// This returns the group file for the date key from GroupFile.GetHashKey and creates one
        /// if none exists yet. It never returns null.
        /// </summary>
        private GroupFile GetGroupFile(DateTime date)
        {    
            string hash = GroupFile.GetHashKey(date);
            GroupFile groupFile = null;
            lock (groupFileHT)
            {
                if (groupFileHT.ContainsKey(hash))
                    groupFile = groupFileHT[hash];
                else
                {
                    // create a groupfile (if not already)
                    groupFile = new GroupFile(rootDirectory, date);
                    groupFileHT[groupFile.GetHashKey()] = groupFile;
                }
            }
            return groupFile;
        }

        /// <summary>
        /// This removes every message flagged deleted and adds its one-based sequence number to
        /// expungedIndices. Then, for each affected date, the group file is rewritten with only the
        /// surviving uids, so disk space is freed.
        /// </summary>
        public void Expunge(ArrayList expungedIndices)
        {
            // Rewrite all containers, but remove the expunged message
            // so we don't have deleted messages taking up disk space
            Dictionary<DateTime, List<MailMessage>> dateHT = new Dictionary<DateTime, List<MailMessage>>();
            List<MailMessage> tmpMessageArr;
            uint[] uidArr;
            MailMessage curMessage;
            GroupFile groupFile;
            long tmpSize = 0;
            int expungedIndex = -1;

            lock (messageArr)
            {
                for (; (expungedIndex + 1) < messageArr.Count; )
                {                    
                    expungedIndex++;
                    curMessage = (MailMessage)messageArr[expungedIndex];
                    
                    // remove message from mailbox
                    if (curMessage.Flags.isDeleted)
                    {
                        // The number recorded is the position in the list as it shrinks. Example:
                        // if messages 2 and 3 are both deleted, the result is 2 then 2, which
                        // matches how IMAP EXPUNGE renumbers after each removal.
                        expungedIndices.Add(expungedIndex + 1);
                        messageArr.RemoveAt(expungedIndex);
                        this.messageHash.Remove(curMessage.GetHashKey());

                        // dictionary should have the list so we can track messages in one list by date
                        if (!dateHT.ContainsKey(curMessage.InternalDate.Date))                        
                            dateHT[curMessage.InternalDate.Date] = new List<MailMessage>();

                        // The index steps back after RemoveAt so the message that moved into this
                        // slot is checked next.
                        expungedIndex--;
                    }
                    else
                        tmpSize += curMessage.Size;
                }

                // add the remaining messages of the affected dates to the 'dateHT'
                for (int i = 0; i < messageArr.Count; i++)
                {
                    curMessage = (MailMessage)messageArr[i];

                    if (dateHT.ContainsKey(curMessage.InternalDate.Date))
                    {
                        tmpMessageArr = (List<MailMessage>)dateHT[curMessage.InternalDate.Date];
                        tmpMessageArr.Add(curMessage);
                    }
                }

                // iterate the dictionary, each entry corresponds to one date
                foreach (DateTime date in dateHT.Keys)
                {
                    tmpMessageArr = (List<MailMessage>)dateHT[date];
                    groupFile = GetGroupFile(date);

                    if (groupFile != null)
                    {
                        try
                        {
                            uidArr = new uint[tmpMessageArr.Count];

                            for (int i = 0; i < tmpMessageArr.Count; i++)
                                uidArr[i] = ((MailMessage)tmpMessageArr[i]).Uid;

                            // Rewrite all filtered messages into the groupFile
                            groupFile.Rewrite(uidArr);

                            //Set new groupContainer for all filtered messages
                            for (int i = 0; i < tmpMessageArr.Count; i++)
                            {
                                curMessage = (MailMessage)tmpMessageArr[i];
                                curMessage.SetGroupFile(groupFile);
                            }
                        }
                        catch
                        { 
                            //oh well, we'll just try again another time
                        }
                    }
                    
                }

                // The size is recomputed from the survivors and is not decremented from the old
                // value.
                size = tmpSize;

                if (sizeUpdateEvent != null)
                    sizeUpdateEvent(name, size);

                if (expungeEvent != null)
                    expungeEvent(expungedIndices);

                SaveState(true);
            }
        }

        /// <summary>
        /// This removes every message whose date is more than the given number of days before
        /// today, in UTC. The whole group file of each affected date is emptied, because every
        /// message of that date falls on the same side of the cutoff.
        /// </summary>
        public void TrimDate(int days)
        {
            // Place holder for date datatype, concept for each date is a new file
            Hashtable dateHT = new Hashtable(); 
            uint[] uidArr;
            MailMessage curMessage;
            GroupFile groupFile;
            long newSize = 0;
            int trimIndex;
            DateTime delDate;
            DateTime curDate = System.DateTime.UtcNow; // trim on GMT so local time zones don't shift the cut-off

            delDate = curDate.AddDays(-days);

            lock (messageArr)
            {
                // sort mailbox by date
                messageArr.Sort();

                for (trimIndex = messageArr.Count - 1; trimIndex >= 0; trimIndex--)
                {                    
                    curMessage = (MailMessage)messageArr[trimIndex];
                    DateTime internalDate = curMessage.InternalDate;

                    // Only calendar dates are compared. Example: with days = 30 on the 31st,
                    // messages dated the 1st or earlier are removed.
                    if (internalDate.Date < delDate.Date)
                    {
                        messageArr.RemoveAt(trimIndex);
                        messageHash.Remove(curMessage.GetHashKey());

                        if (!dateHT.Contains(curMessage.InternalDate.Date))
                        {
                            dateHT.Add(curMessage.InternalDate.Date, true);
                        }
                    }
                    else
                    {
                        newSize += curMessage.Size;
                    }                                    
                }

                //after removing all messages based on date
                //loop according to distinct dates
                foreach (DateTime key in dateHT.Keys)
                {                    
                    groupFile = GetGroupFile(key);

                    // find the groupfile
                    if (groupFile != null)
                    {
                        // loop through each date, to delete all messages
                        try
                        {
                            uidArr = new uint[0];
                            groupFile.Rewrite(uidArr);
                        }
                        catch
                        {
                            //oh well, we'll just try again another time
                        }
                    }
                }
            }

            size = newSize;

            if (sizeUpdateEvent != null)
                sizeUpdateEvent(name, size);

            SaveState(true);
        }


        /// <summary>
        /// This drops the oldest messages until the total is below the limit. Example: with
        /// sizeInMB = 10, the limit is 10485760 bytes.
        /// </summary>
        public void Trim(int sizeInMB)
        {
            long sizeInBytes = (long)sizeInMB * 1024 * 1024;

            // Place holder for date datatype, concept for each date is a new file
            Dictionary<DateTime, List<MailMessage>> dateHT = new Dictionary<DateTime, List<MailMessage>>();

            List<MailMessage> tmpMessageArr;
            uint[] uidArr;
            MailMessage curMessage;
            GroupFile groupFile;
            int trimPosition = -1;
            long tmpSize = 0;
            long newSize = 0;

            // This returns without changes when the current size is already under the limit.
            if (Size < sizeInBytes)
                return;

            lock (messageArr)
            {
                // sort mailbox by date
                messageArr.Sort();

                // Sizes are summed from the newest message backward. The first message at which
                // the running total reaches the limit, and every older one, is trimmed. Example:
                // with a 100-byte limit and newest-first sizes 40, 50, 30, the 30-byte message and
                // everything older go, leaving 90.
                for (int i = messageArr.Count - 1; i >= 0; i--)
                {
                    curMessage = (MailMessage)messageArr[i];
                    tmpSize += curMessage.Size;

                    if (tmpSize < sizeInBytes)
                    {
                        newSize = tmpSize;
                        continue;
                    }

                    trimPosition = i;
                    break;
                }

                // Trim down to new size
                for (int i = trimPosition; i >= 0; i--)
                {
                    curMessage = (MailMessage)messageArr[i];

                    messageArr.RemoveAt(i);
                    messageHash.Remove(curMessage.GetHashKey());

                    if (!dateHT.ContainsKey(curMessage.InternalDate.Date))
                    {
                        dateHT[curMessage.InternalDate.Date] = new List<MailMessage>();
                    }
                    
                }

                // add non 'trimmmed' 
                for (int i = 0; i < messageArr.Count; i++)
                {
                    curMessage = (MailMessage)messageArr[i];

                    if (dateHT.ContainsKey(curMessage.InternalDate.Date))
                    {
                        tmpMessageArr = (List<MailMessage>)dateHT[curMessage.InternalDate.Date];
                        tmpMessageArr.Add(curMessage);
                    }
                }

                foreach (DateTime date in dateHT.Keys)
                {
                    tmpMessageArr = (List<MailMessage>)dateHT[date];
                    groupFile = GetGroupFile(date);

                    if (groupFile != null)
                    {
                        try
                        {
                            uidArr = new uint[tmpMessageArr.Count];

                            // Copy over uids
                            for (int i = 0; i < tmpMessageArr.Count; i++)
                                uidArr[i] = ((MailMessage)tmpMessageArr[i]).Uid;

                            // Rewrite all filtered messages into the groupFile
                            groupFile.Rewrite(uidArr);

                            //Set new groupContainer for all filtered messages
                            for (int i = 0; i < tmpMessageArr.Count; i++)
                            {
                                curMessage = (MailMessage)tmpMessageArr[i];
                                curMessage.SetGroupFile(groupFile);
                            }
                        }
                        catch {
                            //oh well, we'll just try again another time
                        }
                    }
                }
            }

            size = newSize;

            if (sizeUpdateEvent != null)
                sizeUpdateEvent(name, size);

            SaveState(true);
        }

        /// <summary>
        /// This returns Accessed when exclusive access is asked for while anyone holds the folder,
        /// and Locked when a shared request meets an exclusive holder. Otherwise it grants access
        /// and counts the sessions.
        /// </summary>
        public MailboxAccessReplyType RequestAccess(bool exclusiveAccess)
        {
            if (exclusiveAccess && accessState != MailboxAccessType.None)
                return MailboxAccessReplyType.Accessed;

            else
            {
                switch (accessState)
                {
                    case MailboxAccessType.Exclusive:
                        return MailboxAccessReplyType.Locked;

                    case MailboxAccessType.Shared:

                        if (exclusiveAccess)
                            return MailboxAccessReplyType.Accessed;
                  
                        connectedSessions++;
                        return MailboxAccessReplyType.OK;

                    case MailboxAccessType.None:

                        if (exclusiveAccess)
                            accessState = MailboxAccessType.Exclusive;
                  
                        else
                            accessState = MailboxAccessType.Shared;

                        connectedSessions = 1;
                        return MailboxAccessReplyType.OK;
                }
            }

            return MailboxAccessReplyType.OK;
        }

        /// <summary>
        /// Releasing exclusive access always frees the folder. Shared access is freed only when the
        /// last session leaves.
        /// </summary>
        public void ReleaseAccess()
        {
            switch (accessState)
            {
                case MailboxAccessType.Exclusive:
                    connectedSessions = 0;
                    accessState = MailboxAccessType.None;
                    break;

                case MailboxAccessType.Shared:
                    connectedSessions--;

                    if (connectedSessions == 0)
                        accessState = MailboxAccessType.None;

                    break;
            }
        }

        /// <summary>
        /// The flag names are matched case-insensitively and split on single spaces. Unknown words,
        /// including \RECENT, are ignored. The stored size is the text length in characters.
        /// </summary>
        public void AppendMessage(string flagsStr, DateTime internalDate, string messageText)
        {
            lock (messageArr)
            {
                // The uid is taken and the text written to the group file under the list lock, so
                // concurrent appends cannot interleave.
                string [] flags = flagsStr.ToUpperInvariant().Split(' ');

                uint msgUid = GetUid();
                MessageFlags msgFlags = new MessageFlags();
                GroupFile groupFile = GetGroupFile(internalDate);
                groupFile.AddFromText(ref messageText, msgUid);

                foreach (string flag in flags)
                {
                    switch (flag)
                    {
                        case "\\ANSWERED":
                            msgFlags.isAnswered = true;
                            break;
                        case "\\DELETED":
                            msgFlags.isDeleted = true;
                            break;
                        case "\\DRAFT":
                            msgFlags.isDraft = true;
                            break;
                        case "\\FLAGGED":
                            msgFlags.isFlagged = true;
                            break;
                        case "\\RECEIPTCHECKED":
                            msgFlags.isReceiptChecked = true;
                            break;
                        case "\\SEEN":
                            msgFlags.isSeen = true;
                            break;
                    }
                }

                MailMessage message = new MailMessage(groupFile, msgUid, internalDate,
                                                      messageText.Length, msgFlags);

                AddMessage(message);
            }
        }

        /// <summary>
        /// Positions are one-based, and any position outside 1 to Count returns null. Every call,
        /// hit or miss, restarts the cache timeout.
        /// </summary>
        public MailMessage GetMessage(int position)
        {
            MailMessage message = null;

            lock (messageArr)
            {
                if ((position > 0) && (position <= messageArr.Count))
                    message = ((MailMessage)messageArr[position - 1]);
            }

            lastMessageAccess = Environment.TickCount;
            messagesAccessed = true;
            return message;
        }

        public void FreeMemory()
        {
            if (messagesAccessed)
            {
                // TickCount is a signed 32-bit millisecond counter that wraps after about 24.9
                // days. A current value below the last access is taken as a wrap and frees memory
                // at once. Example: with the default of 300000 ms, caches are freed once 5 minutes
                // pass without a GetMessage call.
                if (Environment.TickCount < lastMessageAccess || Environment.TickCount > lastMessageAccess + messageCacheTimeout)
                {
                    // lock writing of messages
                    // this method is iterator thread sensitive, so take care...
                    lock (messageArr)
                    {
                        // Each entry is cast to MimeReader, so every item in the list has to be
                        // one.
                        foreach (MimeReader message in messageArr)
                            message.FreeMemory();
                    }

                    messagesAccessed = false;
                    lastMessageAccess = Environment.TickCount;
                }
            }
        }

        public MailMessage GetMessage(uint uidValidityValue, uint uid)
        {
            // 4294967295 is uint.MaxValue, and it means "use this folder's own UID validity".
            // Lookup goes by uid alone, and the validity value is not compared.
            if (uidValidityValue == 4294967295)
                uidValidityValue = this.uidValidityValue;                

            MailMessage message = null;
            lastMessageAccess = Environment.TickCount;
            messagesAccessed = true;

            lock (messageArr)
            {
                if (messageHash.ContainsKey(uid))
                    message = (MailMessage)messageHash[uid];
            }

            return message;
        }

        public int GetRecentCount()
        {
            int count = 0;

            lock (messageArr)
            {
                foreach (MailMessage message in messageArr)
                {
                    if (message.Flags.isRecent)
                        count++;
                }
            }

            return count;
        }

        public int GetUnseenCount()
        {
            int count = 0;

            lock (messageArr)
            {
                foreach (MailMessage message in messageArr)
                {
                    if (!message.Flags.isSeen)
                        count++;
                }
            }

            return count;
        }

        /// <summary>
        /// This returns the one-based position of the first unseen message, or 0 when all messages
        /// have been seen.
        /// </summary>
        public int GetFirstUnseenPosition()
        {
            int idx;
            MailMessage message = null;

            lock (messageArr)
            {
                for (idx = 0; idx < messageArr.Count; idx++)
                {
                    message = (MailMessage)messageArr[idx];

                    if (!message.Flags.isSeen)
                        return (idx + 1);
                }
            }

            return 0;
        }

        /// <summary>
        /// This increments the last uid before returning it, so uids start at lastUid + 1. It does
        /// not take a lock; the callers that add messages hold the list lock.
        /// </summary>
        public uint GetUid()
        {
            return ++lastUid;
        }

        /// <summary>
        /// This is the last entry in the list, which callers treat as the highest uid.
        /// </summary>
        private MailMessage HighMessage
        {
            get
            {
                MailMessage message = null;

                lock (messageArr)
                {
                    if (messageArr.Count > 0)
                        message = (MailMessage)messageArr[messageArr.Count - 1];
                }
                    
                return message;
            }
        }

        /// <summary>
        /// This is the first entry in the list, which callers treat as the lowest uid.
        /// </summary>
        private MailMessage LowMessage
        {
            get
            {                
                MailMessage message = null;

                lock (messageArr)
                {
                    if (messageArr.Count > 0)
                        message = (MailMessage)messageArr[0];

                }

                return message;                
            }
        }

        public MessageID[] GetMessageSet(string messageSetStr, bool byUid)
        {
            ArrayList messageIdList = new ArrayList();            
            string [] messageSetArr = messageSetStr.Split(new Char [] {','});
            string firstSetMember, secondSetMember;
            int colonIndex;

            MailMessage message;
            uint uidValue;
            uint requestedUid;

            MailMessage tmpMessage = null;
            // In sequence-number mode this is only used as the upper clamp for the second member.
            // It holds the message count, not a UID validity. It is read without the list lock.
            uint localUidValidity = (uint)messageArr.Count;

            List<MailMessage> tmpMessageArr;
            
            lock (messageArr)
            {
                tmpMessageArr = new List<MailMessage>(messageArr);
            }

            // in the case that the mail folder has no messages
            if (tmpMessageArr.Count == 0)
                return new MessageID[0];

            // Each comma-separated member is either "n" or "a:b". A single value is treated as a
            // range from n to n.
            foreach (string setMemberStr in messageSetArr)
            {
                colonIndex = setMemberStr.IndexOf(":");

                if (colonIndex != -1)
                {
                    firstSetMember = setMemberStr.Substring(0, colonIndex);
                    secondSetMember = setMemberStr.Substring(colonIndex + 1, setMemberStr.Length - colonIndex - 1);
                }

                else
                    firstSetMember = secondSetMember = setMemberStr;

                // ### get location value ###
                // get the lowest message value
                if (firstSetMember == "*")
                {
                    uidValue = LowMessage.Uid;
                }
                // get the specified lowest message value
                else
                {
                    try
                    {
                        uidValue = Convert.ToUInt32(firstSetMember);

                        // In UID mode the start becomes the first message whose uid is at least
                        // the requested value. A request below the lowest uid is raised to it. If
                        // no message qualifies, the whole result is empty.
                        if (byUid)
                        {
                            // correct the uid if the uid they supplied purposefully does not
                            // exist in our system (or any system, can't fetch it)
                            if (uidValue < LowMessage.Uid)
                                uidValue = LowMessage.Uid;

                            // loop through all messages starting from beginning until we hit the first
                            // uid >= uidValue supplied. Results in the first message to add to the output
                            tmpMessage = null;
                            foreach (MailMessage msg in tmpMessageArr)
                            {
                                if (msg.Uid >= uidValue)
                                {
                                    tmpMessage = msg;
                                    break;
                                }
                            }
                            

                        }
                        else
                        {
                            // In sequence mode positions are one-based. A value of 0 is raised to
                            // 1, and a position past the end makes GetMessage return null, which
                            // empties the whole result.
                            if (uidValue < 1)
                                uidValue = 1;

                            tmpMessage = GetMessage((int)uidValue);
                        }

                        // all throw conditions - (no messages... can't do this operation...)
                        if (tmpMessage == null)
                            return new MessageID[0];

                        uidValue = tmpMessage.Uid;
                    }
                    catch
                    {
                        throw new Exception("Bad message id data");
                    }
                }

                // ### get destination value ###
                uint destUidValue;
                // get highest message value
                if (secondSetMember == "*")
                {
                    destUidValue = HighMessage.Uid;
                }
                // get specified highest location value
                else
                {
                    // This conversion happens outside the try block, so a non-numeric end value
                    // throws the conversion's own exception instead of "Bad message id data".
                    requestedUid = Convert.ToUInt32(secondSetMember);

                    try
                    {
                        if (byUid)
                        {
                            if (requestedUid > HighMessage.Uid)
                                requestedUid = HighMessage.Uid;

                            // loop through all msgs checking ones <= our uid to find the highest
                            //  uid <= our uidvalue* supplied for the set
                            tmpMessage = null;
                            // This stops at the first uid above the request, so it relies on the
                            // snapshot being in ascending uid order. The result is the highest uid
                            // not above the request.
                            foreach (MailMessage msg in tmpMessageArr)
                            {
                                if (msg.Uid > requestedUid)
                                    break;
                                tmpMessage = msg;
                            }
                        }
                        else
                        {
                            if (requestedUid > localUidValidity)     
                                requestedUid = localUidValidity;

                            tmpMessage = GetMessage((int)requestedUid);
                        }

                        if (tmpMessage == null)
                            continue;

                        destUidValue = tmpMessage.Uid;
                    }
                    catch
                    {
                        throw new Exception("Bad message id data");
                    }
                }



                // Reversed ranges such as "9:3" are swapped, so they select the same messages as
                // "3:9".
                if (destUidValue < uidValue)
                {
                    uint tmpVal = destUidValue;
                    destUidValue = uidValue;
                    uidValue = tmpVal;
                }

                // messageArr is sorted based on UID
                for (int i = 0; i < tmpMessageArr.Count; i++)
                {
                    message = (MailMessage)tmpMessageArr[i];

                    if (message.Uid >= uidValue && message.Uid <= destUidValue)
                    {
                        // The second value is the one-based sequence number within the snapshot.
                        // Overlapping members add each message only once, provided MessageID
                        // compares by value.
                        MessageID msgID = new MessageID(message.Uid, i + 1);

                        if (!messageIdList.Contains(msgID))
                        {
                            messageIdList.Add(msgID);
                        }
                    }
                }
            }

            return (MessageID[])messageIdList.ToArray(typeof(MessageID));
        }

        public void Rebuild()
        {
            string[] messageFiles = Directory.GetFiles(rootDirectory, "*.eml");
            string[] groupFiles = Directory.GetFiles(rootDirectory, "*.grp");

            string tmpFileName;
            DateTime fileDate;
            MailMessage message;
            List<MailMessage> tmpMessageArr = new List<MailMessage>();
            Dictionary<uint, MailMessage> tmpMessageHt = new Dictionary<uint, MailMessage>();
            GroupFile groupFile;
            ArrayList tmpGroupFileArr = new ArrayList();
            Dictionary<string, GroupFile> tmpGroupFileHT = new Dictionary<string, GroupFile>();
            long messageSize = 0;
         
            lock (serialLockObj)
            {
                foreach (string messageFile in groupFiles)
                {
                    try
                    {
                        groupFile = new GroupFile(messageFile);
                        tmpFileName = groupFile.GetHashKey();

                        if (tmpGroupFileHT.ContainsKey(tmpFileName))
                            groupFile = (GroupFile)tmpGroupFileHT[tmpFileName];

                        else
                        {
                            tmpGroupFileHT[tmpFileName] = groupFile;
                            tmpGroupFileArr.Add(groupFile);
                        }

                        GroupFileItem [] elements = groupFile.Items;

                        for (int i = 0; i < elements.Length; i++)
                        {
                            // A null entry marks the end of the used slots in Items.
                            if (elements[i] == null)
                                break;

                            lastUid = Math.Max(lastUid, elements[i].uid);

                            uint messageUid = elements[i].uid;
                            

                            // A uid already taken by an earlier group file is replaced with the
                            // next free uid, and the group file entry is updated.
                            bool changed = false;
                            while (tmpMessageHt.ContainsKey(messageUid))
                            {
                                changed = true;
                                messageUid = ++lastUid;
                            }

                            if (changed)
                                groupFile.ChangeUid(i, lastUid);

                            // Rebuilt messages take their date from the group file and get only
                            // the first flag set. All other flags are lost.
                            message = new MailMessage(groupFile, elements[i].uid, groupFile.Date, (int)elements[i].Size, new MessageFlags(true, false, false, false, false, false, false));
                            tmpMessageArr.Add(message);
                            tmpMessageHt[message.GetHashKey()] = message;

                            messageSize += message.Size;
                        }

                    }
                    catch
                    {
                        // skip group files that can't be read
                    }
                }

                foreach( string messageFile in messageFiles )
                {
                    try
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(messageFile);
                        // A loose .eml file is grouped by its last write time, which becomes its
                        // internal date. It receives a fresh uid.
                        fileDate = fileInfo.LastWriteTime;
                        
                          tmpFileName = GroupFile.GetHashKey(fileDate);

                          if (tmpGroupFileHT.ContainsKey(tmpFileName))
                              groupFile = (GroupFile)tmpGroupFileHT[tmpFileName];

                          else
                          {
                              groupFile = new GroupFile(fileInfo.DirectoryName, fileDate);
                              tmpGroupFileHT[tmpFileName] = groupFile;                          
                              tmpGroupFileArr.Add(groupFile);

                          }
                        
                        // The file is moved into the group file and then deleted, so a second
                        // Rebuild does not import it again.
                        groupFile.Add(messageFile, ++lastUid, true);

                        message = new MailMessage(groupFile, lastUid, fileDate, (int)fileInfo.Length, new MessageFlags(true, false, false, false, false, false, false));                       
                        tmpMessageArr.Add(message);
                        tmpMessageHt.Add(message.GetHashKey(), message);
                        messageSize += message.Size;
                        File.Delete(messageFile);

                   
                    }
                    catch
                    {
                        // skip message files that can't be imported
                    }
                  

                }

                // Save loaded state
                try
                {
                    tmpMessageArr.Sort();

                    size = messageSize;

                    // The new list, hash and group map are swapped in only after both scans
                    // finish, under the serial lock but without the message list lock.
                    messageArr = tmpMessageArr;
                    messageHash = tmpMessageHt;
                    groupFileHT = tmpGroupFileHT;
                    SaveState(true);
                }
                catch
                {
                }
            }
        }        

        /// <summary>
        /// The rewrite argument is ignored, and the whole index is always written.
        /// </summary>
        public void SaveState(bool rewrite)
        {
            this.Serialize();
        }

        /// <summary>
        /// This throws only for a missing root path. Any other failure gives null.
        /// </summary>
        public static Mailbox Get(string rootPath, string name)
        {
            Mailbox mailbox = null;

            if (!Directory.Exists(rootPath))
                throw new Exception(
                    String.Format(CultureInfo.InvariantCulture, "Mailbox root path '{0}' does not exist", rootPath));

            try
            {
                mailbox = new Mailbox(rootPath, name);
            }
            catch
            { 
                // return null, we can't get the mailbox for one reason or another
            }

            return mailbox;
        }

        /// <summary>
        /// An existing index is reopened and its UID validity raised by one, so clients drop cached
        /// uids. This always returns true.
        /// </summary>
        public static bool Create(string rootPath, string name, out Mailbox mailbox)
        {
            if (File.Exists(Path.Combine(rootPath, "mailbox.cfg")))
            {
                mailbox = Mailbox.Get(rootPath, name);
                // Get returns null when the constructor throws, and in that case this line throws.
                mailbox.uidValidityValue++;
            }
            else
                mailbox = new Mailbox(rootPath, name);

            mailbox.SaveState(true);

            return true;
        }

        /// <summary>
        /// This reads an index file in the same record layout whatever its key. The header count is
        /// skipped and records are read until the data ends. Any read error makes the method return
        /// null.
        /// </summary>
        public static FolderInfo Deserialize(string path)
        {            
            FolderInfo folderInfo = new FolderInfo();

            try
            {
                using (BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    reader.ReadInt64();
                  
                    folderInfo.uidValidityValue = reader.ReadUInt32();
                    folderInfo.lastUid = reader.ReadUInt32();
                    folderInfo.noSelect = reader.ReadBoolean();
                    folderInfo.size = reader.ReadInt64();
                    reader.ReadInt32();
                    ArrayList list = new ArrayList();

                    while (reader.PeekChar() != -1)
                    {
                        MailMessageInfo message;
                        uint messageUid;
                        int messageLength;
                        DateTime internalDate;
                        MessageFlags messageFlags;

                        message = new MailMessageInfo();
                        messageUid = reader.ReadUInt32();
                        messageLength = reader.ReadInt32();
                        internalDate = DateTime.FromFileTime(reader.ReadInt64());
                        messageFlags = new MessageFlags();
                        messageFlags.FullValue = reader.ReadUInt32();

                        message.uid = messageUid;
                        message.size = messageLength;
                        message.internalDate = internalDate;
                        message.flags.isAnswered = messageFlags.isAnswered;
                        message.flags.isDeleted = messageFlags.isDeleted;
                        message.flags.isDraft = messageFlags.isDraft;
                        message.flags.isFlagged = messageFlags.isFlagged;
                        message.flags.isRecent = messageFlags.isRecent;
                        message.flags.isSeen = messageFlags.isSeen;

                        list.Add(message);
                    }

                    folderInfo.messages = (MailMessageInfo[])list.ToArray(typeof(MailMessageInfo));
                }
            }
            catch
            {
                return null;
            }

            return folderInfo;
        }

        /// <summary>
        /// This writes the index with the older key. Deserialize then treats the file as old-key
        /// and imports any loose .eml files.
        /// </summary>
        public static void Serialize(string path, FolderInfo folderInfo)
        {
            // should be mailbox.cfg
            string filePath = Path.Combine(path, "mailbox.cfg");
            Stream stream = null;
            BinaryWriter writer = null;

            // The messages are sorted by their own comparison first, so the records are written in
            // that order.
            Array.Sort(folderInfo.messages);

            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                stream = new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None));
                writer = new BinaryWriter(stream, System.Text.Encoding.Default);

                writer.Write(1144920696791929707L);
                writer.Write(folderInfo.uidValidityValue);
                writer.Write(folderInfo.lastUid);
                writer.Write(folderInfo.noSelect);
                writer.Write(folderInfo.size);
                writer.Write(folderInfo.messages.Length);
     
                for (int i = 0; i < folderInfo.messages.Length; i++)
                {
                    writer.Write(folderInfo.messages[i].uid);
                    writer.Write(folderInfo.messages[i].size);
                    writer.Write(folderInfo.messages[i].internalDate.ToFileTime());
                    writer.Write(folderInfo.messages[i].flags.FullValue);
                }
            }
            catch
            {
            }
            finally
            {
                if (writer != null)
                    writer.Close();

                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// This matches Serialize(string, FolderInfo) except that it writes the current key, so
        /// loading skips the .eml import.
        /// </summary>
        public static void SerializeV2(string path, FolderInfo folderInfo)
        {
            string filePath = Path.Combine(path, "mailbox.cfg");
            Stream stream = null;
            BinaryWriter writer = null;

            Array.Sort(folderInfo.messages);


            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                stream = new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None));
                writer = new BinaryWriter(stream, System.Text.Encoding.Default);

                writer.Write(1098820046022180099L);
                writer.Write(folderInfo.uidValidityValue);
                writer.Write(folderInfo.lastUid);
                writer.Write(folderInfo.noSelect);
                writer.Write(folderInfo.size);
                writer.Write(folderInfo.messages.Length);

                for (int i = 0; i < folderInfo.messages.Length; i++)
                {
                    writer.Write(folderInfo.messages[i].uid);
                    writer.Write(folderInfo.messages[i].size);
                    writer.Write(folderInfo.messages[i].internalDate.ToFileTime());
                    writer.Write(folderInfo.messages[i].flags.FullValue);
                }
            }
            catch
            {
            }
            finally
            {
                if (writer != null)
                    writer.Close();

                if (stream != null)
                    stream.Close();
            }
        }

        private string SharingXmlPath_Live { get { return Path.Combine(RootDirectory, "sharing.xml"); } }
        private string SharingXmlPath_Temp { get { return Path.Combine(RootDirectory, "sharing.tmp"); } }
        private string SharingXmlPath_Backup { get { return Path.Combine(RootDirectory, "sharing.bak"); } }

        /// <summary>
        /// Share ids are stored lowercased, so ids differing only in case replace each other.
        /// </summary>
        public void AddShare(Share share)
        {
            lock (sharesHT.SyncRoot)
                sharesHT[share.ID.ToLowerInvariant()] = share;
        }

        public void RemoveShare(string id)
        {
            lock (sharesHT.SyncRoot)
                sharesHT.Remove(id.ToLowerInvariant());
        }

        public Share[] Shares
        {
            get
            {
                Share[] shares = null;
                lock (sharesHT.SyncRoot)
                    shares = new ArrayList(sharesHT.Values).ToArray(typeof(Share)) as Share[];

                return shares;
            }
        }

        /// <summary>
        /// Any read failure is swallowed and leaves the folder without shares. The domain argument
        /// is not used.
        /// </summary>
        public void LoadShares(Domain domain)
        {
            try
            {
                ReadShares();
            }
            catch (Exception)
            {
                // we just won't have shares, then... but at least the whole system won't crash
            }
        }

        /// <summary>
        /// The XML is written to the temporary file first and then committed through the backup and
        /// rename. A failure partway through leaves the live file untouched.
        /// </summary>
        public void SaveShareXml()
        {
            XmlTextWriter writer = null;
            lock (sharingFileLockObject)
            {
                try
                {
                    writer = new XmlTextWriter(SharingXmlPath_Temp, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Permissions");

                    // write out the shares
                    foreach(Share share in Shares)
                    {
                        writer.WriteStartElement("Share");
                        // Type "1" marks a group share and "2" a user share. ReadShares checks
                        // only for "1".
                        writer.WriteAttributeString("Type", (share.IsShareuserUserGroup) ? "1" : "2");
                        writer.WriteAttributeString("ID", share.ID);
                        writer.WriteAttributeString("Access", share.Permission.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();

                    // commit the file (backup, rename)
                    DataManager.CommitTempFile(SharingXmlPath_Temp, SharingXmlPath_Backup, SharingXmlPath_Live);
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// This loads the shares only once per instance. The flag is set in finally, so an
        /// unreadable file is also not retried. A missing file returns false and leaves the flag
        /// unset.
        /// </summary>
        public bool ReadShares()
        {
            ArrayList shares = new ArrayList();
            XmlTextReader reader = null;
            string sShareType = null;
            string sShareID = null;
            string sAccessType = null;
            int numAttributes;
            SharingPermission sharePermission;

            lock (sharingFileLockObject)
            {
                if (sharesLoaded)
                    return true;
                if (!File.Exists(SharingXmlPath_Live))
                    return false;

                try
                {
                    reader = new XmlTextReader(SharingXmlPath_Live);
                    // DTDs are ignored and no resolver is set, so the file cannot pull in external
                    // entities.
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        // Load each of the shares and add them to the share array list
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "share")
                        {
                            sShareType = sShareID = sAccessType = null;

                            numAttributes = reader.AttributeCount;
                            for (int i = 0; i < numAttributes; i++)
                            {
                                reader.MoveToAttribute(i);

                                switch (reader.Name.ToLowerInvariant())
                                {
                                    case "type":
                                        sShareType = reader.Value;
                                        break;
                                    case "id":
                                        sShareID = reader.Value;
                                        break;
                                    case "access":
                                        sAccessType = reader.Value;
                                        break;
                                }
                            }

                            // Make sure we got the minimum
                            try
                            {
                                // A share missing an attribute, or with an access value that is
                                // not a SharingPermission name, is skipped.
                                if(sShareID != null && sShareType != null && sAccessType != null)
                                {
                                    sharePermission = (SharingPermission)Enum.Parse(typeof(SharingPermission), sAccessType, true);
                                    shares.Add(new Share(sShareID, (sShareType == "1"), sharePermission));
                                }
                            }
                            catch
                            { 
                                // just dump this one
                                continue;
                            }
                        }
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (reader != null)
                        reader.Close();

                    sharesLoaded = true;
                }
            }

            // Populate the shares hashtable
            lock (sharesHT.SyncRoot)
            {
                sharesHT.Clear();
                foreach (Share share in shares)
                {
                    AddShare(share);
                }
            }

            return true;
        }
    }
}
