using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// One message in a group file: its uid and the byte range it holds in the file.
	/// </summary>
	public class GroupFileItem
	{
		public uint uid;
		public long startOffset;
		public long endOffset;

		public GroupFileItem(uint uid, long startOffset, long endOffset)
		{
			this.uid = uid;
			this.startOffset = startOffset;
			this.endOffset = endOffset;
		}

		/// <summary>
		/// Number of bytes the message takes in the group file.
		/// </summary>
		public long Size
		{
			get { return endOffset - startOffset; }
		}
	}
}
