using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains data about a logical drive
	/// </summary>
	[Serializable]
	public class DriveData
	{		
		/// <summary>
		/// The total usable space on this logical drive
		/// </summary>
		public long totalspace = 0;
		/// <summary>
		/// The available free space on this logical drive
		/// </summary>
		public long freespace = 0;
		/// <summary>
		/// The letter of this logical drive, such as C:\ or /
		/// </summary>
		public string letter = "";

		/// <summary>
		/// Create a new DriveData
		/// </summary>
		public DriveData(){}
		
	}
}
