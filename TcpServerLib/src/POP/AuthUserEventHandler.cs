namespace TcpServerLib.POP
{
	/// <summary>
	/// Asks whether a user name and password are valid
	/// </summary>
	internal delegate bool AuthUserEventHandler(string sessionID, string userName, string password);
}
