namespace EvbeDex.ZallaLio.SmtpClient
{
	public delegate void RecipientCompletionDelegate(string recipientAddress, SmtpRecipientResult result);
}
