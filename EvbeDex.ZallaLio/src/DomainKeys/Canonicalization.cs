using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.DomainKeys
{
	/// <summary>
	/// Reads a message's DomainKey-Signature header and sending domain, and builds the "nofws"
	/// canonical form: the headers after the signature (only those named in h= when it is given),
	/// unfolded, then the body, every line with all whitespace removed and trailing empty lines
	/// dropped.
	/// </summary>
	public class Canonicalization
	{
		/// <summary>
		/// The unfolded value of the first DomainKey-Signature header, or null when there is none.
		/// </summary>
		public string domainkeySignature = null;

		/// <summary>
		/// Domain of the Sender header, else of the From header.
		/// </summary>
		public string sendingDomain = "";

		public Canonicalization(string messageText)
		{
			string sender = "";
			string from = "";
			foreach (string header in ReadHeaders(messageText, false))
			{
				string name = HeaderName(header);
				string value = header.Substring(header.IndexOf(':') + 1).Trim();
				if (name == "domainkey-signature" && domainkeySignature == null)
					domainkeySignature = value;
				else if (name == "sender" && sender.Length == 0)
					sender = value;
				else if (name == "from" && from.Length == 0)
					from = value;
			}
			sendingDomain = DomainOf(sender.Length > 0 ? sender : from);
		}

		/// <summary>
		/// Where the sending domain publishes its signing policy.
		/// </summary>
		public string domainkeyBaseDomain
		{
			get { return "_domainkey." + sendingDomain; }
		}

		public string canonicalize(string algorithm, ArrayList headerFields, ref string messageText)
		{
			if (algorithm.Trim().ToLowerInvariant() != "nofws")
				throw new ArgumentException("Unknown canonicalization algorithm: " + algorithm);

			List<string> names = null;
			if (headerFields != null)
			{
				names = new List<string>();
				foreach (string field in headerFields)
					names.Add(field.Trim().ToLowerInvariant());
			}

			StringBuilder sb = new StringBuilder();
			foreach (string header in ReadHeaders(messageText, true))
			{
				if (names == null || names.Contains(HeaderName(header)))
					sb.Append(NoWhitespace(header)).Append("\r\n");
			}
			sb.Append("\r\n");

			List<string> body = new List<string>();
			using (StringReader sr = new StringReader(messageText))
			{
				string line;
				while ((line = sr.ReadLine()) != null && line.Length > 0)
				{
				}
				while ((line = sr.ReadLine()) != null)
					body.Add(NoWhitespace(line));
			}
			while (body.Count > 0 && body[body.Count - 1].Length == 0)
				body.RemoveAt(body.Count - 1);
			foreach (string line in body)
				sb.Append(line).Append("\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// The unfolded header fields; with afterSignature only those following the first
		/// DomainKey-Signature header.
		/// </summary>
		private static List<string> ReadHeaders(string messageText, bool afterSignature)
		{
			List<string> headers = new List<string>();
			bool signatureSeen = false;
			using (StringReader sr = new StringReader(messageText))
			{
				string line;
				while ((line = sr.ReadLine()) != null && line.Length > 0)
				{
					if ((line[0] == ' ' || line[0] == '\t') && headers.Count > 0)
						headers[headers.Count - 1] += line;
					else
						headers.Add(line);
				}
			}
			if (!afterSignature)
				return headers;

			List<string> after = new List<string>();
			foreach (string header in headers)
			{
				if (signatureSeen)
					after.Add(header);
				else if (HeaderName(header) == "domainkey-signature")
					signatureSeen = true;
			}
			return after;
		}

		private static string HeaderName(string header)
		{
			int colon = header.IndexOf(':');
			return colon < 0 ? "" : header.Substring(0, colon).Trim().ToLowerInvariant();
		}

		private static string NoWhitespace(string line)
		{
			StringBuilder sb = new StringBuilder(line.Length);
			foreach (char c in line)
				if (c != ' ' && c != '\t' && c != '\r' && c != '\n')
					sb.Append(c);
			return sb.ToString();
		}

		private static string DomainOf(string address)
		{
			int lt = address.IndexOf('<');
			int gt = address.IndexOf('>', lt + 1);
			if (lt >= 0 && gt > lt)
				address = address.Substring(lt + 1, gt - lt - 1);
			int at = address.LastIndexOf('@');
			return at < 0 ? "" : address.Substring(at + 1).Trim().ToLowerInvariant();
		}
	}
}
