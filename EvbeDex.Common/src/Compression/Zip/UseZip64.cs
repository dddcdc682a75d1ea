namespace EvbeDex.Compression.Zip
{
	/// <summary>
	/// Whether archives may use the Zip64 extensions.
	/// </summary>
	public enum UseZip64
	{
		Off,
		On,
		Dynamic
	}
}
