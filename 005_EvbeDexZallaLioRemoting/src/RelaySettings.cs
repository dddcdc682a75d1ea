namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Who may relay through the server; Noone is first and so is the default.
	/// </summary>
	public enum RelayOptionType		{ Noone, Anyone, LocalHosts, LocalUsers }
	public enum RelayForwardSpamType	{ None, Low, Medium, High }
}
