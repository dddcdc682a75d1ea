using System;
using System.IO;

namespace EvbeDex.Licensing
{
	/// <summary>
	/// Tells whether the machine runs a hosting control panel that bundles the Lite version.
	/// </summary>
	public class LiteDetection
	{
		public static bool ControlPanelDetected
		{
			get { return Directory.Exists("/usr/local/cpanel"); }
		}

		public static bool DotNetPanelDetected
		{
			get
			{
				string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				return !string.IsNullOrEmpty(pf) && Directory.Exists(Path.Combine(pf, "DotNetPanel"));
			}
		}
	}
}
