using System.Collections.Generic;
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// This class represents a message in a folder within SmarterMail and allows access to metadata about a message.
	/// </summary>
	[Serializable]
	public class MessageInfo
	{
		/// <summary>
		/// Represents an empty MessageInfo
		/// </summary>
		public static MessageInfo Empty = new MessageInfo(UInt32.MaxValue,UInt32.MaxValue);
		/// <summary>
		/// The subject of the message.
		/// </summary>
		protected string subject = "";
		/// <summary>
		/// The sender of the message.
		/// </summary>
		protected string from = "";
		/// <summary>
		/// The recipients of the message.
		/// </summary>
		protected string to = "";
		/// <summary>
		/// The message size.
		/// </summary>
		protected int size = 0;
		/// <summary>
		/// Determine if this message has attachments.
		/// </summary>
		protected bool _HasAttachments = false;
		/// <summary>
		/// The recipients of the message.
		/// </summary>
		protected string[] recipients = new string[0];		
		/// <summary>
		/// The date the mesage was sent.
		/// </summary>
		protected DateTime dateSent = DateTime.MinValue;
		/// <summary>
		/// The message "unique identifier".
		/// </summary>
		protected uint uid = UInt32.MaxValue;
		/// <summary>
		/// The UID of the folder containing this message.
		/// </summary>
		protected uint uidValidityValue = UInt32.MaxValue;
		/// <summary>
		/// True if the message was flagged as low importance.
		/// </summary>
		public bool importanceLow = false;
		/// <summary>
		/// True if the message was flagged as high importance.
		/// </summary>
		public bool importanceHigh = false;
		/// <summary>
		/// The internal date of the message.
		/// </summary>
		protected DateTime internalDate = DateTime.MinValue;
		/// <summary>
		/// The flags applied to the message.
		/// </summary>
		protected MessageFlags messageFlags = new MessageFlags();
		/// <summary>
		/// Specially formatted message information.
		/// </summary>
		protected string extraInfo = "";
		/// <summary>
		/// Determines if the message is a calendar invite or not.
		/// </summary>
		protected bool _IsCalendar = false;

		/// <summary>
		/// The string that appears in the fields of a reply of this message
		/// </summary>
		public string To
		{
			get
			{
				return to;
			}
			set
			{
				to = value;
			}
		}

		/// <summary>
		/// The string that appears in the fields of a reply of this message
		/// </summary>
		public string From
		{
			get
			{
				return from;
			}
			set
			{
				from = value;
			}
		}


		/// <summary>
		/// Cloned array of recipients in this message.
		/// </summary>
		public string[] Recipients
		{
			get
			{
				// The getter hands back a copy, so changing the returned array leaves the stored
				// recipients unchanged, while the setter keeps the caller's array itself.
				return (string[])recipients.Clone();
			}
			set
			{
				recipients = value;
			}
		}

		/// <summary>
		/// The string that appears in the fields of a reply of this message
		/// </summary>
		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}

		/// <summary>
		/// Total size of the message in bytes
		/// </summary>
		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		/// <summary>
		/// The unique identifier of this particular message
		/// </summary>
		public UInt32 Uid
		{
			get
			{
				return uid;
			}
		}
		/// <summary>
		/// The value of the folder's UID, used in conjuction with <see cref="Uid"/> to identify this message
		/// </summary>
		public uint UidValidityValue
		{
			get
			{
				return uidValidityValue;
			}
		}

		/// <summary>
		/// An array of IMAP compliant flags indicating this message's current state
		/// </summary>
		public MessageFlags MessageFlags
		{
			get
			{
				return messageFlags;
			}
			set
			{
				messageFlags = value;
			}
		}

		/// <summary>
		/// More detailed information about this message, used by the web interface
		/// </summary>
		public string ExtraInfo
		{
			get
			{
				return extraInfo;
			}
			set
			{
				extraInfo = value;
			}
		}
		/// <summary>
		/// The date the message was sent
		/// </summary>
		public DateTime DateSent
		{
			get
			{
				return dateSent;
			}
			set
			{
				dateSent = value;
			}
		}

		/// <summary>
		/// The date this message was received
		/// </summary>
		public DateTime InternalDate
		{
			get
			{
				return internalDate;
			}
			set
			{
				internalDate = value;
			}
		}
		/// <summary>
		/// Determine if this message has any attachments.
		/// </summary>
		public bool HasAttachments
		{
			get
			{
				return _HasAttachments;
			}
			set
			{
				_HasAttachments = value;
			}
		}

		/// <summary>
		/// Determine if this message is an appointment/meeting request.
		/// </summary>
		public bool IsCalendar
		{
			get
			{
				return _IsCalendar;
			}
			set
			{
				_IsCalendar = value;
			}
		}

		/// <summary>
		/// A friendly string form of the size (e.g. 1k for less than a kilobyte, 1,320k for more than 1k, etc)
		/// </summary>
		public string SizeFriendlyString
		{
			get
			{
				// Sizes under 1024 bytes show as 1k, not 0k; above that the division truncates, so
				// 2047 bytes also shows as 1k.
				if(size < 1024)
					return "1k";
				else
					return string.Format("{0:n0}k", (size / 1024));
			}
		}

		/// <summary>
		/// Create a new MessageInfo with specified UID and UidValidityValue
		/// </summary>
		/// <param name="uid">The UID of this message</param>
		/// <param name="uidValidityValue">The UidValidityValue of this message.</param>
		public MessageInfo(UInt32 uid, uint uidValidityValue)
		{
			this.uid = uid;
			this.uidValidityValue = uidValidityValue;
		}

		/// <summary>
		/// Formats the unique message information into a string.
		/// </summary>
		/// <returns>String containing the unique message information</returns>
		public override string ToString()
		{
			return string.Format("uid = {0}\r\ninternal date = {1}\r\nfrom = {2}\r\ndate = {3}\r\nsubject = {4}", this.uid, this.internalDate.ToShortDateString(), this.from, this.dateSent.ToShortDateString(), this.subject);
		}
		/// <summary>
		/// Determines if the specified object is a MessageInfo and contains equivalent information.
		/// </summary>
		/// <param name="obj">Object to compare against</param>
		/// <returns>True if equivalent, False if different</returns>
		public override bool Equals(object obj)
		{
			// Any object that is not a MessageInfo, and null, returns false.
			MessageInfo cmp = obj as MessageInfo;
			if(cmp == null)
				return false;

			// Size, recipients, flags, importance and HasAttachments are left out, so two copies
			// that differ only in those compare equal.
			if(cmp.uid == uid && cmp.uidValidityValue == uidValidityValue && cmp.subject == subject && cmp.from == from && cmp.dateSent == dateSent && cmp.internalDate == internalDate && cmp.extraInfo == extraInfo)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Gets the unique hash code for this particular MessageInfo object.
		/// </summary>
		/// <returns>Unique hash code</returns>
		public override int GetHashCode()
		{
			// The hash uses the internal date only to the minute and with the current culture, and
			// leaves out dateSent and extraInfo; it stays consistent with Equals because every
			// field it reads is also compared there.
			string test = uid.ToString() + uidValidityValue.ToString()+from+subject+internalDate.ToShortDateString()+internalDate.ToShortTimeString();
			return test.GetHashCode();
		}
		/// <summary>
		/// Equals operator to test two MessageInfo objects
		/// </summary>
		/// <param name="lhs">Left hand object to compare</param>
		/// <param name="rhs">Right hand object to compare</param>
		/// <returns>True when the objects are equal, False when they are different.</returns>
		public static bool operator ==(MessageInfo lhs, MessageInfo rhs)
		{
			// The casts to object keep this check, and the two null checks below, from calling
			// this operator again and recursing.
			if((object)rhs == (object)lhs)
				return true;
			if((object)rhs == null)
				return false;
			if((object)lhs == null)
				return false;
			// This repeats the field list in Equals and must be kept in step with it, or == and
			// Equals will disagree.
			if( (lhs.UidValidityValue == rhs.UidValidityValue) && (lhs.Uid == rhs.Uid) && (rhs.subject == lhs.subject) && (rhs.from == lhs.from) && (rhs.dateSent == lhs.dateSent) && (rhs.internalDate == lhs.internalDate) && (rhs.extraInfo == lhs.extraInfo) )
				return true;
			return false;
		}
		/// <summary>
		/// Not-Equals operator to test two MessageInfo objects
		/// </summary>
		/// <param name="lhs">Left hand object to compare</param>
		/// <param name="rhs">Right hand object to compare</param>
		/// <returns>True when the objects are not equal, False when they are equal.</returns>
		public static bool operator !=(MessageInfo lhs, MessageInfo rhs)
		{
			return !(lhs == rhs);
		}
	}
	/// <summary>
	/// Contains a page of MessageInfo objects and the total count of matching messages.
	/// </summary>
	public class MessageInfoContainer
	{
		/// <summary>
		/// An array of MessageInfo objects, all that match the paging/filtering constraints.
		/// </summary>
		public MessageInfo[] contents;
		/// <summary>
		/// The total count of messages that could be pulled with the applied paging/filtering constraints.
		/// </summary>
		public int totalCount;

		/// <summary>
		/// Create a new MessageInfoContainer
		/// </summary>
		public MessageInfoContainer() {}
	}


	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by sent date (<see cref="MessageInfo.DateSent"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortDate : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortDate(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}

		/// <summary>
		/// Compares the DateSent of two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			DateTime cmp = ((MessageInfo)(obj)).DateSent;
			return DateSent.CompareTo(cmp);
		}
	}
	
	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by received date (<see cref="MessageInfo.InternalDate"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortInternalDate : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortInternalDate(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}
		
		/// <summary>
		/// Compares the InternalDate of two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			DateTime cmp = ((MessageInfo)(obj)).InternalDate;
			return InternalDate.CompareTo(cmp);
		}
	}
	
	
	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by message size (<see cref="MessageInfo.Size"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortSize : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortSize(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}

		/// <summary>
		/// Compares the size of two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			// When sizes are equal the internal date breaks the tie, so sorts by size keep a
			// stable, date-ordered result.
			int cmp = ((MessageInfo)(obj)).Size;
			if(Size < cmp)
				return -1;
			else if(Size == cmp)
				return InternalDate.CompareTo(((MessageInfo)(obj)).InternalDate);
			else
				return 1;
		}
	}
	
	
	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by message subject (<see cref="MessageInfo.Subject"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortSubject : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortSubject(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}

		/// <summary>
		/// Compares the subject of two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			string cmp = ((MessageInfo)(obj)).Subject;
			int temp = Subject.CompareTo(cmp);
			if(temp == 0)
				temp = InternalDate.CompareTo(((MessageInfo)(obj)).InternalDate);

			return temp;
		}
	}

	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by sent from (<see cref="MessageInfo.From"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortFrom : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortFrom(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}

		/// <summary>
		/// Compares the sent from for two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			// Senders are compared by their friendly form, not by the raw From string.
			string cmp = EvbeDex.Common.Parser.GetFriendlyEmail(((MessageInfo)(obj)).From);
			string cmp2 = EvbeDex.Common.Parser.GetFriendlyEmail(this.From);

			int temp = cmp2.CompareTo(cmp);
			if(temp == 0)
				temp = InternalDate.CompareTo(((MessageInfo)(obj)).InternalDate);

			return temp;
		}
	}

	/// <summary>
	/// An implementation of <see cref="MessageInfo"/> that adds sorting by recipient (<see cref="MessageInfo.To"/>).
	/// </summary>
	[Serializable]
	public class MessageInfoSortTo : MessageInfo, IComparable
	{
		/// <summary>
		/// Create a new message info sorter wit the specified UID and UIDValidityValue
		/// </summary>
		/// <param name="uid">Message UID</param>
		/// <param name="uidValidityValue">Folder UIDValidityValue</param>
		public MessageInfoSortTo(UInt32 uid, uint uidValidityValue) : base(uid, uidValidityValue) {}

		/// <summary>
		/// Compares the recipient (TO) for two MessageInfo objects.
		/// </summary>
		/// <param name="obj">The object to compare against.</param>
		/// <returns>The result of the compare methods</returns>
		public int CompareTo(object obj)
		{
			string cmp1, cmp2;
			MessageInfo cmp = (MessageInfo)obj;

			// A message with no recipients sorts by an empty string, which puts it before any
			// named recipient.
			string str1 = Recipients.Length > 0 ? Recipients[0] : "";
			string str2 = cmp.Recipients.Length > 0 ? cmp.Recipients[0] : "";

			cmp2 = EvbeDex.Common.Parser.GetFriendlyEmail(str2);
			cmp1 = EvbeDex.Common.Parser.GetFriendlyEmail(str1);

			int result = cmp1.CompareTo(cmp2);

			if(result == 0)
				result = InternalDate.CompareTo(cmp.InternalDate);
			
			return result;
		}
	}

	/// <summary>
	/// Compares a MessageInfo object by recipient <see cref="MessageInfo.To"/>.
	/// </summary>
	public class MessageInfoSorterTo : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on recipient.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			// Doubling the string result lets the name decide whenever it differs; the date only
			// breaks ties, and a later date sorts first because its result is subtracted. With
			// equal names and x later, the result is 2*0 - 1 = -1.
			int result = 2 * String.Compare(x.To, y.To, false, System.Globalization.CultureInfo.InvariantCulture) - (x.InternalDate.CompareTo(y.InternalDate));
			return result;
		}
	}

	/// <summary>
	/// Compares a MessageInfo object by sender <see cref="MessageInfo.From"/>.
	/// </summary>
	public class MessageInfoSorterFrom : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on sender.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			int result = 2 * String.Compare(x.From, y.From, false, System.Globalization.CultureInfo.InvariantCulture) - (x.InternalDate.CompareTo(y.InternalDate));
			return result;
		}
	}

	/// <summary>
	/// Compares a MessageInfo object by internal received date <see cref="MessageInfo.InternalDate"/>.
	/// </summary>
	public class MessageInfoSorterInternalDate : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on received date.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			int result = (x.InternalDate.CompareTo(y.InternalDate));
			return result;
		}
	}
	
	
	/// <summary>
	/// Compares a MessageInfo object by send date <see cref="MessageInfo.DateSent"/>.
	/// </summary>
	public class MessageInfoSorterDate : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on send date.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			int result = (x.DateSent.CompareTo(y.DateSent));
			return result;
		}
	}

	/// <summary>
	/// Compares a MessageInfo object by message size <see cref="MessageInfo.Size"/>.
	/// </summary>
	public class MessageInfoSorterSize : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on size.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			// The doubled size difference can overflow int when sizes are large and differ widely,
			// which flips the sign; the date only breaks ties, with a later date sorting first.
			int result = 2 * (x.Size - y.Size) - (x.InternalDate.CompareTo(y.InternalDate));
			return result;
		}
	}
	
	
	/// <summary>
	/// Compares a MessageInfo object by subject <see cref="MessageInfo.Subject"/>.
	/// </summary>
	public class MessageInfoSorterSubject : IComparer<MessageInfo>
	{
		/// <summary>
		/// Compare two MessageInfo objects based on subject.
		/// </summary>
		/// <param name="x">Object to compare against</param>
		/// <param name="y">Object to compare against</param>
		/// <returns>-1 when y should be put before x, 1 when x should be put before y, 0 if they are the same. These are the standard IComparer return results</returns>
		public int Compare(MessageInfo x, MessageInfo y)
		{
			// Comparison uses the invariant culture and is case-sensitive, so the order does not
			// change with the server's locale.
			int result = 2 * String.Compare(x.Subject, y.Subject, false, System.Globalization.CultureInfo.InvariantCulture) - (x.InternalDate.CompareTo(y.InternalDate));
			return result;
		}
	}
}
