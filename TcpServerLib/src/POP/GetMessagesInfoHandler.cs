namespace TcpServerLib.POP
{
	/// <summary>
	/// Asks for the messages of a maildrop
	/// </summary>
	internal delegate System.Collections.ArrayList GetMessagesInfoHandler(string sessionID, string userName);
}
