using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// One BER element: identifier octet (unless left out), length octets and content. Decoded from
	/// a byte array or built from content bytes.
	/// </summary>
	internal class BasicType
	{
		private Identifier _identifier;
		private DataLength _dataLength;
		private byte[] _dataBytes;
		private byte[] _allBytes;

		protected BasicType()
		{
		}

		/// <summary>
		/// Decodes the element at bytes[index]; without its type definition the element starts at
		/// its length octets
		/// </summary>
		public BasicType(byte[] bytes, int index, bool includesTypeDefinition)
		{
			BuildBasicType(bytes, index, includesTypeDefinition);
		}

		protected void BuildBasicType(byte[] bytes, int index, bool includesTypeDefinition)
		{
			int start = index;
			if (includesTypeDefinition)
			{
				Contract.Array.RequireIndex(bytes, index, "Element starts outside of message.");
				_identifier = new Identifier(bytes[index]);
				index++;
			}
			_dataLength = new DataLength(bytes, index);
			index += _dataLength.Bytes.Length;
			Contract.Object.Require((long)index + _dataLength.Value <= bytes.Length, "Element length exceeds message size.");
			_dataBytes = Bytes.Extract(bytes, index, _dataLength.Value);
			_allBytes = Bytes.Extract(bytes, start, index - start + _dataLength.Value);
		}

		/// <summary>
		/// Builds the element from its content without an identifier octet
		/// </summary>
		protected void BuildBasicType(byte[] data)
		{
			_dataBytes = data == null ? new byte[0] : data;
			_dataLength = new DataLength(_dataBytes.Length);
			_allBytes = Bytes.Join(_dataLength.Bytes, _dataBytes);
		}

		/// <summary>
		/// Builds a universal element of the type from its content
		/// </summary>
		protected void BuildBasicType(byte[] data, DataType type, Encoding encoding)
		{
			BuildBasicType(data, Class.Universal, encoding, type);
		}

		protected void BuildBasicType(byte[] data, Class berClass, Encoding encoding, DataType type)
		{
			BuildBasicType(data);
			_identifier = new Identifier(berClass, encoding, type);
			_allBytes = Bytes.Join(new byte[] { _identifier.Byte }, _allBytes);
		}

		/// <summary>
		/// The identifier octet, or null when the element was read or built without it
		/// </summary>
		public Identifier TypeIdentifier
		{
			get { return _identifier; }
		}

		public DataLength DataLength
		{
			get { return _dataLength; }
		}

		/// <summary>
		/// The content octets
		/// </summary>
		public byte[] DataBytes
		{
			get { return _dataBytes; }
		}

		/// <summary>
		/// The whole element as encoded
		/// </summary>
		public byte[] AllBytes
		{
			get { return _allBytes; }
		}
	}
}
