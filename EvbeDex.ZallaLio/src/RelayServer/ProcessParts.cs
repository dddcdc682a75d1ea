namespace EvbeDex.ZallaLio.RelayServer
{
	using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;

	/// <summary>
	/// The part of the command line that's the command (finds a space or reaches the end that is an existing file).
	/// Ex.  c:\program files\foo my command -args=more , it is "c:\program files\foo" (the only valid one)
	/// </summary>
	public class ProcessParts
	{
		//path and file to executable
		public string processPart;
		/// <summary>
		/// Holds everything after the executable; empty when the command line is only the path.
		/// </summary>
		public string argPart;

		public ProcessParts(string processPart, string argPart)
		{
			this.processPart = processPart;
			this.argPart = argPart;
		}
	}
}
