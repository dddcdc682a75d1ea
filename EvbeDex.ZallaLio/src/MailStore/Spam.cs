/*
 * Chooses spam thresholds and the action to take for a message's spam weight, drawing on the
 * server-wide settings, a domain's override and a user's override. Domain values apply only when
 * the server allows domain overrides and the domain has its override active. A user override
 * supplies its own actions but never its own thresholds. The static mailman field holds the
 * Mailman instance once the class is first used, and both methods read its settings. Ip4rLookup is
 * a SpamCheck that also records which ip4r domain to query.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A simple class that holds methods and variables related to spam checking.
	/// </summary>
	public class Spam
	{
		#region Constructors

		public Spam() {}
		
		#endregion
		
		#region Variables
		
		public static Mailman mailman = Mailman.Get();

		#endregion
		
		#region Methods

		/// <summary>
		/// Uses the same domain-or-global test as GetSpamAction, so for a given domain both methods
		/// report the same thresholds.
		/// </summary>
		public static void GetSpamThresholds(Domain domain, out Int32 spamLevelHighWeight, out Int32 spamLevelMedWeight, out Int32 spamLevelLowWeight)
		{
			if(mailman.settings.spamCheckAllowDomainOverride && domain != null && domain.settings.spamCheckOverrideActive)
			{
				spamLevelHighWeight = domain.settings.spamLevelHighWeight;
				spamLevelMedWeight = domain.settings.spamLevelMedWeight;
				spamLevelLowWeight = domain.settings.spamLevelLowWeight;	
			}
			else
			{
				spamLevelHighWeight = mailman.settings.spamLevelHighWeight;
				spamLevelMedWeight = mailman.settings.spamLevelMedWeight;
				spamLevelLowWeight = mailman.settings.spamLevelLowWeight;	
			}
		}

		/// <summary>
		/// Tiers are checked from high to low, and the first threshold the weight reaches wins. For
		/// example, with high 10, medium 5 and low 2, a weight of 7 gives "medium" and the medium
		/// action, while a weight of 1 returns null and leaves spamLevel as "none".
		/// </summary>
		public static ContentFilterAction2 GetSpamAction(User user, Domain domain, Int32 spamWeight, ref bool ranDomainFilter, ref bool ranGlobalFilter, ref string spamLevel)
		{
			Int32 spamLevelHighWeight = Int32.MaxValue;
			Int32 spamLevelMedWeight = Int32.MaxValue;
			Int32 spamLevelLowWeight = Int32.MaxValue;
			ContentFilterAction2 foundAction = null;
			spamLevel = "none";
			
			if(mailman.settings.spamCheckAllowDomainOverride && domain != null && domain.settings.spamCheckOverrideActive)
			{
				spamLevelHighWeight = domain.settings.spamLevelHighWeight;
				spamLevelMedWeight = domain.settings.spamLevelMedWeight;
				spamLevelLowWeight = domain.settings.spamLevelLowWeight;	
			} else
			{
				spamLevelHighWeight = mailman.settings.spamLevelHighWeight;
				spamLevelMedWeight = mailman.settings.spamLevelMedWeight;
				spamLevelLowWeight = mailman.settings.spamLevelLowWeight;	
			}
			
			// A user override pairs the user's actions with the thresholds chosen above and leaves
			// both ran flags untouched.
			if(user != null && mailman.settings.spamCheckAllowUserOverride && user.Settings.spamCheckOverrideActive)
			{
				if(spamWeight >= spamLevelHighWeight)
				{
					spamLevel = "high";
					foundAction = user.Settings.spamLevelHighAction;
				}
				else if(spamWeight >= spamLevelMedWeight)
				{
					spamLevel = "medium";
					foundAction = user.Settings.spamLevelMedAction;
				}
				else if(spamWeight >= spamLevelLowWeight)
				{
					spamLevel = "low";
					foundAction = user.Settings.spamLevelLowAction;
				}
			}
			else if(domain != null && mailman.settings.spamCheckAllowDomainOverride && domain.settings.spamCheckOverrideActive)
			{
				// The ran flags let a caller invoke this method repeatedly. Once a tier yields an
				// action other than Accept, its flag stays true, and later calls for that tier
				// return null with spamLevel set to "none". A missing action or an Accept action
				// clears the flag, so the tier can run again.
				if(!ranDomainFilter)
				{
					ranDomainFilter = true;
					if(spamWeight >= spamLevelHighWeight)
					{
						spamLevel = "high";
						foundAction = domain.settings.spamLevelHighAction;
					}
					else if(spamWeight >= spamLevelMedWeight)
					{
						spamLevel = "medium";
						foundAction = domain.settings.spamLevelMedAction;
					}
					else if(spamWeight >= spamLevelLowWeight)
					{
						spamLevel = "low";
						foundAction = domain.settings.spamLevelLowAction;
					}
						
					if(foundAction == null || foundAction.type == ContentFilterActionType2.Accept)
						ranDomainFilter = false;
				}
			}
			else
			{
				if(!ranGlobalFilter)
				{
					ranGlobalFilter = true;
					if(spamWeight >= spamLevelHighWeight)
					{
						spamLevel = "high";
						foundAction = mailman.settings.spamLevelHighAction;
					}
					else if(spamWeight >= spamLevelMedWeight)
					{
						spamLevel = "medium";
						foundAction = mailman.settings.spamLevelMedAction;
					}
					else if(spamWeight >= spamLevelLowWeight)
					{
						spamLevel = "low";
						foundAction = mailman.settings.spamLevelLowAction;
					}
					
					if(foundAction == null || foundAction.type == ContentFilterActionType2.Accept)
						ranGlobalFilter = false;
				}
			}
			
			return foundAction;
		}
		
		#endregion
	}
	
	/// <summary>
	/// An object that stores information about an ip4r lookup that is done
	/// </summary>
	public class Ip4rLookup : SpamCheck
	{
		///<summary>
		/// The ip4r domain to lookup
		///</summary>
		public string lookupDomain = "";
		
		///<summary>
		/// Constructor
		///</summary>
		///<param name="name">The name of this lookup filter.  Must be unique.</param>
		///<param name="lookupDomain">The ip4r domain to lookup.</param>
		public Ip4rLookup(string name, string lookupDomain, string description) : base(name, description)
		{
			this.lookupDomain = lookupDomain;
		}
	}
}
