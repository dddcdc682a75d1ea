using System;
using System.Net;
using EvbeDex.DNS;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// One SPF mechanism term ("-ip4:192.0.2.0/24", "mx", "a:host/28", "exists:x", "ptr", "all").
	/// Match evaluates it for the sending address; include is handled by SPFChecker.
	/// </summary>
	public class Mechanism
	{
		public MechanismResult result = MechanismResult.NotMatch;
		public string exceptionText = "";
		public MechanismPrefix prefix = MechanismPrefix.Pass;

		/// <summary>
		/// Splits a term into its qualifier, name and argument (the text after ":" or "=",
		/// the "/cidr" included). False for an empty term.
		/// </summary>
		public bool Parse(string spfItem, ref string mechanismName, ref string argument, ref MechanismPrefix mechanismPrefix)
		{
			string item = (spfItem ?? "").Trim().ToLowerInvariant();
			if (item.Length == 0)
				return false;
			mechanismPrefix = MechanismPrefix.Pass;
			switch (item[0])
			{
				case '+': mechanismPrefix = MechanismPrefix.Pass; item = item.Substring(1); break;
				case '-': mechanismPrefix = MechanismPrefix.Fail; item = item.Substring(1); break;
				case '~': mechanismPrefix = MechanismPrefix.SoftFail; item = item.Substring(1); break;
				case '?': mechanismPrefix = MechanismPrefix.Neutral; item = item.Substring(1); break;
			}
			int split = item.IndexOfAny(new char[] { ':', '=', '/' });
			mechanismName = split < 0 ? item : item.Substring(0, split);
			argument = split < 0 ? "" : (item[split] == '/' ? item.Substring(split) : item.Substring(split + 1));
			return mechanismName.Length > 0;
		}

		/// <summary>
		/// Evaluates the term for the sending ip of the domain; sets prefix and result.
		/// </summary>
		public void Match(string ip, string sender, string domain, string spfItem)
		{
			string name = "";
			string argument = "";
			MechanismPrefix qualifier = MechanismPrefix.Pass;
			exceptionText = "";
			if (!Parse(spfItem, ref name, ref argument, ref qualifier))
			{
				result = MechanismResult.Exception;
				exceptionText = string.Format("Parse of '{0}' failed", spfItem);
				return;
			}
			prefix = qualifier;

			string target = argument;
			int cidr = -1;
			int slash = argument.IndexOf('/');
			if (slash >= 0)
			{
				target = argument.Substring(0, slash);
				if (!int.TryParse(argument.Substring(slash + 1), out cidr))
				{
					result = MechanismResult.Exception;
					exceptionText = string.Format("Bad prefix length in '{0}'", spfItem);
					return;
				}
			}
			if (target.Length == 0)
				target = domain;

			try
			{
				switch (name)
				{
					case "all":
						result = MechanismResult.Match;
						return;
					case "ip4":
					case "ip6":
						result = InNetwork(ip, target, cidr) ? MechanismResult.Match : MechanismResult.NotMatch;
						return;
					case "a":
						result = AnyInNetwork(ip, ALookup.Lookup(target), cidr) ? MechanismResult.Match : MechanismResult.NotMatch;
						return;
					case "mx":
						result = MechanismResult.NotMatch;
						foreach (MXRecord mx in MXLookup.Lookup(target))
							if (AnyInNetwork(ip, mx.IPs.Length > 0 ? mx.IPs : ALookup.Lookup(mx.Host), cidr))
								result = MechanismResult.Match;
						return;
					case "ptr":
						string host = PTRLookup.HostByAddress(ip) ?? "";
						host = host.TrimEnd('.').ToLowerInvariant();
						result = host.Length > 0 && (host == target || host.EndsWith("." + target)) ? MechanismResult.Match : MechanismResult.NotMatch;
						return;
					case "exists":
						result = ALookup.Lookup(target).Length > 0 ? MechanismResult.Match : MechanismResult.NotMatch;
						return;
				}
			}
			catch (Exception ex)
			{
				result = MechanismResult.Exception;
				exceptionText = ex.Message;
				return;
			}
			result = MechanismResult.Exception;
			exceptionText = string.Format("Unknown mechanism '{0}'", name);
		}

		private static bool AnyInNetwork(string ip, string[] addresses, int cidr)
		{
			foreach (string address in addresses)
				if (InNetwork(ip, address, cidr))
					return true;
			return false;
		}

		/// <summary>
		/// True when ip lies in network/cidr (the whole address when cidr is -1).
		/// </summary>
		private static bool InNetwork(string ip, string network, int cidr)
		{
			IPAddress a, b;
			if (!IPAddress.TryParse(ip, out a) || !IPAddress.TryParse(network, out b) || a.AddressFamily != b.AddressFamily)
				return false;
			byte[] x = a.GetAddressBytes();
			byte[] y = b.GetAddressBytes();
			int bits = cidr < 0 ? x.Length * 8 : Math.Min(cidr, x.Length * 8);
			for (int i = 0; i < bits; i++)
			{
				int mask = 0x80 >> (i % 8);
				if ((x[i / 8] & mask) != (y[i / 8] & mask))
					return false;
			}
			return true;
		}
	}
}
