namespace TcpServerLib.POP
{
	/// <summary>
	/// Asks for the header and first lines of one message
	/// </summary>
	internal delegate string GetTopLinesHandler(string sessionID, string userName, int messageNumber, int lineCount);
}
