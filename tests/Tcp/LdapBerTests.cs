using TcpServerLib.LDAP;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.ClientApplications.Common;
using Xunit;

namespace Tests.Tcp
{
	public class LdapBerTests
	{
		// A bind request (message 1, version 3, name a@x.com, simple password pw) and an unbind (message 2).
		static byte[] Packet()
		{
			byte[] bind = { 0x30, 0x15, 0x02, 0x01, 0x01, 0x60, 0x10, 0x02, 0x01, 0x03, 0x04, 0x07,
				(byte)'a', (byte)'@', (byte)'x', (byte)'.', (byte)'c', (byte)'o', (byte)'m', 0x80, 0x02, (byte)'p', (byte)'w' };
			byte[] unbind = { 0x30, 0x05, 0x02, 0x01, 0x02, 0x42, 0x00 };
			byte[] packet = new byte[bind.Length + unbind.Length];
			bind.CopyTo(packet, 0);
			unbind.CopyTo(packet, bind.Length);
			return packet;
		}

		[Fact]
		public void BindRequestDecodesAndItsResponseEncodes()
		{
			ClientMessageQueue queue = new ClientMessageQueue(Packet());
			ClientMessage bind = queue.GetNext();
			Assert.Equal(LdapApplication.BindRequest, bind.AppID.Application);
			Assert.Equal(1, bind.MessageID);

			int index = bind.LdapDataIndex;
			Integer version = new Integer(bind.Content, index, true);
			index += version.AllBytes.Length;
			Utf8String name = new Utf8String(bind.Content, index, true);
			index += name.AllBytes.Length + 1;
			Utf8String password = new Utf8String(bind.Content, index, false);
			Assert.Equal(3, version.Value);
			Assert.Equal("a@x.com", name.Value);
			Assert.Equal("pw", password.Value);

			ClientMessage unbind = queue.GetNext();
			Assert.Equal(LdapApplication.UnbindRequest, unbind.AppID.Application);
			Assert.Equal(2, unbind.MessageID);
			Assert.True(queue.Empty);

			ApplicationIdentifier response = new ApplicationIdentifier(Class.Application, Encoding.Constructed, LdapApplication.BindResponse);
			Assert.Equal(new byte[] { 0x30, 0x0C, 0x02, 0x01, 0x01, 0x61, 0x07, 0x0A, 0x01, 0x31, 0x04, 0x00, 0x04, 0x00 },
				ResponseHelper.BuildBasicResponse(bind, response, ResultCode.InvalidCredentials));

			DataLength longLength = new DataLength(300);
			Assert.Equal(300, new DataLength(longLength.Bytes, 0).Value);
			Assert.Equal(-129, new Integer(new Integer(-129, true).AllBytes, 0, true).Value);
		}

		[Fact]
		public void TruncatedMessageIsRefused()
		{
			byte[] packet = Packet();
			byte[] truncated = new byte[20];
			System.Array.Copy(packet, truncated, truncated.Length);
			Assert.Throws<BadDataException>(() => new ClientMessageQueue(truncated));
		}
	}
}
