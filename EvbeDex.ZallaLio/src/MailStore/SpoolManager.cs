/*
 * Spreads spooled messages across numbered SubSpool directories under the configured spool path
 * and lists spool files for processing. All state is static and shared by every instance. NextPath
 * hands out subdirectories round-robin, building and creating them on first use. HeaderFiles and
 * EmailFiles scan the root and every SubSpool directory. Changing SubSpools discards the built
 * path list so the next NextPath rebuilds it.
 */
using System.Collections;
using System.IO;
using EvbeDex.Common;
using System.Timers;

namespace EvbeDex.ZallaLio.MailStore
{
    public class SpoolManager
    {
        /// <summary>
        /// Cached on first access. The spool path itself is read from settings on every use, so a
        /// changed spoolPath takes effect at once.
        /// </summary>
        private static Mailman _mailman = null;
        static int _subspools = 10;
        /// <summary>
        /// Index of the last subspool handed out; guarded by lockobj together with the path array.
        /// </summary>
        static int _tracker = 0;
        static string[] _subspoolpaths = null;
        static object lockobj = new object();

        static private Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();

                return _mailman;
            }
        }

        static private string _path
        {
            get
            {
                return mailman.settings.spoolPath;
            }
        }
        #region Properties
        public string Path
        {
            get { return mailman.settings.spoolPath; }
        }

        public static int SubSpools
        {
            get
            {
                return _subspools;
            }
            set
            {
                if (value == _subspools)
                    return;

                // Clearing the array under the same lock NextPath uses makes the next NextPath
                // call rebuild it at the new count.
                lock (lockobj)
                {
                    _subspools = value;
                    _subspoolpaths = null;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a list of header files in the spool folder.  This method recurses subdirectories
        /// and outputs a normalized file listing to avoid queue jumping when multiple spool directories
        /// are in use.
        /// </summary>
        /// <returns>A list of file paths (strings)</returns>
        public string[] HeaderFiles()
        {
            ArrayList files = new ArrayList();

            string[] rootFiles = Directory.GetFiles(_path, "*.hdr");
            foreach (string f in rootFiles)
                files.Add(f);

            // Matches every SubSpool directory present, including ones beyond the current
            // SubSpools count.
            string[] allDirectories = Directory.GetDirectories(_path, "SubSpool*");
            int maxlength = -1;
            System.Collections.ArrayList dfiles = new System.Collections.ArrayList();

            foreach (string dir in allDirectories)
            {
                string[] subSpoolFiles = Directory.GetFiles(dir, "*.hdr");
                if (subSpoolFiles.Length > maxlength)
                    maxlength = subSpoolFiles.Length;

                dfiles.Add(subSpoolFiles);
            }

            // Interleaves subdirectories one file at a time so no single subspool is drained
            // first. Example: A=[a1,a2,a3] and B=[b1] yield a1, b1, a2, a3 after the root files.
            // With no subdirectories, maxlength stays -1 and the loop is skipped.
            for (int counter = 0; counter < maxlength; counter++)
                foreach (string[] arr in dfiles)
                    if (counter < arr.Length)
                        files.Add(arr[counter]);

            return (string[])files.ToArray(typeof(string));
        }

        /// <summary>
        /// While the header files are not needed, this method runs to get an email file count.
        /// Gets a list of email files in the spool folder.  This method recurses subdirectories
        /// </summary>
        /// <returns>A list of file paths (strings)</returns>
        public string[] EmailFiles()
        {
            ArrayList files = new ArrayList();

            string[] rootFiles = Directory.GetFiles(_path, "*.eml");
            foreach (string f in rootFiles)
                files.Add(f);

            string[] allDirectories = Directory.GetDirectories(_path, "SubSpool*");

            // Unlike HeaderFiles, each subdirectory's files are appended whole, without
            // interleaving.
            foreach (string dir in allDirectories)
            {
                string[] subSpoolFiles = Directory.GetFiles(dir, "*.eml");
                foreach (string f in subSpoolFiles)
                    files.Add(f);
            }

            return (string[])files.ToArray(typeof(string));
        }

        public string NextPath
        {
            get
            {
                try
                {
                    // With fewer than two subspools, everything goes to the root spool path.
                    if (_subspools < 2)
                        return _path;

                    string lp = null;

                    lock (lockobj)
                    {
                        if (_subspoolpaths == null)
                            GenerateArray();

                        // Increments before reading, so with 10 subspools successive calls return
                        // SubSpool1 through SubSpool9, then SubSpool0, and repeat.
                        _tracker++;

                        if (_tracker >= _subspoolpaths.Length)
                            _tracker = 0;

                        lp = _subspoolpaths[_tracker];
                    }

                    if (lp != null)
                        return lp;
                    else
                        return _path;
                }
                catch
                {
                    // Any failure, such as a directory that cannot be created, falls back to the
                    // root path.
                    return _path;
                }
            }
        }

        /// <summary>
        /// Must run under lockobj, as it does when NextPath calls it. Each path ends in a
        /// backslash, and its directory is created if absent.
        /// </summary>
        private void GenerateArray()
        {
            _subspoolpaths = new string[_subspools];

            for (int si = 0; si < _subspools; si++)
            {
                _subspoolpaths[si] = System.IO.Path.Combine(_path, string.Format("SubSpool{0}\\", si));

                if (!Directory.Exists(_subspoolpaths[si]))
                    Directory.CreateDirectory(_subspoolpaths[si]);
            }

        }
        #endregion
    }
}
