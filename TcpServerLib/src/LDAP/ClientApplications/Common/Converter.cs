/*
 * Turns plain strings into Utf8String instances, one per input and in the same order.
 */
using System;
using System.Collections;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
	internal class Converter
	{
		private Converter()
		{
		}

		public static Utf8String[] ToUtf8String(params string[] strings)
		{
			ArrayList result = new ArrayList();
			foreach (string item in strings)
				result.Add(new Utf8String(item));
			return result.ToArray(typeof(Utf8String)) as Utf8String[];
		}
	}
}
