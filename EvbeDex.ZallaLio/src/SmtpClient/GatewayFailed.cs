namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// Raised with the address of a gateway that could not be reached.
	/// </summary>
	public delegate string GatewayFailed(string gatewayAddress);
}
