/*
 * An empty serializable type with only a parameterless constructor.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.Sharing
{
	[Serializable()]
	public class UserPermissions
	{
		public UserPermissions()
		{
		}
	}
}
