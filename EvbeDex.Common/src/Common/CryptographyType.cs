namespace EvbeDex.Common
{
	/// <summary>
	/// What a CryptographyHelper protects; every kind uses the same keyed stream.
	/// </summary>
	public enum CryptographyType
	{
		Default = 0,
		Passwords = 1
	}
}
