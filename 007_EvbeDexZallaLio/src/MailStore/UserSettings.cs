using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's mail settings, kept with the user in the domain's users.xml.
	/// </summary>
	[Serializable]
	public class UserSettings
	{
		public bool plusAddressingEnabled = false;
	}
}
