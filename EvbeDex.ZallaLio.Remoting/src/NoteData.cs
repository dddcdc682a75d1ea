using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A user's note.
	/// </summary>
	[Serializable]
	public class NoteData
	{
		public string guid = Guid.NewGuid().ToString();
		public string text = "";
		public NoteType type = NoteType.Text;
		public DateTime dateCreated = DateTime.Now;
		public string color = "";
		public string[] categories = new string[0];
		public DateTime LastModifiedUTC = DateTime.UtcNow;
	}
}
