using EvbeDex.Common;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Summary description for SmarterMailFolder.
	/// </summary>
	public class SmarterMailFolder
	{
        // Internal
        private SmarterMailFolderName m_name; 

        /// <summary>
        /// Wraps a folder name so it displays in the user's language.
        /// </summary>
        public SmarterMailFolder(SmarterMailFolderName name)
		{
            // Set the folder name
            m_name = name;
		}

        public override string ToString()
        {
			// Looks up a global resource keyed by "@" plus the enum name, for example "@" + Inbox.
			return ResourceManager.GetGlobalResourceString("@" + m_name.ToString());
        }
    }
}
