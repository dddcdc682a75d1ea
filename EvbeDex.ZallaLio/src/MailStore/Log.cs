using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A protocol log. Lines at or above logLevel are kept in memory and appended by Flush to a daily
	/// file beside the given path: "smtpLog.log" is written as "yyyy.MM.dd-smtpLog.log".
	/// </summary>
	public class Log
	{
		public int logLevel;
		private string path;
		private List<string> lines = new List<string>();
		private object fileLock = new object();

		public Log(string path, int logLevel)
		{
			this.path = path;
			this.logLevel = logLevel;
		}

		public string Path { get { return path; } }

		/// <summary>
		/// The file the lines of the given day go to.
		/// </summary>
		public string GetFilePath(DateTime day)
		{
			string dir = System.IO.Path.GetDirectoryName(path);
			return System.IO.Path.Combine(dir == null ? "" : dir, string.Format("{0:yyyy.MM.dd}-{1}", day, System.IO.Path.GetFileName(path)));
		}

		public void Add(string text, LogLevels level)
		{
			if ((int)level < logLevel)
				return;
			string line = string.Format("{0:HH:mm:ss} {1}", DateTime.Now, text);
			lock (lines)
				lines.Add(line);
		}

		/// <summary>
		/// Appends the kept lines to today's file.
		/// </summary>
		public void Flush()
		{
			string[] toWrite;
			lock (lines)
			{
				if (lines.Count == 0)
					return;
				toWrite = lines.ToArray();
				lines.Clear();
			}
			lock (fileLock)
			{
				string file = GetFilePath(DateTime.Now);
				string dir = System.IO.Path.GetDirectoryName(file);
				if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				File.AppendAllText(file, string.Join("\r\n", toWrite) + "\r\n", Encoding.UTF8);
			}
		}
	}
}
