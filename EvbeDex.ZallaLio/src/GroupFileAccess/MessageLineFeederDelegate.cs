namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Receives a message one line at a time.
	/// </summary>
	public delegate void MessageLineFeederDelegate(ref string line);
}
