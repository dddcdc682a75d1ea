using System.Globalization;
using System.IO;
using System.Threading;
using EvbeDex.Common;
using Xunit;

namespace Tests.Common
{
	public class ResourceManagerTests
	{
		[Fact]
		public void LookupFallsBackFromSpecificToNeutralToEnglishThenToTheId()
		{
			string dir = Path.Combine(Path.GetTempPath(), "rmtest" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "en.xml"), "<translations><string id=\"@Hello\">Hello</string><string id=\"Login_Title\">Sign in</string><string id=\"OnlyEnglish\">English</string></translations>");
			File.WriteAllText(Path.Combine(dir, "de.xml"), "<translations><string id=\"Hello\">Hallo</string></translations>");
			CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
			try
			{
				ResourceManager.SetLanguageFolder(dir);
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
				Assert.Equal("Hallo", ResourceManager.GetGlobalResourceString("@Hello"));
				Assert.Equal("English", ResourceManager.GetGlobalResourceString("~OnlyEnglish"));
				// A page string: missing ids come back without the page prefix, so the page shows the bare id.
				Assert.Equal("Sign in", ResourceManager.GetGlobalResourceString("Login_Title", "Login_"));
				Assert.Equal("Missing", ResourceManager.GetGlobalResourceString("Login_Missing", "Login_"));
				Assert.Equal("@ResultCode_999", ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@ResultCode_999"));

				// The service points the manager at the shipped folder beside the program.
				ResourceManager.SetRelativeLanguageFolder("Translations");
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
				Assert.Equal("License conflict detected", ResourceManager.GetGlobalResourceString("@LicenseConflictSubject"));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = saved;
				Directory.Delete(dir, true);
			}
		}
	}
}
