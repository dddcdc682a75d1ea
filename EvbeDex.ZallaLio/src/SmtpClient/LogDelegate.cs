namespace EvbeDex.ZallaLio.SmtpClient
{
	public delegate void LogDelegate(string logLine);
}
