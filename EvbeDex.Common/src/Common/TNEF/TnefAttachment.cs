namespace EvbeDex.Common.TNEF
{
	/// <summary>
	/// A file carried inside a winmail.dat (TNEF) attachment.
	/// </summary>
	public class TnefAttachment
	{
		public string FileName = "";
		public byte[] Data = null;

		/// <summary>
		/// True when the attachment has both a name and content.
		/// </summary>
		public bool IsValid
		{
			get { return FileName.Length > 0 && Data != null; }
		}
	}
}
