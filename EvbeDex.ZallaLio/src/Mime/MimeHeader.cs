using System;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// The header of a spool message part, whose fields are read as Mime.MimeHeaderField.
	/// </summary>
	public class MimeHeader : GroupFileAccess.MimeHeader
	{
		public MimeHeader(string text)
			: base(text)
		{
		}

		/// <summary>
		/// The first field of that name, in any case, or null.
		/// </summary>
		public new MimeHeaderField this[string name]
		{
			get
			{
				GroupFileAccess.MimeHeaderField field = base[name];
				return field == null ? null : new MimeHeaderField(field.Name, field.Value);
			}
		}
	}
}
