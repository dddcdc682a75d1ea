/*
 * Wraps a BER integer element built by BasicType, either parsed from a byte array or encoded from
 * an int, and in both cases reads Value back from the element's data bytes.
 */
using TcpServerLib.LDAP.Contract;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
	internal class Integer:BasicType
	{
		private int _value;

		/// <summary>
		/// Decode Integer from bytes[ index ]
		/// </summary>
		public Integer(byte[] bytes,int index,bool includesTypeDefinition):base(bytes,index,includesTypeDefinition)
		{			
			_value=Bytes.BuildInt(this.DataBytes);
		}

		public Integer(int value,bool includeTypeDefinition)
		{
			// The flag selects the BuildBasicType overload that also writes an Integer, Primitive
			// identifier.
			if(includeTypeDefinition)
				base.BuildBasicType(Bytes.GetBytes(value),DataType.Integer,Encoding.Primitive);
			else
				base.BuildBasicType(Bytes.GetBytes(value));

			_value=Bytes.BuildInt(this.DataBytes);
		}

		public int Value
		{
			get {return _value;}
		}

	}

}
