namespace EvbeDex.ZallaLio.SmtpClient
{
	public delegate void SmtpClientStatReportDelegate(SmtpClientStatType type, long total);
}
