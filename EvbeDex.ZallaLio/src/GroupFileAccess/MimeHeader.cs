using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// The header of one MIME part, read as a list of MimeHeaderField.
	/// </summary>
	public class MimeHeader
	{
		private string text;
		private MimeHeaderFieldCollection fields = new MimeHeaderFieldCollection();
		private string contentType = "text";
		private string contentSubtype = "plain";

		/// <summary>
		/// Parses the header text; continuation lines are unfolded into their field.
		/// </summary>
		public MimeHeader(string text)
		{
			this.text = text;

			foreach (RFC2822Header.Field field in RFC2822Header.SplitFields(text))
				fields.Add(new MimeHeaderField(field.Name, RFC2822Header.Unfold(field.Value)));

			MimeHeaderField type = this["content-type"];
			if (type != null)
			{
				string[] typeParts = type.PrimaryValue.Split('/');
				if (typeParts[0].Trim().Length > 0)
					contentType = typeParts[0].Trim();
				contentSubtype = typeParts.Length > 1 ? typeParts[1].Trim() : "";
			}
		}

		/// <summary>
		/// The header as it stands in the message.
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		public MimeHeaderFieldCollection Fields
		{
			get { return fields; }
		}

		/// <summary>
		/// The media type before the '/', "text" when the part has no Content-Type.
		/// </summary>
		public string ContentType
		{
			get { return contentType; }
		}

		/// <summary>
		/// The media subtype after the '/', "plain" when the part has no Content-Type.
		/// </summary>
		public string ContentSubtype
		{
			get { return contentSubtype; }
		}

		/// <summary>
		/// The first field of that name, in any case, or null.
		/// </summary>
		public MimeHeaderField this[string name]
		{
			get
			{
				foreach (MimeHeaderField field in fields)
				{
					if (String.Compare(field.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						return field;
				}
				return null;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
