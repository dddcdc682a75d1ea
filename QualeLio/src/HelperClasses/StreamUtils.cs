/*
 * Copies everything readable from a stream into a new byte array, reading 1024 bytes at a time
 * until Read returns 0. StreamToBytesNoSeek starts at the stream's current position, while
 * StreamToBytes rewinds to the start first and so needs a seekable stream.
 */
using System;
using System.IO;


namespace QualeLio.HelperClasses
{
	public class StreamUtils
	{
		public static byte[] StreamToBytesNoSeek(System.IO.Stream readableStream)
		{
			byte[] theByteArray = new byte[0];

			int numBytesRead = 0;
			do
			{
				byte[] currentBytes = new byte[1024];
				numBytesRead = readableStream.Read(currentBytes, 0, currentBytes.Length);
				if (numBytesRead > 0)
				{
					// Copy existing array to new array
					byte[] tmpArray = theByteArray;
					// Each chunk reallocates the result to the old length plus numBytesRead and
					// copies both parts, so only the bytes actually read are kept; a short read of
					// 300 bytes adds exactly 300.
					theByteArray = new byte[tmpArray.Length + numBytesRead];
					Array.Copy(tmpArray, 0, theByteArray, 0, tmpArray.Length);

					// Add newly read bytes
					Array.Copy(currentBytes, 0, theByteArray, tmpArray.Length, theByteArray.Length - tmpArray.Length);
				}
			}
			while (numBytesRead > 0);

			return theByteArray;
		}
		
		public static byte[] StreamToBytes(System.IO.Stream readableStream)
		{
			// Seek throws on a stream that cannot seek; StreamToBytesNoSeek handles those.
			readableStream.Seek(0, SeekOrigin.Begin);

			byte[] theByteArray = new byte[0];

			int numBytesRead = 0;
			do
			{
				byte[] currentBytes = new byte[1024];
				numBytesRead = readableStream.Read(currentBytes, 0, currentBytes.Length);
				if (numBytesRead > 0)
				{
					// Copy existing array to new array
					byte[] tmpArray = theByteArray;
					theByteArray = new byte[tmpArray.Length + numBytesRead];
					Array.Copy(tmpArray, 0, theByteArray, 0, tmpArray.Length);

					// Add newly read bytes
					Array.Copy(currentBytes, 0, theByteArray, tmpArray.Length, theByteArray.Length - tmpArray.Length);
				}
			}
			while (numBytesRead > 0);

			return theByteArray;
		}
	}
}
