/*
 * Splits a BER identifier byte into its class (top two bits), encoding flag (bit 5) and filter
 * type (low five bits), or packs those three parts back into one byte.
 */
namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	/// <summary>
	/// Defines the type of MatchingRuleAssertion.MatchingRuleID data.
	/// </summary>
	internal class FilterIdentifier
	{
		private byte _byte;
		private BER.Class _class;
		private BER.Encoding _encoding;
		private FilterType _type;

		public FilterIdentifier(byte @byte)
		{
			_byte = @byte;
			_class = (BER.Class)((@byte >> 6) & 3);
			_encoding = (BER.Encoding)((@byte >> 5) & 1);
			_type = (FilterType)(@byte & 31);
		}

		public FilterIdentifier(BER.Class @class, BER.Encoding encoding, FilterType type)
		{
			// Example: class 2, encoding 1, type 3 gives 128 + 32 + 3 = 163. The type is not
			// masked, so it must be below 32 to leave the other bits intact.
			_byte = (byte)(((int)@class << 6) + ((int)encoding << 5) + (byte)type);
			_class = @class;
			_encoding = encoding;
			_type = type;
		}

		public byte Byte { get { return _byte; } }

		public BER.Class BerClass { get { return _class; } }

		public BER.Encoding BerEncoding { get { return _encoding; } }

		public FilterType Type { get { return _type; } }
	}
}
