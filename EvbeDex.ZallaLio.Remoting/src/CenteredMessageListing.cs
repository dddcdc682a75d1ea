/*
 * Splits an ordered message array around a seed position into the messages before it and the
 * messages after it, each returned as a new array.
 */
using System;

using EvbeDex.Common;

using EvbeDex.ZallaLio.Remoting.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class CenteredMessageListing
	{
		public MessageInfo[] Messages = new MessageInfo[0];

		public int SeedMessageIndex = -1;

		public CenteredMessageListing(MessageInfo[] Messages, int SeedMessageIndex)
		{
			this.Messages = Messages;
			this.SeedMessageIndex = SeedMessageIndex;
		}

		public CenteredMessageListing()
		{
		}

		public MessageInfo[] GetPreviousMessages()
		{
			// With Messages of length 5 and SeedMessageIndex 2, this returns indexes 0 and 1 and
			// GetNextMessages returns 3 and 4; the seed itself is in neither.
			if (SeedMessageIndex <= 0) return new MessageInfo[0];
			MessageInfo[] result = new MessageInfo[SeedMessageIndex];
			for (int i = 0; i < SeedMessageIndex; i++)
				result[i] = Messages[i];
			return result;
		}

		public MessageInfo[] GetPreviousMessagesReversed()
		{
			MessageInfo[] temp = GetPreviousMessages();
			
			MessageInfo[] result = new MessageInfo[temp.Length];
			for (int i = 0; i < temp.Length; i++)
				result[i] = temp[temp.Length - 1 - i];

			return result;
		}

		public MessageInfo[] GetNextMessages()
		{
			// The default seed of -1 yields every message here, since the result length is
			// Messages.Length - (-1) - 1.
			if (SeedMessageIndex >= (Messages.Length - 1)) return new MessageInfo[0];
			MessageInfo[] result = new MessageInfo[Messages.Length - SeedMessageIndex - 1];
			for (int i = 0; i < result.Length; i++)
				result[i] = Messages[i + 1 + SeedMessageIndex];
			return result;
		}
	}
}
