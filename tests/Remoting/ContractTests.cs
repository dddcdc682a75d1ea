using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDex.ZallaLio.Remoting;
using Xunit;

namespace Tests.Remoting
{
	public class ContractTests
	{
		/// <summary>
		/// Every call of the remoting contract crosses the process boundary, so each argument and
		/// return type (and what its fields hold) must be serializable by value.
		/// </summary>
		[Fact]
		public void EveryTypePassedByTheContractIsSerializable()
		{
			List<string> failures = new List<string>();
			HashSet<Type> seen = new HashSet<Type>();
			foreach (Type contract in new Type[] { typeof(IMail), typeof(IServers), typeof(ISpool) })
			{
				foreach (MethodInfo m in contract.GetMethods())
				{
					Check(m.ReturnType, contract.Name + "." + m.Name, seen, failures);
					foreach (ParameterInfo p in m.GetParameters())
						Check(p.ParameterType, contract.Name + "." + m.Name, seen, failures);
				}
			}
			Assert.Empty(failures);
		}

		private static void Check(Type t, string where, HashSet<Type> seen, List<string> failures)
		{
			if (t.IsByRef || t.IsArray)
			{
				Check(t.GetElementType(), where, seen, failures);
				return;
			}
			if (t.IsGenericType)
				foreach (Type a in t.GetGenericArguments())
					Check(a, where, seen, failures);
			if (t == typeof(void) || t.IsPrimitive || t.IsEnum || t.IsInterface || t == typeof(object) || !seen.Add(t))
				return;
			if (!t.IsSerializable)
				failures.Add(t.FullName + " (" + where + ")");
			if (t.Assembly.GetName().Name.StartsWith("EvbeDex"))
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsNotSerialized)
						Check(f.FieldType, t.Name + "." + f.Name, seen, failures);
		}
	}
}
