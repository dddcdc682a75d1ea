using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace EvbeDex.ZallaLio.DomainKeys
{
	/// <summary>
	/// Signs an outgoing message with DomainKeys. The signature covers every header field of the
	/// message (Return-Path excepted) and the body, canonicalized the way MailAnalyzer verifies
	/// them once the signature header stands at the top of the message.
	/// </summary>
	public class MailSigner
	{
		private string p_signedHeader = "";

		/// <summary>
		/// The DomainKey-Signature header line to put in front of the message.
		/// </summary>
		public string signedHeader
		{
			get { return p_signedHeader; }
		}

		public bool signMail(RSACryptoServiceProvider rsaKey, string domain, string selector, string canonicalization, ref string messageText)
		{
			HeaderEntry he = new HeaderEntry();
			he.domain_name = domain;
			he.selector = selector;
			he.canonicalization_algorithm = (canonicalization == null || canonicalization.Trim().Length == 0) ? "simple" : canonicalization.Trim().ToLowerInvariant();
			he.list_of_header_fields = new ArrayList();

			using (StringReader sr = new StringReader(messageText))
			{
				string line;
				while ((line = sr.ReadLine()) != null && line.Length > 0)
				{
					int colon = line.IndexOf(':');
					if (line[0] == ' ' || line[0] == '\t' || colon <= 0)
						continue;
					string name = line.Substring(0, colon).Trim().ToLowerInvariant();
					if (name != "return-path")
						he.list_of_header_fields.Add(name);
				}
			}
			if (he.list_of_header_fields.Count == 0)
				return false;

			// The canonical form is built as the receiver will: the signature header first.
			string signedText = "DomainKey-Signature: a=rsa-sha1;\r\n" + messageText;
			string canonical;
			if (he.canonicalization_algorithm == "simple")
			{
				List<string> headerList = new List<string>();
				foreach (string name in he.list_of_header_fields)
					headerList.Add(name);
				canonical = new VerificationCanonicalizer(headerList).GetSimpleCanonicalization(ref signedText);
			}
			else
				canonical = new Canonicalization(signedText).canonicalize(he.canonicalization_algorithm, he.list_of_header_fields, ref signedText);

			he.signature_data = new Signing().sign(canonical, rsaKey);
			string header = he.rebuiltHeader;
			if (string.IsNullOrEmpty(header))
				return false;

			p_signedHeader = header;
			return true;
		}
	}
}
