using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.ZallaLioLogAnalyzer
{
	/// <summary>
	/// Searches a protocol log, whose lines read "HH:mm:ss [ip][session] text".
	/// </summary>
	public class LogAnalyzer
	{
		private static readonly Regex rxSession = new Regex(@"^\S+\s+(\[[^\]]*\]\[[^\]]*\])", RegexOptions.Compiled);
		private readonly string path;

		public LogAnalyzer(string path)
		{
			this.path = path;
		}

		private string[] ReadLines()
		{
			// The service may be writing to the file, so it is opened shared.
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader r = new StreamReader(fs, Encoding.UTF8))
				return r.ReadToEnd().Replace("\r\n", "\n").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Every line that holds the text (ignoring case).
		/// </summary>
		public StringBuilder Search(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in ReadLines())
			{
				if (line.IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
					sb.Append(line).Append("\r\n");
			}
			return sb;
		}

		/// <summary>
		/// Every line of each session that has a line holding the text (ignoring case), in the log's order.
		/// </summary>
		public StringBuilder GetSearchSessionTraffic(string text)
		{
			string[] lines = ReadLines();
			HashSet<string> sessions = new HashSet<string>();
			foreach (string line in lines)
			{
				if (line.IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				Match m = rxSession.Match(line);
				if (m.Success)
					sessions.Add(m.Groups[1].Value);
			}
			StringBuilder sb = new StringBuilder();
			foreach (string line in lines)
			{
				Match m = rxSession.Match(line);
				if ((m.Success && sessions.Contains(m.Groups[1].Value)) || (!m.Success && line.IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0))
					sb.Append(line).Append("\r\n");
			}
			return sb;
		}
	}
}
