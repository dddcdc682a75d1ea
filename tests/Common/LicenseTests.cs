using System;
using System.Text;
using EvbeDex.Licensing;
using Xunit;

namespace Tests.Common
{
	public class LicenseTests
	{
		[Fact]
		public void UnsignedActivationIsNotActiveAndTheServerRefusesActivation()
		{
			string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("licensekey=K1\nactivationkey=A1\nexpiration=2999-01-01\nfunctionality=ENT"));
			License forged = new License(payload + "." + Convert.ToBase64String(new byte[64]));
			Assert.False(forged.IsActivated);
			Assert.True(forged.IsExpired);

			// As the web's activation page does it.
			License license = new License("");
			license.LicenseKey = "K1";
			string log = "";
			ActivationLogDelegate d = delegate(string s) { log += s; };
			License.logDelegate += d;
			try
			{
				Assert.Equal("no key matches", license.Activate("http://licence.invalid/Activation.asmx", "pw"));
			}
			finally
			{
				License.logDelegate -= d;
			}
			Assert.False(license.IsActivated);
			Assert.Equal("", license.ActivationString);
			Assert.Contains("refused", log);
		}
	}
}
