/*
 * Compresses dated archive folders of .eml messages into numbered zip files on a background
 * thread, then removes the messages and the emptied folders. Run starts DoArchiveZipping, one
 * worker at a time. Each pass recomputes the size cutoff from the mail settings, then scans the
 * main archive path and a copy of each domain rule's archive path. It passes the folders
 * GetDirectoriesToZip picks to ZipDirectory, which writes zips beside each folder and rolls to a
 * new file by size or count. Messages are deleted only after all zips are closed, and errors go
 * only to debugLog when it is set.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using EvbeDex.Compression.Zip;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio
{
	public class ArchiveZipper
	{
		#region Constructors

		/// <summary>
		/// The cutoff given to either constructor only holds until the first run, since
		/// DoArchiveZipping replaces it from the settings each time.
		/// </summary>
		public ArchiveZipper(int sizeCutoff)
		{
			this.sizeCutoff = sizeCutoff;
		}
		public ArchiveZipper(long sizeCutoff)
		{
			this.sizeCutoff = sizeCutoff;
		}


		#endregion

		#region Public Properties

		/// <summary>
		/// The worker thread sets this itself, so it can still read false for a moment after Run
		/// returns.
		/// </summary>
		public bool IsRunning
		{
			get { return isRunning; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The unlocked isRunning test is only a quick exit. The IsAlive test under the lock is
		/// what stops two calls from starting two workers, since isRunning is not yet true when the
		/// new thread starts.
		/// </summary>
		public void Run()
		{
			if(isRunning == true)
				return;

			lock(runZipperLockObj)
			{
				if(runThread != null && runThread.IsAlive == true)
					return;

				runThread = new Thread(new ThreadStart(this.DoArchiveZipping));
				runThread.Start();
			}
		}
		/// <summary>
		/// When this is null, all logging in this class is skipped.
		/// </summary>
		public Log debugLog;

		#endregion

		#region Private Functionality

		/// <summary>
		/// An exception that escapes a step ends the whole pass and is logged. isRunning is cleared
		/// in finally whatever happens.
		/// </summary>
		private void DoArchiveZipping()
		{
			try
			{
				isRunning = true;
				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Starting archive compression", DateTime.Now.ToShortTimeString()), LogLevels.Debug);

				// Example: a limit of 100 MB gives 100 * 1,047,552 = 104,755,200 bytes.
				sizeCutoff = Mailman.settings.archivedDataLimitInMB * (1024 * 1023); // We'll use the cutoff of 1023 to put a buffer in so we make sure it doesn't go over the size limit

				if(Directory.Exists(Mailman.settings.archivePath) == false)
				{
					if(debugLog != null)
						debugLog.Add(string.Format("Archive directory \"{0}\" does not exist", Mailman.settings.archivePath), LogLevels.Debug);
				}
				else
				{
					// Reads the field directly; it is already filled because the Mailman property
					// was read just above.
					string[] directoriesToZip = GetDirectoriesToZip(mailman.settings.archivePath);
					ZipDirectories(directoriesToZip);
				}

				// Loops over a shallow copy of the rules array, so replacing entries in the
				// settings during the pass does not change this loop.
				MessageArchiveRule[] rules = (MessageArchiveRule[])Mailman.settings.domainArchiveRules.Clone();
				foreach(MessageArchiveRule rule in rules)
				{
					if(Directory.Exists(rule.archivePath) == false)
					{
						if(debugLog != null)
							debugLog.Add(string.Format("Archive directory \"{0}\" does not exist", rule.archivePath), LogLevels.Debug);

						continue;
					}

					string[] directoriesToZip = GetDirectoriesToZip(rule.archivePath);
					ZipDirectories(directoriesToZip);
				}

				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Finished archive compression", DateTime.Now.ToShortTimeString()), LogLevels.Debug);
			}
			catch(Exception err)
			{
				if(debugLog != null)
					debugLog.Add(string.Format("1 {0}\r\n{1}", err.Message, err.StackTrace), LogLevels.Debug);
			}
			finally
			{
				isRunning = false;
			}
		}
		private void ZipDirectories(string[] directoriesToZip)
		{
			if(debugLog != null)
				debugLog.Add(string.Format("[{0}] Found {1} archive directories to compress", DateTime.Now.ToShortTimeString(), directoriesToZip.Length), LogLevels.Debug);

			foreach(string dir in directoriesToZip)
				ZipDirectory(dir);
		}
		/// <summary>
		/// Zips are written next to the folder as "name [n].zip": for a folder named X the first is
		/// "X [1].zip", then "X [2].zip", and so on. Any file already at that path is replaced.
		/// </summary>
		private void ZipDirectory(string zipPath)
		{
			ZipOutputStream	zipOutput = null;

			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(zipPath);
				string dirName = dirInfo.Name;
				string parentPath = dirInfo.Parent.FullName;

				int currZipNum = 1;

				byte[] datablock = new byte[8192];
				ZipEntry entry = null;
				int fileRead = 0;
				int sizeWritten = 0;
				int filesInCurrZip = 0;

				string zipFilePath = Path.Combine(parentPath, string.Format("{0} [{1}].zip", dirName, currZipNum));

				zipOutput = GetNewZipOutputStream(zipFilePath);

				ArrayList msgFiles = new ArrayList();
				// Only .eml files directly in the folder and in its immediate subfolders are
				// gathered. Deeper levels are not searched, and entries are named by file name
				// alone.
				string[] temp = Directory.GetFiles(zipPath, "*.eml");
				foreach(string f in temp)
					msgFiles.Add(f);
				string[] folderPaths = Directory.GetDirectories(zipPath, "*");
				foreach(string fp in folderPaths)
				{
					foreach(string f in Directory.GetFiles(fp, "*.eml"))
						msgFiles.Add(f);
				}
				string[] emailFiles = (string[])msgFiles.ToArray(typeof(string));

				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Starting archive of \"{1}\" which contains {2} messages.", DateTime.Now.ToShortTimeString(), zipPath, emailFiles.Length), LogLevels.Debug);

				foreach(string emailFile in emailFiles)
				{
					// sizeWritten counts uncompressed bytes read, and this test runs before each
					// message. So one zip can hold up to 10,001 messages, and its content can pass
					// the cutoff by the size of the last message added.
					if(sizeWritten > sizeCutoff || filesInCurrZip > 10000)
					{
						sizeWritten = 0;
						filesInCurrZip = 0;
						zipOutput.Finish();
						zipOutput.Close();

						zipFilePath = Path.Combine(parentPath, string.Format("{0} [{1}].zip", dirName, ++currZipNum));
						zipOutput = GetNewZipOutputStream(zipFilePath);
					}

					// The message file is closed in finally, but a read or write failure still
					// ends this folder through the outer catch.
					FileStream reader = File.OpenRead(emailFile);
					try
					{
						filesInCurrZip++;
						entry = new ZipEntry(Path.GetFileName(emailFile));
						zipOutput.PutNextEntry(entry);

						fileRead = reader.Read(datablock, 0, datablock.Length);
						while (fileRead > 0)
						{
							sizeWritten += fileRead;
							zipOutput.Write(datablock, 0, fileRead);

							fileRead = reader.Read(datablock, 0, datablock.Length);
						}
					}
					finally
					{
						if(reader != null)
							reader.Close();
					}
				}

				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Finished archiving messages.  Deleting messages from archive directory.", DateTime.Now.ToShortTimeString()), LogLevels.Debug);

				// Setting the stream to null afterwards keeps finally from finishing it a second
				// time. If anything above throws, the catch skips all deletion and the messages
				// stay in place.
				zipOutput.Finish();
				zipOutput.Close();
				zipOutput = null;

				// Delete all the eml files
				DeleteArchivedEmailFiles(emailFiles);

				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Finished deleting messages from archive directory.  Deleting the archive directory.", DateTime.Now.ToShortTimeString()), LogLevels.Debug);

				// Delete all the archive directory information
				foreach(string folderPath in folderPaths)
					DeleteEmailArchiveDirectory(folderPath, 0);
				// Runs after the subfolder deletions so that the top folder may already have no
				// subdirectories when its turn comes.
				DeleteEmailArchiveDirectory(zipPath, 0);

				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] Completed archive of \"{1}\"", DateTime.Now.ToShortTimeString(), zipPath), LogLevels.Debug);
			}
			catch(Exception err)
			{
				if(debugLog != null)
					debugLog.Add(string.Format("[{0}] An exception occurred while archiving \"{1}\"\r\n{2}\r\n{3}", DateTime.Now.ToShortTimeString(), zipPath, err.Message, err.StackTrace), LogLevels.Debug);
			}
			finally
			{
				if(zipOutput != null)
				{
					zipOutput.Finish();
					zipOutput.Close();
				}
			}
		}
		private void DeleteArchivedEmailFiles(string[] emailFiles)
		{
			foreach(string emailFile in emailFiles)
			{
				try
				{
					File.Delete(emailFile);
				}
				catch(Exception ex)
				{
					if(debugLog != null)
						debugLog.Add(string.Format("3 {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Debug);
				}
			}
		}
		/// <summary>
		/// Goes at most 16 levels deep (depth 0 to 15), removing subfolders first. It deletes this
		/// directory only if it holds no files. Directory.Delete is non-recursive, so a folder
		/// whose subfolders remain throws, and that is only logged.
		/// </summary>
		private void DeleteEmailArchiveDirectory(string archivePath, int depthcheck)
		{
			if(depthcheck > 15)
				return;

			try
			{
				string[] files = Directory.GetFiles(archivePath, "*");
				string[] folderPaths = Directory.GetDirectories(archivePath, "*");
				foreach(string folderPath in folderPaths)
					DeleteEmailArchiveDirectory(folderPath, depthcheck + 1);
				if(files.Length == 0)
					Directory.Delete(archivePath);
			}
			catch(Exception ex)
			{
				if(debugLog != null)
					debugLog.Add(string.Format("4 {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Debug);
			}
		}
		/// <summary>
		/// An earlier zip with the same name is deleted first, so a rerun overwrites the numbered
		/// zips.
		/// </summary>
		private ZipOutputStream GetNewZipOutputStream(string zipFilePath)
		{
			if(File.Exists(zipFilePath))
				File.Delete(zipFilePath);

			ZipOutputStream zipOutput = new ZipOutputStream(File.Create(zipFilePath));
			zipOutput.UseZip64 = EvbeDex.Compression.Zip.UseZip64.Off;
			zipOutput.SetLevel(9);

			return zipOutput;
		}
		/// <summary>
		/// Picks subfolders whose names are ten characters of three hyphen-separated numbers, read
		/// as year, month and day. It keeps each one that differs from today's local date in any
		/// part. Names that pass the length and split tests but fail to parse are logged and
		/// skipped.
		/// </summary>
		private string[] GetDirectoriesToZip(string archivePath)
		{
			ArrayList dirsToZip = new ArrayList();
			DateTime currDate = DateTime.Now;

			int currYear = currDate.Year;
			int currMonth = currDate.Month;
			int currDay = currDate.Day;

			string[] gotDirs = Directory.GetDirectories(archivePath);
			foreach(string gotDir in gotDirs)
			{
				DirectoryInfo dirInfo = new DirectoryInfo(gotDir);
				string dirName = dirInfo.Name;
				if(dirName.Length == 10)
				{
					string[] dateParts = dirName.Split(new char[] { '-' });
					if(dateParts.Length == 3)
					{
						try
						{
							int year = int.Parse(dateParts[0]);
							int month = int.Parse(dateParts[1]);
							int day = int.Parse(dateParts[2]);

							if(day != currDay || month != currMonth || year != currYear)
								dirsToZip.Add(gotDir);
						}
						catch(Exception err)
						{
							if(debugLog != null)
								debugLog.Add(string.Format("5 {0}\r\n{1}", err.Message, err.StackTrace), LogLevels.Debug);
						}
					}
				}
			}

			string[] ret = (string[])dirsToZip.ToArray(typeof(string));
			return ret;
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Fetches the Mailman on first use and reuses it afterwards.
		/// </summary>
		private MailStore.Mailman Mailman
		{
			get 
			{
				if(mailman == null)
					mailman = MailStore.Mailman.Get();
				return mailman;
			}
		}

		#endregion

		#region Member Variables

		private Thread runThread = null;
		private long sizeCutoff;
		private bool isRunning = false;
		private object runZipperLockObj = new object();
		private MailStore.Mailman mailman;

		#endregion
	}
}
