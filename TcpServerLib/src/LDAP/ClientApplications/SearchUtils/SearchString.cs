using System.Collections;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	/// <summary>
	/// A string of a search filter: an attribute description, a value to match, or the SEQUENCE of
	/// initial/any/final parts of a substrings filter
	/// </summary>
	internal class SearchString : BasicType
	{
		public enum Type
		{
			ExactMatch,
			Initial,
			Any,
			Final,
			Present,
			Substrings
		}

		private Type _kind;
		private SearchString[] _parts = new SearchString[0];

		/// <summary>
		/// Without type definition the string is the attribute of a present filter. With substrings
		/// set, a SEQUENCE is read as the parts of a substrings filter.
		/// </summary>
		public SearchString(byte[] container, int index, bool includesTypeDefinition, bool substrings)
			: base(container, index, includesTypeDefinition)
		{
			if (!includesTypeDefinition)
			{
				_kind = Type.Present;
				return;
			}
			Identifier id = TypeIdentifier;
			if (substrings && id.BerClass == Class.Universal && id.Type == DataType.SequenceOrSequenceOf)
			{
				_kind = Type.Substrings;
				ArrayList parts = new ArrayList();
				int i = 0;
				while (i < DataBytes.Length)
				{
					SearchString part = new SearchString(DataBytes, i, true, false);
					parts.Add(part);
					i += part.Length;
				}
				_parts = parts.ToArray(typeof(SearchString)) as SearchString[];
			}
			else if (id.BerClass == Class.ContextSpecific)
			{
				switch ((int)id.Type)
				{
					case 0: _kind = Type.Initial; break;
					case 1: _kind = Type.Any; break;
					default: _kind = Type.Final; break;
				}
			}
			else
				_kind = Type.ExactMatch;
		}

		public SearchString(byte[] container, int index, Type type)
			: base(container, index, true)
		{
			_kind = type;
		}

		public Type Kind
		{
			get { return _kind; }
		}

		public string Value
		{
			get { return System.Text.Encoding.UTF8.GetString(DataBytes); }
		}

		/// <summary>
		/// The number of bytes the string takes in the filter
		/// </summary>
		public int Length
		{
			get { return AllBytes.Length; }
		}

		public SearchString[] Parts
		{
			get { return _parts; }
		}
	}
}
