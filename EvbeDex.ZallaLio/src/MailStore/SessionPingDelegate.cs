namespace EvbeDex.ZallaLio.MailStore
{
	public delegate void SessionPingDelegate(object sender, SessionPingEventArgs args);
}
