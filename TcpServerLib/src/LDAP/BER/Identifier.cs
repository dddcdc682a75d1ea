/*
 * Splits a BER identifier byte into class (bits 7-6), encoding (bit 5) and tag number (bits 4-0),
 * or packs those three parts back into one byte; for example, 0x30 gives class 0, encoding 1 and
 * type 16.
 */
using System;

namespace TcpServerLib.LDAP.BER
{
	internal class Identifier
	{
		private byte _byte;
		private Class _class;
		private Encoding _encoding;
		private DataType _type;

		public Identifier(byte b)
		{
			_byte=b;
			_class=(Class)((b>>6)&3);
			_encoding=(Encoding)((b>>5)&1);
			_type=(DataType)(b&0x1F);
		}

		public Identifier(Class tClass,Encoding tEncoding,DataType tDataType)
		{
			_byte=(byte)(((byte)tClass<<6)+((byte)tEncoding<<5)+(byte)tDataType);
			_class=tClass;
			_encoding=tEncoding;
			_type=tDataType;
		}

		public byte Byte
		{
			get {return _byte;}
		}

		public Class BerClass
		{
			get {return _class;}
		}

		public Encoding BerEncoding
		{
			get {return _encoding;}
		}

		public DataType Type
		{
			get {return _type;}
		}

	}
}
