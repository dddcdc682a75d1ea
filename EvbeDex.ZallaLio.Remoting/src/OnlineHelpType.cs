namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// What type of OnlineHelp to use
	/// </summary>
	public enum OnlineHelpType
	{
		/// <summary>
		/// CustomUrl points help at a custom address instead of the built-in help.
		/// </summary>
		Full, Specialized, CustomUrl
	}
}
