using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A message of a folder named by its uid and its one-based sequence number. Two ids are
	/// equal when both numbers are.
	/// </summary>
	public class MessageID
	{
		private uint uid;
		private int position;

		public MessageID(uint uid, int position)
		{
			this.uid = uid;
			this.position = position;
		}

		public uint Uid
		{
			get { return uid; }
		}

		public int Position
		{
			get { return position; }
		}

		public override bool Equals(object obj)
		{
			MessageID other = obj as MessageID;
			return other != null && other.uid == uid && other.position == position;
		}

		public override int GetHashCode()
		{
			return (int)uid ^ (position << 16);
		}
	}
}
