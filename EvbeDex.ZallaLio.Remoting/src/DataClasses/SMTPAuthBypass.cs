/*
 * Pairs an address with a description; both start null.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.DataClasses
{
	[Serializable()]
	public class SMTPAuthBypass
	{
		public string address;
		public string description;
	} // end SMTPAuthBypass sub class
}
