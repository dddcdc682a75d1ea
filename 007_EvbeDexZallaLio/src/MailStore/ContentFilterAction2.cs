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
		public ContentFilterActionType type = ContentFilterActionType.None;
		public string argument = "";
		public bool isOverride;

		public ContentFilterAction2() { }

		/// <summary>
		/// type names a ContentFilterActionType without regard to case.
		/// </summary>
		public ContentFilterAction2(bool isOverride, string type, string argument)
		{
			this.isOverride = isOverride;
			this.type = (ContentFilterActionType)Enum.Parse(typeof(ContentFilterActionType), type, true);
			this.argument = argument ?? "";
		}
	}
}
