namespace EvbeDex.Common
{
	/// <summary>
	/// The kind of CryptographyHelper the service asks for; every kind uses the same keyed stream.
	/// </summary>
	public enum CryptoType
	{
		Default = 0,
		Rand = 1
	}
}
