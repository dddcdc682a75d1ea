/*
 * Builds a constructed BER SET whose content is each Utf8String's full encoding joined in order,
 * and keeps the original strings for indexed access and enumeration.
 */
using System.Collections;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
	internal class SetOfUtf8Strings : BER.BasicType, IEnumerable
	{
		private Utf8String[] _values;

		public SetOfUtf8Strings(params Utf8String[] strings)
		{
			_values = strings;
			byte[] bytes = null;
			foreach (Utf8String item in _values)
				bytes = Bytes.Join(bytes, item.AllBytes);
			base.BuildBasicType(bytes, DataType.SetOrSetOf, Encoding.Constructed);
		}

		public IEnumerator GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		public Utf8String this[int index]
		{
			get
			{
				return _values[index];
			}
		}
	}
}
