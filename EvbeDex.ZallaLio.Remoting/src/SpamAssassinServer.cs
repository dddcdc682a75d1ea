using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents an external SpamAssassin server that should be queried to help determine whether or not a message is spam.
	/// </summary>
	[Serializable]
	public class SpamAssassinServer : IComparable
	{
		/// <summary>
		/// A string friendly name to reference this SpamAssassin service.
		/// </summary>
		public string SpamAssassinServerName;
		/// <summary>
		/// The IP address that the spamd instance is running on.
		/// </summary>
		public string SpamAssassinIP;
		/// <summary>
		/// The port that the spamd instance is running on.
		/// </summary>
		public int SpamAssassinPort;
		/// <summary>
		/// A count of how many connections are currently being made to this SpamAssassin service.
		/// </summary>
		public int count = 0;
		/// <summary>
		/// Determines whether or not to allow more than one connection to the SpamAssassin service concurrently.
		/// </summary>
		public bool SpamAssassinMultithread;

		/// <summary>
		/// Whether or not this SpamAssassin server is being used.
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// If the last connection to this service resulted in failure, the time that the server went down.
		/// </summary>
		public DateTime DownTime;

		/// <summary>
		/// LockerObject
		/// </summary>
		public object lockerObj = new object();

		/// <summary>
		/// Constructor with name, ip, port, multithread, enabled, and downtime.
		/// </summary>
		/// <param name="name">A string friendly name to reference this SpamAssassin service.</param>
		/// <param name="ip">The IP address that the spamd instance is running on.</param>
		/// <param name="port">The port that the spamd instance is running on.</param>
		/// <param name="multi">Determines whether or not to allow more than one connection to the SpamAssassin service concurrently.</param>
		/// <param name="enabled">Whether or not this SpamAssassin server is being used.</param>
		/// <param name="downtime">If the last connection to this service resulted in failure, the time that the server went down.</param>
		public SpamAssassinServer(string name, string ip, int port, bool multi, bool enabled, DateTime downtime)
		{
			// count and lockerObj keep their field initializers; each server gets its own lock
			// object.
			SpamAssassinServerName = name;
			SpamAssassinIP = ip;
			SpamAssassinPort = port;
			SpamAssassinMultithread = multi;
			Enabled = enabled;
			DownTime = downtime;
		}
		/// <summary>
		/// Sorts by an alphabetical string.
		/// </summary>
		/// <param name="obj">Object to compare against</param>
		/// <returns>An int with the alphabetical comparison.</returns>
		public int CompareTo(object obj)
		{
			// The direct cast throws InvalidCastException for other types, and a null server name
			// on this side throws NullReferenceException.
			int val = SpamAssassinServerName.CompareTo(((SpamAssassinServer)obj).SpamAssassinServerName);

			return val;
		}
	}
}
