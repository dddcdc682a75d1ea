using System.Collections.Generic;
using EvbeDex.ZallaLio.DomainKeys;
using Xunit;

namespace Tests.DomainKeys
{
	public class CanonicalizerTests
	{
		[Fact]
		public void SimpleCanonicalizationSignsOnlyListedHeadersAfterTheSignature()
		{
			string message = "Received: by x\r\nDomainKey-Signature: a=rsa-sha1; d=example.com;\r\n\tb=abc\r\nFrom: a@example.com\r\nTo: b@example.org\r\nSubject: hi\r\n\r\nbody line\r\n\r\n\r\n";
			VerificationCanonicalizer c = new VerificationCanonicalizer(new List<string>(new string[] { "from", "subject" }));
			string result = c.GetSimpleCanonicalization(ref message);
			Assert.Equal("From: a@example.com\r\nSubject: hi\r\n\r\nbody line\r\n", result);
		}
	}
}
