using System;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// A header field of a spool message part; see GroupFileAccess.MimeHeaderField.
	/// </summary>
	public class MimeHeaderField : GroupFileAccess.MimeHeaderField
	{
		public MimeHeaderField(string name, string value)
			: base(name, value)
		{
		}
	}
}
