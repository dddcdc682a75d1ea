namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// An LDAP string: an OCTET STRING holding UTF-8 text
	/// </summary>
	internal class Utf8String : BasicType
	{
		private string _value;

		public Utf8String(string value)
		{
			_value = value == null ? "" : value;
			BuildBasicType(System.Text.Encoding.UTF8.GetBytes(_value), DataType.OctetString, Encoding.Primitive);
		}

		public Utf8String(byte[] bytes, int index, bool includesTypeDefinition) : base(bytes, index, includesTypeDefinition)
		{
			_value = System.Text.Encoding.UTF8.GetString(DataBytes);
		}

		public string Value
		{
			get { return _value; }
		}
	}
}
