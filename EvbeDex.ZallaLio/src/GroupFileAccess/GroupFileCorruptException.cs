using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Thrown when the index blocks of a group file cannot be read.
	/// </summary>
	public class GroupFileCorruptException : Exception
	{
		public GroupFileCorruptException(string filePath)
			: base(String.Format("Group file '{0}' is corrupt.", filePath))
		{
		}
	}
}
