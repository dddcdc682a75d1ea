using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The disk space a domain or a user takes, in bytes, and the user's limit in megabytes.
	/// </summary>
	[Serializable]
	public class DiskSpaceUsage
	{
		public string name = "";
		public long diskSpace;
		public long maxDiskSpace;

		public DiskSpaceUsage()
		{
		}

		public DiskSpaceUsage(string name, long diskSpace)
		{
			this.name = name;
			this.diskSpace = diskSpace;
		}

		public DiskSpaceUsage(string name, long diskSpace, long maxDiskSpace) : this(name, diskSpace)
		{
			this.maxDiskSpace = maxDiskSpace;
		}
	}
}
