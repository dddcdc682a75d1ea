/*
 * Wraps given bytes as a BER element with a chosen type and encoding.
 */
using System.Text;

namespace TcpServerLib.LDAP.BER
{
	internal class CustomType : BasicType
	{
		public CustomType(DataType type, Encoding encoding, byte[] data)
		{
			base.BuildBasicType(data, type, encoding);
		}
	}
}
