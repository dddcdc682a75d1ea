using System;

namespace TcpServerLib.LDAP.Utilities
{
	/// <summary>
	/// Trace output of the LDAP server
	/// </summary>
	internal class Debugging
	{
		private Debugging()
		{
		}

		public static void ToOutputWindow(object message)
		{
			System.Diagnostics.Debug.WriteLine(message);
		}

		/// <summary>
		/// Throws the exception (with a debugger attached, breaks first)
		/// </summary>
		public static void BreakOrThrow(Exception ex)
		{
			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break();
			throw ex;
		}
	}
}
