using System;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Reads one message stored in a group file: its header, its MIME parts and its text. The
	/// header and parts are parsed on first use and kept until FreeMemory.
	/// </summary>
	public class MimeReader
	{
		protected GroupFile groupFile;
		protected uint uid;
		protected int size;

		private RFC2822Header header;
		private MimePart mainPart;

		public MimeReader(GroupFile groupFile, uint uid, int size)
		{
			this.groupFile = groupFile;
			this.uid = uid;
			this.size = size;
		}

		/// <summary>
		/// The message size recorded when it was stored.
		/// </summary>
		public int Size
		{
			get { return size; }
		}

		public GroupFile GroupFile
		{
			get { return groupFile; }
		}

		/// <summary>
		/// The place of the message in its group file; throws when the group file lacks it.
		/// </summary>
		protected GroupFileItem Item
		{
			get
			{
				GroupFileItem item = groupFile == null ? null : groupFile.GetHeaderItem(uid);
				if (item == null)
					throw new Exception(String.Format("Message {0} is missing from its group file.", uid));
				return item;
			}
		}

		public RFC2822Header Header
		{
			get
			{
				if (header == null)
					header = groupFile.LoadHeader(Item);
				return header;
			}
		}

		/// <summary>
		/// The whole message as a MIME part tree.
		/// </summary>
		public MimePart MainPart
		{
			get
			{
				if (mainPart == null)
					mainPart = groupFile.GetParts(Item);
				return mainPart;
			}
		}

		/// <summary>
		/// The part with that number (0 is the message itself), or null.
		/// </summary>
		public MimePart GetPart(int partID)
		{
			return MainPart.FindPart(partID);
		}

		/// <summary>
		/// The body of a part as stored, transfer encoding left in place.
		/// </summary>
		public string ExtractPart(MimePart part)
		{
			return groupFile.ExtractPart(part);
		}

		public void GetText(ref string text)
		{
			groupFile.GetText(Item, ref text);
		}

		/// <summary>
		/// Feeds every line of the message, line breaks removed.
		/// </summary>
		public void FeedMessage(MessageLineFeederDelegate feeder)
		{
			GroupFileItem item = Item;
			groupFile.FeedMessage(item.startOffset, item.endOffset, feeder);
		}

		/// <summary>
		/// Feeds the stored bytes of the message exactly.
		/// </summary>
		public void FeedMessage(MessageByteFeederDelegate feeder)
		{
			GroupFileItem item = Item;
			groupFile.FeedMessage(item.startOffset, item.endOffset, feeder);
		}

		/// <summary>
		/// Feeds the header, the empty line after it and at most lineCount body lines.
		/// </summary>
		public void FeedMessageHeaderAndLines(int lineCount, MessageLineFeederDelegate feeder)
		{
			groupFile.FeedMessageHeaderAndLines(Item, lineCount, feeder);
		}

		/// <summary>
		/// True when a text part of the message contains the string, in any case.
		/// </summary>
		public bool Contains(string text)
		{
			return groupFile.Contains(MainPart, text);
		}

		/// <summary>
		/// Drops the parsed header and parts; they are read again when next asked for.
		/// </summary>
		public virtual void FreeMemory()
		{
			header = null;
			mainPart = null;
		}
	}
}
