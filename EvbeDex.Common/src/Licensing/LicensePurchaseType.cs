namespace EvbeDex.Licensing
{
	/// <summary>
	/// How a licence was bought.
	/// </summary>
	public enum LicensePurchaseType
	{
		Unknown,
		Purchased,
		Demo,
		Free
	}
}
