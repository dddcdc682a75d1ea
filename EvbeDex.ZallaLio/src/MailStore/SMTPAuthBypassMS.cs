/*
 * Serializable record of an address and its description, both empty strings by default, with no
 * behavior of its own.
 */
#region Namespaces

using System;
using System.Data.SqlClient;
using System.Security.Policy;
using EvbeDex;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Common;
using EvbeDex.Events;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Manages SMTP authentication IP bypasses
	/// </summary>
	[Serializable()]
	public class SMTPAuthBypassMS
	{
		public string address = "";

		public string description = "";
	}
}
