/*
 * Parses a BER sequence of UTF-8 attribute names into an array. It walks the elements one after
 * another, and each one must lie inside the list's own byte span. The attributes can be
 * enumerated, and callers can append more of them afterwards.
 */
using System.Collections;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	internal class AttributeList : BasicType, IEnumerable
	{
		private Utf8String[] _attributes;

		public AttributeList(byte[] container, int index, bool includesTypeDefinition) : base(container, index, includesTypeDefinition)
		{
			TcpServerLib.LDAP.Contract.Object.Require((long)index + AllBytes.Length <= container.Length, "Attribute list length exceeds message size.");
			// The first element starts after one identifier byte and the length bytes. For
			// example, with index 10 and a one-byte length, it starts at 12.
			int startAttribute = index + 1 + this.DataLength.Bytes.Length;
			ArrayList attributes = new ArrayList();
			while (startAttribute <= index + AllBytes.Length - 1)
			{
				Utf8String attribute = new Utf8String(container, startAttribute, true);
				// A zero-length element is rejected so the loop always moves forward, and an
				// element that ends past the list's last byte is rejected too.
				TcpServerLib.LDAP.Contract.Object.Require(attribute.AllBytes.Length > 0 &&
					(long)startAttribute + attribute.AllBytes.Length <= (long)index + AllBytes.Length,
					"Attribute length exceeds attribute list size.");
				startAttribute += attribute.AllBytes.Length;
				attributes.Add(attribute);
			}

			_attributes = attributes.ToArray(typeof (Utf8String)) as Utf8String[];
		}

		/// <summary>
		/// Builds a new, larger array and replaces the field with it, so an array already returned
		/// by Attributes doesn't see the added items.
		/// </summary>
		public void AddRange(Utf8String[] attributes)
		{
			Utf8String[] newContainer = new Utf8String[_attributes.Length + attributes.Length];

			//copy the original into the new
			System.Array.Copy(_attributes, 0, newContainer, 0, _attributes.Length);

			//copy the new into the rest
			System.Array.Copy(attributes, 0, newContainer, _attributes.Length, attributes.Length);

			//update the original to point to the new one
			_attributes = newContainer;
		}

		public Utf8String[] Attributes
		{
			get { return _attributes; }
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _attributes.GetEnumerator();
		}

		#endregion
	}
}
