/*
 * Works out which skin name a request should use. In the lite version it always returns
 * DefaultSkin. For a signed-in user with a domain, it walks global, domain and user settings,
 * where "Use Domain Default" and "Use Server Default" hand the choice up one level, then stores
 * the result in the session and a long-lived cookie. A signed-in user without a domain gets the
 * server default, and no cookie is written. With no user, it reads that cookie back, accepts it
 * only if ThemeExists confirms it, and otherwise uses the server default.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;


namespace QualeLio.HelperClasses
{
	public class SkinHelper
	{
		/// <summary>
		/// Format arguments: {0} is the link target, {1} the icon image source, {2} the text shown
		/// after the icon.
		/// </summary>
		public const string LinkTemplate = "<a href=\"{0}\" class=\"ButtonBarImageButton\"><img src=\"{1}\" align=\"absmiddle\" border=\"0\"> {2}</a>";

		/// <summary>
		/// Static and writable, so a change here affects every later request. It is the
		/// lite-version answer and the starting value before any settings are read.
		/// </summary>
		public static string DefaultSkin = "Horizon";


		/// <summary>
		/// Case-insensitive match against SkinXml.GetV5Skins(). The name "sm5" is refused before
		/// the list is consulted. A null Theme fails on ToLowerInvariant once the list has any
		/// entry, so callers check for null first.
		/// </summary>
		public static bool ThemeExists(string Theme)
		{
			if (string.Compare(Theme, "sm5", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return false;
			}

			string[] skins = SkinXml.GetV5Skins();
			foreach (string skin in skins)
			{
				if (Theme.ToLowerInvariant() == skin.ToLowerInvariant()) return true;
			}

			return false;
		}

		public static string GetTheme()
		{
			if (Licensing.Licensing.IsLiteVersion) return DefaultSkin;
			
			string theme = DefaultSkin;
			if (Global.CurrentUser != null)
			{
				GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				if ((Global.CurrentUser.domain != null) && (Global.CurrentUser.domain != ""))
				{
					DomainSettingsData ds = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
					UserMailSettingsData cd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

					// Example: domains may set skins, the domain lets users choose, and the user
					// holds "Use Domain Default". The domain's skin is taken; if that value is
					// "Use Server Default", the global skin is used instead.
					if (globalSettings.allowSkinSettingForDomains)
					{
						if (ds.allowSkinSettingForUsers)
						{
							theme = cd.defaultSkin;
							if (theme == "Use Domain Default")
								theme = ds.defaultSkin;
						}
						else
							theme = ds.defaultSkin;

						if (theme == "Use Server Default")
							theme = globalSettings.defaultSkin;
					}
					else
					{
						theme = globalSettings.defaultSkin;
					}

					// The cookie lets later requests without a signed-in user, handled in the else
					// branch below, show the same skin.
					HttpContext.Current.Session["Theme"] = theme;
					HttpCookie skinCookie = new HttpCookie("SM5Skin", theme);
					skinCookie.Expires = DateTime.Now.AddYears(10);
					HttpContext.Current.Response.Cookies.Add(skinCookie);
				}
				else
				{
					theme = globalSettings.defaultSkin;
				}
			}
			else
			{
				// Pull from cookie only
				HttpCookie cookie = HttpContext.Current.Request.Cookies["SM5Skin"];
				// A cookie value is used only if it names a known skin, so a stale or edited
				// cookie falls back to the server default.
				if (cookie != null && cookie.Value != null && ThemeExists(cookie.Value))
				{
					theme = cookie.Value;
				}
				else
				{
					GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(UserData.Empty);
					theme = globalSettings.defaultSkin;
				}
			}

			return theme;
		}
	}
}
