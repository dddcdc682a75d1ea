/*
 * Serializable settings record for one folder's automatic cleanup, taking either a size-based or a
 * date-based form depending on which constructor is used. Each constructor sets Type itself, so
 * the field defaults only apply to the fields the chosen constructor leaves unassigned.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    // AutoCleanSetting
    [Serializable]
    public class AutoCleanSetting {
        public AutoCleanType Type = AutoCleanType.Size;

        public bool Enabled = false;
        public string FolderName = "";

        public int ThresholdDays = 30;
        public int ProcessThresholdMB = 10;
        public int ProcessGoalMB = 5;

        public string Guid = "";

        /// <summary>
        /// Size form: Type becomes Size and ThresholdDays keeps its default of 30.
        /// </summary>
        public AutoCleanSetting(string _guid, string _folderName, bool _enabled, int _processThresholdMB, int _processGoalMB) {
            Type = AutoCleanType.Size;

            Guid = _guid;
            FolderName = _folderName;
            Enabled = _enabled;
            ProcessThresholdMB = _processThresholdMB;
            ProcessGoalMB = _processGoalMB;
        }

        /// <summary>
        /// Date form: Type becomes Date and the MB fields keep their defaults of 10 and 5.
        /// </summary>
        public AutoCleanSetting(string _guid, string _folderName, bool _enabled, int _thresholdDays) {
            Type = AutoCleanType.Date;

            Guid = _guid;
            FolderName = _folderName;
            Enabled = _enabled;
            ThresholdDays = _thresholdDays;
        }
    }
}
