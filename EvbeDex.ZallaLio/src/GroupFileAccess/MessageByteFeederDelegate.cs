namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Receives a message one block of bytes at a time.
	/// </summary>
	public delegate void MessageByteFeederDelegate(byte[] bytes);
}
