namespace TcpServerLib.POP
{
	/// <summary>
	/// Asks for one message of a maildrop
	/// </summary>
	internal delegate byte[] GetMessageHandler(string sessionID, string userName, int messageNumber);
}
