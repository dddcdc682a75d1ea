using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Which senders an auto-responder answers.
	/// </summary>
	public enum AutoResponseRestrictionLevel
	{
		NoWarnings,
		AllowEmail,
		AllowSMS,
		CampaignAllowEmail,
		CampaignNoAllow,
		ConfirmedAddress,
		NoSpam,
		OverrideUser,
		disableAllAutoResponses,
		spfNotFail,
		spfPass
	}
}
