using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains a name/value pair
	/// </summary>
	[Serializable()]
	public class GlobalUpdateField
	{
		/// <summary>
		/// Gets or sets the Name of the global update field
		/// </summary>
		public string name = "";

		/// <summary>
		/// Gets or sets the Description of the global update field
		/// </summary>
		public string description = "";

		/// <summary>
		/// Gets or sets the Type of the global update field
		/// </summary>
		public string type = "";

		/// <summary>
		/// Gets or sets the Default Value of the global update field
		/// </summary>
		public string defaultValue = "";
	} // end GlobalUpdateField
}
