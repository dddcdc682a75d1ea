namespace TcpServerLib.POP
{
	/// <summary>
	/// Deletes one message of a maildrop
	/// </summary>
	internal delegate void DeleteMessageHandler(string sessionID, string userName, int messageNumber);
}
