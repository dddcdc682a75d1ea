using System;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// A file Report.CreateFile wrote into the engine's temporary directory.
    /// </summary>
    public class ReportFile
    {
        #region Private Members

        private string filename;

        #endregion Private Members

        #region Constructors

        public ReportFile(string filename)
        {
            this.filename = filename;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The file name alone, without the directory.
        /// </summary>
        public string Filename
        {
            get { return filename; }
        }

        #endregion Properties
    }
}
