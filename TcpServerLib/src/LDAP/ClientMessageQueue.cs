/*
 * Splits a received packet into consecutive BER-framed messages, each one identifier byte followed
 * by length bytes and content. Each message is queued as a ClientMessage, to be taken out in
 * arrival order with GetNext.
 */
using System.Collections;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP
{
	internal class ClientMessageQueue
	{
		private Queue _clientMessages;

		public ClientMessageQueue(byte[] packet)
		{
			int startIndex = 0;
			_clientMessages = new Queue();
			do
			{
				int beginBytes = startIndex;

				// At least the identifier and one length byte must fit. An empty packet fails
				// here, because the do-while runs once.
				TcpServerLib.LDAP.Contract.Object.Require(beginBytes + 1 < packet.Length, "Message header exceeds packet size.");
				DataLength length = new DataLength(packet, ++startIndex);

				TcpServerLib.LDAP.Contract.Object.Require(length.Value >= 0 &&
					(long)beginBytes + 1 + length.Bytes.Length + length.Value <= packet.Length,
					"Message length exceeds packet size.");
				// For example, a message at 0 whose one-byte length holds 5 takes 1 + 1 + 5 = 7
				// bytes, and the next message starts at 7.
				byte[] bytes = Bytes.Extract(packet, beginBytes, 1 + length.Bytes.Length + length.Value);
				_clientMessages.Enqueue(new ClientMessage(bytes));
				startIndex = beginBytes + bytes.Length;
			} while (startIndex <= packet.Length - 1);
		}

		public ClientMessage GetNext()
		{
			// Queue.Dequeue throws on an empty queue, so callers check Empty first.
			return _clientMessages.Dequeue() as ClientMessage;
		}

		public bool Empty
		{
			get
			{
				if (_clientMessages.Count == 0)
				{
					return true;
				}
				return false;
			}
		}
	}
}
