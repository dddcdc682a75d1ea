/*
 * Decodes and encodes BER length fields. A single byte below 128 holds the length itself;
 * otherwise a first byte of 0x80 plus N is followed by N big-endian length octets. Each
 * constructor fills both the raw length bytes and the integer value, which Bytes and Value expose.
 */
using System;
using TcpServerLib.LDAP.Contract;

namespace TcpServerLib.LDAP.BER
{
	internal class DataLength
	{
		private byte[] _lengthBytes;

		private int _dataLength;
		/// <summary>
		/// Decode Data Length from bytes[index].
		/// </summary>
		/// <param name="bytes">Source of bytes to decode Data Length from</param>
		/// <param name="index">Index of bytes[] array to get Data Length from</param>
		public DataLength(byte[] bytes, int index)
		{
			Contract.Array.RequireIndex(bytes,index);
			Contract.Object.Require(bytes[index]!=0xFF,"Invalid data length.");
			
			if(bytes[index]<128)
			{
				_dataLength=bytes[index];
				_lengthBytes=new byte[1];
				_lengthBytes[0]=bytes[index];
				return;
			}
			else
			{
				// Long form, e.g. 0x82 0x01 0x2C: two octets follow, giving 0x012C = 300, and
				// Bytes keeps all three bytes.
				int numberOfOctets=bytes[index]&0x7F;
				Contract.Object.Require(numberOfOctets<=4,"Unsupported data length.");
				Contract.Array.RequireIndex(bytes,index+numberOfOctets,"Invalid data length.");
				for (int i=index+1;i<index+numberOfOctets+1;i++)
				{
					_dataLength=(_dataLength<<8)+bytes[i];		
				}
				// Four octets with the top bit set shift into a negative int, so this rejects
				// values above int.MaxValue.
				Contract.Object.Require(_dataLength>=0,"Unsupported data length.");
				_lengthBytes=new byte[numberOfOctets+1];
				System.Array.Copy(bytes,index,_lengthBytes,0,_lengthBytes.Length);

				return;
			}
		}

		public DataLength(int length)
		{
			Contract.Object.Require(length>=0,"Invalid data length.");
			_dataLength=length;

			if(length<128)
			{
				_lengthBytes=new byte[1];
				_lengthBytes[0]=(byte)length;
			}
			else
			{
				// Always emits four length octets: on a little-endian host, 300 becomes 0x84 0x00
				// 0x00 0x01 0x2C after the reverse.
				byte[] bytes=BitConverter.GetBytes(length);
				System.Array.Reverse(bytes);
				_lengthBytes=new byte[bytes.Length+1];
				_lengthBytes[0]=Convert.ToByte(128+bytes.Length);
				System.Array.Copy(bytes,0,_lengthBytes,1,bytes.Length);
			}
			
		}

		public byte[] Bytes
		{
			get {return _lengthBytes;}
		}

		public int Value
		{
			get
			{
				return _dataLength;
			}


		}


	}
}
