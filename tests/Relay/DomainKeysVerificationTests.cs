using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.DomainKeys;
using Xunit;

namespace Tests.Relay
{
	public class DomainKeysVerificationTests
	{
		private const string Message = "From: Sender <a@signer.test>\r\nTo: b@remote.test\r\nSubject: hello\r\n\r\nThe body  of the\r\nmessage.\r\n";

		/// <summary>
		/// Signs Message as the delivery does, publishes the key (and a "signs all" policy) on a
		/// DNS server on 127.0.0.1 and returns what MailAnalyzer makes of the text.
		/// </summary>
		private static MailAnalyzer Verify(string canonicalization, Func<string, string> change, out bool accepted)
		{
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
			string publicKey = PemHelper.GetPemFromPublicRsaKey(rsa).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "").Replace("\r\n", "");
			// The stored PEM private key is what a domain signs with.
			RSACryptoServiceProvider key = PemHelper.GetPrivateRsaKeyFromPem(PemHelper.GetPemFromPrivateRsaKey(rsa));
			string text = Message;
			MailSigner signer = new MailSigner();
			Assert.True(signer.signMail(key, "signer.test", "sel", canonicalization, ref text));
			string sent = change(signer.signedHeader + Message);

			Dictionary<string, List<byte[]>> table = new Dictionary<string, List<byte[]>>();
			table["sel._domainkey.signer.test/16"] = new List<byte[]> { LocalServers.Txt("k=rsa; p=" + publicKey) };
			table["_domainkey.signer.test/16"] = new List<byte[]> { LocalServers.Txt("o=-") };
			UdpClient dns;
			DnsManager.DnsServers = new string[] { LocalServers.StartDns(table, out dns) };
			DnsManager.ClearCache();
			try
			{
				MailAnalyzer analyzer = new MailAnalyzer();
				accepted = analyzer.SignatureVerify(ref sent);
				return analyzer;
			}
			finally
			{
				dns.Close();
				DnsManager.DnsServers = null;
			}
		}

		[Fact]
		public void SignedMessageVerifiesAfterARelayAddsReceivedHeaders()
		{
			foreach (string c in new string[] { "simple", "nofws" })
			{
				bool accepted;
				MailAnalyzer analyzer = Verify(c, delegate(string m) { return "Received: from x by y\r\n" + m; }, out accepted);
				Assert.True(accepted);
				Assert.Equal(DomainKey_Status.good, analyzer.checkStatus);
			}
		}

		[Fact]
		public void TamperedMessageFailsAndTheSignAllPolicyRefusesIt()
		{
			bool accepted;
			MailAnalyzer analyzer = Verify("nofws", delegate(string m) { return m.Replace("message.", "massage."); }, out accepted);
			Assert.False(accepted);
			Assert.Equal(DomainKey_Status.bad, analyzer.checkStatus);

			// nofws ignores whitespace changes; simple does not.
			Verify("nofws", delegate(string m) { return m.Replace("body  of", "body of"); }, out accepted);
			Assert.True(accepted);
			analyzer = Verify("simple", delegate(string m) { return m.Replace("body  of", "body of"); }, out accepted);
			Assert.Equal(DomainKey_Status.bad, analyzer.checkStatus);
		}

		[Fact]
		public void SignatureOfADomainDoesNotVerifyASenderDomainThatOnlyEndsInItsName()
		{
			bool accepted;
			MailAnalyzer analyzer = Verify("nofws", delegate(string m) { return "Sender: a@cosigner.test\r\n" + m; }, out accepted);
			Assert.Equal(DomainKey_Status.badformat, analyzer.checkStatus);
		}

		[Fact]
		public void UnsignedMessageFromADomainWithoutRecordsIsANonParticipant()
		{
			UdpClient dns;
			DnsManager.DnsServers = new string[] { LocalServers.StartDns(new Dictionary<string, List<byte[]>>(), out dns) };
			DnsManager.ClearCache();
			try
			{
				string text = Message;
				MailAnalyzer analyzer = new MailAnalyzer();
				Assert.True(analyzer.SignatureVerify(ref text));
				Assert.Equal(DomainKey_Status.nonparticipant, analyzer.checkStatus);
			}
			finally
			{
				dns.Close();
				DnsManager.DnsServers = null;
			}
		}
	}
}
