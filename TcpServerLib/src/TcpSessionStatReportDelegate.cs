namespace TcpServerLib
{
	/// <summary>
	/// Carries the amount a TcpSessionStat gathered since its last report
	/// </summary>
	public delegate void TcpSessionStatReportDelegate(long amount);
}
