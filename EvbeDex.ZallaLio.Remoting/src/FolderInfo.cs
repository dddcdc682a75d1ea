using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// This class provides quick access to information about a folder that 
	/// contains messages
	/// </summary>
	[Serializable]
	public class FolderInfo
	{
		/// <summary>
		/// Total messages in this particular folder that currently have a deleted flag.
		/// </summary>
		protected int _DeletedMessages;
		/// <summary>
		/// Total messages in this particular folder.
		/// </summary>
		protected int _TotalMessages;
		/// <summary>
		/// Represents how many unread messages are in this folder.
		/// </summary>
		protected int _UnreadCount = 0;
		/// <summary>
		/// The name of this particular folder.
		/// </summary>
		protected string _Name = string.Empty;
		
		/// <summary>
		/// The constructor with a name, deleted messages, and total message count.
		/// </summary>
		/// <param name="name">The name of this folder.</param>
		/// <param name="deletedMessages">Total messages in this particular folder that currently have a deleted flag.</param>
		/// <param name="totalMessages">Total messages in this particular folder.</param>
		public FolderInfo(string name, int deletedMessages, int totalMessages) 
		{
			// The unread count is not a constructor parameter and stays at 0 until it is set.
			_Name = name;
			_DeletedMessages = deletedMessages;
			_TotalMessages = totalMessages;
		}

		/// <summary>
		/// The basic constructor
		/// </summary>
		public FolderInfo() {}

		/// <summary>
		/// The name of this folder.
		/// </summary>
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		/// <summary>
		/// Total messages in this particular folder that currently contain a deleted flag.
		/// </summary>
		public int DeletedMessages
		{
			// No check ties deleted and unread counts to the total; callers have to keep them
			// consistent.
			get
			{
				return _DeletedMessages;
			}
			set
			{
				_DeletedMessages = value;
			}
		}
		
		/// <summary>
		/// Total messages in this particular folder.
		/// </summary>
		public int TotalMessages
		{
			get
			{
				return _TotalMessages;
			}
			set
			{
				_TotalMessages = value;
			}
		}

		/// <summary>
		/// Represents how many unread messages are in this folder.
		/// </summary>
		public int UnreadCount
		{
			get
			{
				return _UnreadCount;
			}
			set
			{
				_UnreadCount = value;
			}
		}
	}
}
