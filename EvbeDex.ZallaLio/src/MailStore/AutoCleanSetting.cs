using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An auto-clean rule for one folder, kept in the global, domain or user settings. A size
	/// rule trims the folder to ProcessGoalMB once it passes ProcessThresholdMB; a date rule
	/// removes messages older than ThresholdDays.
	/// </summary>
	[Serializable]
	public class AutoCleanSetting
	{
		public AutoCleanType Type = AutoCleanType.Size;
		public bool Enabled = false;
		public string FolderName = "";
		public int ThresholdDays = 30;
		public int ProcessThresholdMB = 10;
		public int ProcessGoalMB = 5;
		public string Guid = "";

		/// <summary>
		/// An empty, disabled rule; the settings files are read through this.
		/// </summary>
		public AutoCleanSetting()
		{
		}

		public AutoCleanSetting(string guid, string folderName, bool enabled, int processThresholdMB, int processGoalMB)
		{
			Type = AutoCleanType.Size;
			Guid = guid;
			FolderName = folderName;
			Enabled = enabled;
			ProcessThresholdMB = processThresholdMB;
			ProcessGoalMB = processGoalMB;
		}

		public AutoCleanSetting(string guid, string folderName, bool enabled, int thresholdDays)
		{
			Type = AutoCleanType.Date;
			Guid = guid;
			FolderName = folderName;
			Enabled = enabled;
			ThresholdDays = thresholdDays;
		}
	}
}
