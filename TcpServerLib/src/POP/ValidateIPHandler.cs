namespace TcpServerLib.POP
{
	/// <summary>
	/// Asks whether a client address may use the POP server
	/// </summary>
	internal delegate bool ValidateIPHandler(string sessionID, string ip);
}
