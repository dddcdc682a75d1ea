namespace EvbeDex.ZallaLio.SmtpClient
{
	public enum SmtpClientStatType
	{
		Bandwidth,
		NewConnection,
		FailedConnection,
		TerminatedConnection
	}
}
