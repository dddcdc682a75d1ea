using System;

using EvbeDex.ZallaLio.Remoting.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Container class for a custom variable
	/// </summary>
	[Serializable]
	public class CustomVariableData
	{
		/// <summary>
		/// Name of the variable
		/// </summary>
		public string name = "";
		/// <summary>
		/// Value of the variable
		/// </summary>
		public string val = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomVariableData()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of variable</param>
		/// <param name="val">Value of the variable</param>
		public CustomVariableData(string name, string val)
		{
			// Both values are stored as given, so null arguments replace the empty string
			// defaults.
			this.name = name;
			this.val = val;
		}
	}
}
