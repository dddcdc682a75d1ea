using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Settings a recipient passes on to the recipients it expands into (aliases, forwards,
	/// catch-all targets).
	/// </summary>
	public class InheritedRecipientSettings
	{
		public bool isForward = false;
		public string fwdDomain = "";
		public bool catchAllDescendant = false;

		public static void CopyInheritedRecipientSettings(InheritedRecipientSettings source, InheritedRecipientSettings destination)
		{
			destination.isForward = source.isForward;
			destination.fwdDomain = source.fwdDomain;
			destination.catchAllDescendant = source.catchAllDescendant;
		}
	}
}
