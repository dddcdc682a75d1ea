namespace TcpServerLib
{
	/// <summary>
	/// What a sending domain's outgoing throttle counts.
	/// </summary>
	public enum ThrottleType
	{
		Messages,
		outgoingBandwidth
	}
}
