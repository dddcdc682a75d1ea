/*
 * Collects LdapAttribute objects in order and serializes them as one universal, constructed
 * SEQUENCE. The output is the attributes' bytes joined together, prefixed by the identifier byte
 * and the encoded total length.
 */
using System.Collections;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	internal class LdapAttributeCollection
	{
		private ArrayList _attributes;

		public LdapAttributeCollection()
		{
			_attributes = new ArrayList();
		}

		public void Add(LdapAttribute attribute)
		{
			_attributes.Add(attribute);
		}

		public void AddRange(LdapAttribute[] attributes)
		{
			foreach (LdapAttribute attribute in attributes)
			{
				_attributes.Add(attribute);
			}
		}

		public byte[] GetBytes()
		{
			byte[] ret = null;

			foreach (LdapAttribute attribute in _attributes)
			{
				ret = Bytes.Join(ret, attribute.AllBytes);
			}

			// An empty collection yields a zero-length array, not an empty SEQUENCE header.
			if (ret == null)
			{
				return new byte[0];
			}

			DataLength retLength = new DataLength(ret.Length);
			Identifier retID = new Identifier(Class.Universal, Encoding.Constructed, DataType.SequenceOrSequenceOf);
			ret = Bytes.Join(new byte[] {retID.Byte}, retLength.Bytes, ret);
			return ret;
		}
	}
}
