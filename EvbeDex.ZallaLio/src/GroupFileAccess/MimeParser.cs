using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Splits a message into its MIME parts, recording where each header and body lies in the
	/// file that the line feeder reads.
	/// </summary>
	public class MimeParser
	{
		private List<string> lines = new List<string>();
		private List<long> starts = new List<long>();
		private long endPosition;
		private int nextPartID;

		public MimePart Parse(MessageLineFeeder feeder)
		{
			string line;
			long start = feeder.FilePosition;

			lines.Clear();
			starts.Clear();
			nextPartID = 0;

			while (feeder.ReadLine(out line))
			{
				lines.Add(line);
				starts.Add(start);
				start = feeder.FilePosition;
			}
			endPosition = start;

			return ParsePart(0, lines.Count, start);
		}

		/// <summary>
		/// Parses lines [first, last) as one part. emptyPosition is its file offset when it has
		/// no lines.
		/// </summary>
		private MimePart ParsePart(int first, int last, long emptyPosition)
		{
			StringBuilder headerText = new StringBuilder();
			int body = first;

			while (body < last && lines[body].TrimEnd('\r', '\n').Length > 0)
				headerText.Append(lines[body++]);

			// the empty line that ends the header belongs to neither header nor body
			if (body < last)
				body++;

			MimePart part = new MimePart(new MimeHeader(headerText.ToString()), nextPartID++);
			part.HeaderStartFilePosition = first < last ? starts[first] : emptyPosition;
			part.BodyStartFilePosition = body < last ? starts[body] : EndOf(last, emptyPosition);
			part.BodyEndFilePosition = EndOf(last, emptyPosition);
			part.BodyLineCount = last - body;

			if (part.Header.ContentType.ToLowerInvariant() == "multipart")
			{
				MimeHeaderField type = part.Header["content-type"];
				string boundary = type == null ? "" : type["boundary"];
				if (boundary.Length > 0)
					ParseChildren(part, body, last, "--" + boundary);
			}

			return part;
		}

		private void ParseChildren(MimePart parent, int first, int last, string delimiter)
		{
			int childStart = -1;

			for (int i = first; i < last; i++)
			{
				string trimmed = lines[i].TrimEnd();
				if (!trimmed.StartsWith(delimiter))
					continue;

				string rest = trimmed.Substring(delimiter.Length);
				if (rest != "" && rest != "--")
					continue;

				if (childStart != -1)
					parent.Parts.Add(ParsePart(childStart, i, starts[i]));

				if (rest == "--")
					return;

				childStart = i + 1;
			}

			if (childStart != -1)
				parent.Parts.Add(ParsePart(childStart, last, EndOf(last, endPosition)));
		}

		/// <summary>
		/// The end of line last - 1 less its line break when a boundary line follows it.
		/// </summary>
		private long EndOf(int last, long emptyPosition)
		{
			if (last <= 0)
				return emptyPosition;

			long end = last < starts.Count ? starts[last] : endPosition;
			if (last < lines.Count)
			{
				string line = lines[last - 1];
				if (line.EndsWith("\r\n"))
					end -= 2;
				else if (line.EndsWith("\n"))
					end -= 1;
			}
			return end;
		}
	}
}
