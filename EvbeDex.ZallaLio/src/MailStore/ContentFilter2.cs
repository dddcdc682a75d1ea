using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One test of a content filter group: a message field compared with search arguments.
	/// </summary>
	[Serializable]
	public class ContentFilter2
	{
		public ContentFilterFieldType2 field;
		public ContentFilterType2 type;
		public string[] searchArguments = new string[0];
		public bool wildCard;
		public bool ApplyLogicalNot;

		public ContentFilter2() { }

		/// <summary>
		/// field and type name their enum members without regard to case.
		/// </summary>
		public ContentFilter2(string[] searchArguments, string field, string type)
		{
			this.searchArguments = searchArguments ?? new string[0];
			this.field = (ContentFilterFieldType2)Enum.Parse(typeof(ContentFilterFieldType2), field, true);
			this.type = (ContentFilterType2)Enum.Parse(typeof(ContentFilterType2), type, true);
		}

		/// <summary>
		/// Same as wildCard.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool wildcard
		{
			get { return wildCard; }
			set { wildCard = value; }
		}
	}
}
