using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// Reads a message file (a spool .eml): its header, its MIME parts and their text. The
	/// header and parts are parsed on first use and kept until FreeMemory.
	/// </summary>
	public class MimeReader
	{
		private string filePath;
		private int size;
		private RFC2822Header header;
		private MimePart mainPart;

		public MimeReader(string filePath)
		{
			this.filePath = filePath;
			this.size = (int)new FileInfo(filePath).Length;
		}

		public string FilePath
		{
			get { return filePath; }
		}

		/// <summary>
		/// The file's length when it was opened.
		/// </summary>
		public int Size
		{
			get { return size; }
		}

		public RFC2822Header Header
		{
			get
			{
				if (header == null)
				{
					StringBuilder text = new StringBuilder();
					using (StreamReader reader = new StreamReader(filePath, Encoding.Default))
					{
						string line = reader.ReadLine();
						while (line != null && line.Length > 0)
						{
							text.Append(line).Append("\r\n");
							line = reader.ReadLine();
						}
					}
					header = new RFC2822Header(text.Append("\r\n").ToString());
				}
				return header;
			}
		}

		public MimePart MainPart
		{
			get
			{
				if (mainPart == null)
				{
					using (BinaryReader reader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
						mainPart = new MimePart(new MimeParser().Parse(new MessageLineFeeder(reader, 0, reader.BaseStream.Length)));
				}
				return mainPart;
			}
		}

		/// <summary>
		/// The body of a part as stored, transfer encoding left in place, each line ending "\r\n".
		/// </summary>
		public string ExtractPart(MimePart part)
		{
			StringBuilder text = new StringBuilder();
			using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				stream.Seek(part.FilePart.BodyStartFilePosition, SeekOrigin.Begin);
				StreamReader reader = new StreamReader(stream, Encoding.Default);
				for (int i = 0; i < part.FilePart.BodyLineCount; i++)
					text.Append(reader.ReadLine()).Append("\r\n");
			}
			return text.ToString();
		}

		/// <summary>
		/// The whole message as stored.
		/// </summary>
		public void GetText(ref string text)
		{
			text = File.ReadAllText(filePath, Encoding.Default);
		}

		/// <summary>
		/// True when the decoded text of a text part contains the string, in any case.
		/// </summary>
		public bool Contains(string text)
		{
			foreach (string partText in GetTextParts())
			{
				if (partText.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) != -1)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when a text part holds any of the arguments. With wildCard set, '*' stands for
		/// any run of characters and '?' for one.
		/// </summary>
		public bool ContainsText(string[] searchArguments, bool wildCard)
		{
			foreach (string argument in searchArguments)
			{
				string trimmed = argument.Trim();
				if (trimmed.Length == 0)
					continue;
				if (!wildCard && Contains(trimmed))
					return true;
				if (wildCard)
				{
					Regex pattern = new Regex(Regex.Escape(trimmed).Replace("\\*", ".*").Replace("\\?", "."), RegexOptions.IgnoreCase | RegexOptions.Singleline);
					foreach (string partText in GetTextParts())
					{
						if (pattern.IsMatch(partText))
							return true;
					}
				}
			}
			return false;
		}

		private List<string> GetTextParts()
		{
			List<string> texts = new List<string>();
			AddTextParts(MainPart, texts);
			return texts;
		}

		private void AddTextParts(MimePart part, List<string> texts)
		{
			if (part.Header.ContentType.ToLowerInvariant() == "text")
				texts.Add(part.FilePart.Decode(ExtractPart(part)));
			foreach (MimePart child in part.Parts)
				AddTextParts(child, texts);
		}

		/// <summary>
		/// Drops the parsed header and parts; they are read again when next asked for.
		/// </summary>
		public void FreeMemory()
		{
			header = null;
			mainPart = null;
		}
	}
}
