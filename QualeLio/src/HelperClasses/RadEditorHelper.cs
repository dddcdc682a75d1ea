/*
 * Applies shared settings to a Telerik RadEditor: skin paths from the page theme, the toolbar
 * file, AJAX spell check and a per-user custom dictionary. It then picks a spell-check language
 * from the user's mail settings, using en-US when no dictionary file exists. A separate check
 * flags older Opera and Safari browsers.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using Telerik.WebControls.RadEditorUtils;
using System.IO;
using System.Globalization;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
	public class RadEditorHelper
	{
		public static void Setup(RadEditor RadAutoResponse, CustomPage thePage, System.Web.HttpBrowserCapabilities httpBrowserCapabilities)
		{
			// The user's email address is appended to the custom dictionary name, so each user
			// gets a separate dictionary.
			RadAutoResponse.SpellCustomDictionarySuffix = "-" + QualeLio.Global.CurrentUser.EmailAddress;

			RadAutoResponse.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
			RadAutoResponse.ToolsFile = "~/RadControls/Editor/EvbeDex_ToolsFile.xml";
			RadAutoResponse.Skin = "Editor";
			RadAutoResponse.Toolbars["MainToolbar"].Tools["SpellCheck"].CommandName = "AjaxSpellCheck";
            RadAutoResponse.EnableDocking = false;
            RadAutoResponse.EnableClientSerialize = false; // Ability to serialize the editor for later use
            RadAutoResponse.RadSpell.Skin = "Spell";

			try
            {
				// Remember to set EnableViewState to true for RadSpell as for some reason it does not have its viewstate enabled by default.
				UserMailSettingsData settings = HelperClasses.UserCache.GetUsersMailSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
				// An empty setting falls back to the current UI culture name, such as "fr-FR".
				if (settings.dictionaryLanguage == "")
					settings.dictionaryLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;

                // The language must have a matching .tdf file under App_Data\Dictionaries. For
                // example, "fr-FR" needs fr-FR.tdf, and without it the editor uses en-US.
                FileInfo f = new FileInfo(WebPath.PhysicalAppPath + @"App_Data\Dictionaries\" + settings.dictionaryLanguage + ".tdf");
				if (f.Exists)
				{
					RadAutoResponse.SpellDictionaryLanguage = settings.dictionaryLanguage;
					RadAutoResponse.RadSpell.DictionaryLanguage = settings.dictionaryLanguage;
					RadAutoResponse.RadSpell.EnableViewState = true;
				}
				else
				{
					RadAutoResponse.SpellDictionaryLanguage = "en-US";
					RadAutoResponse.RadSpell.DictionaryLanguage = "en-US";
					RadAutoResponse.RadSpell.EnableViewState = true;
				}

                RadAutoResponse.SpellDictionaryPath = "~/App_Data/Dictionaries/";
                RadAutoResponse.RadSpell.DictionaryPath = "~/App_Data/Dictionaries/";
			    // en-US uses the Telerik provider, and every other language uses the Microsoft
			    // provider.
			    if (RadAutoResponse.SpellDictionaryLanguage == "en-US")
				{
					RadAutoResponse.SpellCheckProvider = SpellCheckProvider.Telerik;
				}
				else
				{
					RadAutoResponse.SpellCheckProvider = SpellCheckProvider.Microsoft;
				}
			}
			catch(Exception ex)
			{
				// A failure here is only logged. The spell settings stay as they were, and the
				// rest of Setup still runs.
				HelperClasses.Utility.LogError(ex, "Unable to set spell check dictionary");
			}

			RadAutoResponse.ShowSubmitCancelButtons = false;
			if (httpBrowserCapabilities.Browser == "Netscape")
			{
				// fix throwing javascript errors in firefox by turning off server side rendering
				RadAutoResponse.EnableServerSideRendering = false;
			}
		}


		/// <summary>
		/// Checks if a browser is an older down-level browser.
		/// </summary>
		/// <param name="httpBrowserCapabilities">HttpBrowserCapabilities object for the browser.</param>
		/// <returns>True if the browser requires plain text composing.</returns>
		internal static bool IsDownLevelBrowser(System.Web.HttpBrowserCapabilities httpBrowserCapabilities)
		{
			// Returns true for Opera below major version 9, or for any browser whose name contains
			// "safari" below major version 2. For example, Safari 1.3 gives true and Opera 9.5
			// gives false. All other browsers give false.
			if (httpBrowserCapabilities.Browser.ToLowerInvariant() == "opera" && httpBrowserCapabilities.MajorVersion < 9)
				return true;
			if (httpBrowserCapabilities.Browser.ToLowerInvariant().Contains("safari") && httpBrowserCapabilities.MajorVersion < 2)
				return true;

			return false;
		}
	}
}
