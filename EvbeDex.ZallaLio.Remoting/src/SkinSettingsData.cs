/*
 * Holds a default skin name, "Default", and two flags, both false, for letting domains or users
 * pick a skin.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class SkinSettingsData
	{
		public bool allowSkinSettingForDomains = false;

		public bool allowSkinSettingForUsers = false;

		public string defaultSkin = "Default";
	} // end SkinSettingsData
}
