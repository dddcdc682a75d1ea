using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// One part of a spool message, over the part the group file parser found.
	/// </summary>
	public class MimePart
	{
		private GroupFileAccess.MimePart part;
		private MimeHeader header;
		private List<MimePart> parts = new List<MimePart>();

		public MimePart(GroupFileAccess.MimePart part)
		{
			this.part = part;
			header = new MimeHeader(part.Header.Text);
			foreach (GroupFileAccess.MimePart child in part.Parts)
				parts.Add(new MimePart(child));
		}

		public MimeHeader Header
		{
			get { return header; }
		}

		public List<MimePart> Parts
		{
			get { return parts; }
		}

		public int PartID
		{
			get { return part.PartID; }
		}

		/// <summary>
		/// Bytes of the part's body as stored (still transfer encoded).
		/// </summary>
		public long Size
		{
			get { return part.BodySize; }
		}

		/// <summary>
		/// Where the part lies in the message file.
		/// </summary>
		public GroupFileAccess.MimePart FilePart
		{
			get { return part; }
		}
	}
}
