/*
 * Represents a BER boolean. It is either parsed through the BasicType base constructor and then
 * read from DataBytes, or built from a bool or an int, with or without the identifier and length
 * header in front of the value byte.
 */
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
	internal class Bool : BasicType
	{
		private bool _value;

		public Bool(byte[] bytes, int index, bool includesTypeDefinition) : base(bytes, index, includesTypeDefinition)
		{
			_value = Utilities.Bytes.GetBoolValue(DataBytes);
		}

		public Bool(bool value, bool includeTypeDefinition)
		{
			byte valueByte = value ? (byte)0x01 : (byte)0x00;
			if (includeTypeDefinition)
			{
				BuildBasicType(new byte[] {valueByte}, DataType.Boolean, Encoding.Primitive);
			}
			else
			{
				BuildBasicType(new byte[] {valueByte});
			}
			_value = value;
		}

		public Bool(int value, bool includeTypeDefinition)
		{
			if (includeTypeDefinition)
			{
				BuildBasicType(Utilities.Bytes.GetBytes(value), DataType.Boolean, Encoding.Primitive);
			}
			else
			{
				BuildBasicType(Utilities.Bytes.GetBytes(value));
			}
			// Only a positive int counts as true, so -1 gives Value false even though its nonzero
			// bytes are what gets encoded.
			_value = value > 0;
		}

		public bool Value
		{
			get { return _value; }
		}
	}
}
