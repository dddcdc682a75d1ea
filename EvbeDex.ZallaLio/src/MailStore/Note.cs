using System;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One of a user's notes.
	/// </summary>
	public class Note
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
