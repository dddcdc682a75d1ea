using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What a content filter group or a spam level does with a message, with its argument (a
	/// folder, an address, a header or a subject prefix).
	/// </summary>
	[Serializable]
	public class ContentFilterAction2
	{
		public ContentFilterActionType2 type = ContentFilterActionType2.None;
		public string argument = "";
		public bool isOverride;

		public ContentFilterAction2() { }

		/// <summary>
		/// type names a ContentFilterActionType2 without regard to case.
		/// </summary>
		public ContentFilterAction2(bool isOverride, string type, string argument)
		{
			this.isOverride = isOverride;
			this.type = (ContentFilterActionType2)Enum.Parse(typeof(ContentFilterActionType2), type, true);
			this.argument = argument ?? "";
		}

		public ContentFilterAction2(bool isOverride, ContentFilterActionType2 type, string argument)
		{
			this.isOverride = isOverride;
			this.type = type;
			this.argument = argument ?? "";
		}
	}
}
