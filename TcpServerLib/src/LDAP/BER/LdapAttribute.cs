using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// An attribute of a search result entry: SEQUENCE { type, SET OF values } (RFC 4511, 4.1.7)
	/// </summary>
	internal class LdapAttribute : BasicType
	{
		private string _type;
		private string[] _values;

		public LdapAttribute(string type, params string[] values)
		{
			_type = type;
			_values = values;
			Utf8String[] strings = new Utf8String[values.Length];
			for (int i = 0; i < values.Length; i++)
				strings[i] = new Utf8String(values[i]);
			BuildBasicType(Bytes.Join(new Utf8String(type).AllBytes, new SetOfUtf8Strings(strings).AllBytes),
				DataType.SequenceOrSequenceOf, Encoding.Constructed);
		}

		public string Type
		{
			get { return _type; }
		}

		public string[] Values
		{
			get { return _values; }
		}
	}
}
