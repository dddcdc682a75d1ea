/*
 * Provides the action handlers the event library calls, each taking the event type, configured
 * action inputs, event arguments and the firing hook, and reporting success as a bool. The alert
 * handlers resolve an owner (a user, a domain or the server-wide settings) and pick an alert
 * profile from that owner's list. They may then queue a popup item and save the owner, and send
 * email and SMS messages through EventHelper on behalf of the hook's owner. The other handlers
 * send a plain email, add an address to a user's whitelist, start a process or print to the
 * console. All handlers except DebugPrintAction catch every exception and return false.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Collections.Generic;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Various callable actions from the EventLibrary
	/// </summary>
	public class EventActions
	{
		#region Execute Action Methods

		/// <summary>
		/// Executes the alert user action
		/// </summary>
		public static bool AlertUserAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			try
			{
				List<AlertProfile> alertProfiles;
				List<PopupAlertItem> popupAlerts;
				
				// Get to address
				string toAddress = null;
				// Only the first argument keyed "emailaddress" is used, and the key comparison is
				// exact and case-sensitive.
				foreach(EventArgument argument in arguments)
				{
					if(argument.Key == "emailaddress")
					{
						toAddress = argument.GetValue();
						break;
					}
				}
				
				// Do nothing if a username could not be determined
				if(toAddress == null)
					return false;
					
				// Do nothing if the user could not be located
				User user = null;
				if(!Mailman.Get().GetUser(toAddress, ref user))
					return false;
				
				alertProfiles = user.Settings.alertProfiles;
				popupAlerts = user.Settings.popupAlerts;
					
				// Get the default profile
				AlertProfile fromAddressProfile = null;
				// There is no break, so if several profiles are flagged as default, the last one
				// in the list is used.
				foreach(AlertProfile profile in alertProfiles)
				{
					if(profile.IsDefaultProfile)
						fromAddressProfile = profile;
				}
					
				// Do nothing if there is no default profile
				if(fromAddressProfile == null)
					return false;
				
				
				string alertFrom = 	  ActionInput.GetValue(inputs, "alertfrom");
				string alertSubject = ActionInput.GetValue(inputs, "alertsubject");
				string alertBody =    ActionInput.GetValue(inputs, "alertbody");
				string alertShort =   ActionInput.GetValue(inputs, "alertshortbody");
				
				// Perform the popup alert
				if(fromAddressProfile.DoPopup)
				{
					// The popup item is added to the list read from user.Settings, and the time is
					// stamped before the user is saved.
					popupAlerts.Add(new PopupAlertItem(alertSubject, alertBody, DateTime.UtcNow));
					user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
					user.Save();
				}
					
				// Perform the email alert
				if(fromAddressProfile.DoEmail)
					EventHelper.SentAlertEmail(alertFrom, fromAddressProfile.EmailAddress, alertSubject, alertBody, hook.Owner);
					
				// Perform the SMS (short email) alert
				if(fromAddressProfile.DoSMS)
					EventHelper.SentAlertEmail(alertFrom, fromAddressProfile.SMSAddress, alertSubject, alertShort, hook.Owner);
				
				// The email and SMS sends are not checked individually; an exception from either
				// goes to the catch and returns false, even though a popup may already have been
				// saved.
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Executes the alert action
		/// </summary>
		public static bool AlertAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			try
			{
				string alertProfileGUID = ActionInput.GetValue(inputs, "alertprofileguid");
				string alertOwner = 			ActionInput.GetValue(inputs, "alertowner");	
				
				List<AlertProfile> alertProfiles;
				List<PopupAlertItem> popupAlerts;
				Domain domain = null;
				User user = null;

				// An empty owner selects the server-wide settings, an owner without "@" is treated
				// as a domain name, and anything else is treated as a user address. The same
				// three-way test is repeated below to decide which owner's settings get saved.
				if(alertOwner == "")
				{
					alertProfiles = Mailman.Get().settings.alertProfiles;
					popupAlerts = Mailman.Get().settings.popupAlerts;
				}
				else if (!alertOwner.Contains("@"))
				{
					if(!Mailman.Get().GetDomain(alertOwner, out domain))
						return false;
					
					alertProfiles = domain.settings.alertProfiles;
					popupAlerts = domain.settings.popupAlerts;
				}
				else
				{
					if(!Mailman.Get().GetUser(alertOwner, ref user))
						return false;
					
					alertProfiles = user.Settings.alertProfiles;
					popupAlerts = user.Settings.popupAlerts;
				}
					
				AlertProfile profile = null;
				// Uids are compared ignoring case under the invariant culture, and without a break
				// a later duplicate Uid wins.
				foreach(AlertProfile p in alertProfiles)
				{
					if(String.Compare(p.Uid, alertProfileGUID, true, CultureInfo.InvariantCulture) == 0)
					{
						profile = p;
					}
				}
				
				if(profile == null)
				{
					return false;
				}
				
				string alertFrom = 	  ActionInput.GetValue(inputs, "alertfrom");
				string alertSubject = ActionInput.GetValue(inputs, "alertsubject");
				string alertBody =    ActionInput.GetValue(inputs, "alertbody");
				string alertShort =   ActionInput.GetValue(inputs, "alertshortbody");
				
				if(profile.DoPopup)
				{
					popupAlerts.Add(new PopupAlertItem(alertSubject, alertBody, DateTime.UtcNow));
					
					if(alertOwner == "")
					{
						Mailman.Get().settings.popupAlertTimeUTC = DateTime.UtcNow;
						Mailman.Get().settings.Save();
					}
					else if (!alertOwner.Contains("@"))
					{
						domain.settings.popupAlertTimeUTC = DateTime.UtcNow;
						domain.SaveSettings();
					}
					else
					{
						user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
						user.Save();
					}
				}
					
				if(profile.DoEmail)
					EventHelper.SentAlertEmail(alertFrom, profile.EmailAddress, alertSubject, alertBody, hook.Owner);
					
				if(profile.DoSMS)
					EventHelper.SentAlertEmail(alertFrom, profile.SMSAddress, alertSubject, alertShort, hook.Owner);
				
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sends an email to a specified address
		/// </summary>
		public static bool EmailAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			try
			{
				EventHelper.SentAlertEmail(ActionInput.GetValue(inputs, "emailfrom"), ActionInput.GetValue(inputs, "emailto"), 
					ActionInput.GetValue(inputs, "emailsubject"), ActionInput.GetValue(inputs, "emailbody"), hook.Owner);

				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Adds a user or domain to the trusted sender list for a specific user
		/// </summary>
		public static bool TrustedSenderAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			try
			{
				User userWhitelistOwner = null;
				
				string owner = ActionInput.GetValue(inputs, "owner");
				string address = ActionInput.GetValue(inputs, "addaddress");
				
				// If the owner cannot be found, nothing changes and the method still returns true.
				// An address that is already whitelisted also returns true without saving.
				if(Mailman.Get().GetUser(owner, ref userWhitelistOwner))
				{
					if(userWhitelistOwner.Settings.emailWhitelist.IsWhitelisted(address))
						return true;
							
					userWhitelistOwner.Settings.emailWhitelist.AddAddress(address);
					userWhitelistOwner.Save();
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Runs the specified command
		/// </summary>
		public static bool CommandLineAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			try
			{
				// Get theaction input
				string processPath = 	ActionInput.GetValue(inputs, "process");
				string processArguments =	ActionInput.GetValue(inputs, "arguments");
				
				// Start the process
				ProcessStartInfo processStart = new ProcessStartInfo(processPath, processArguments);
				processStart.WindowStyle = ProcessWindowStyle.Hidden;
				// Returns as soon as the process has started, with its window hidden; it neither
				// waits for the process to exit nor checks an exit code.
				Process.Start(processStart);
			}
			catch
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Prints event information to the debug console
		/// </summary>
		public static bool DebugPrintAction(Int32 eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook)
		{
			// Unlike the other handlers, this one has no try/catch, so an exception raised while
			// writing reaches the caller.
			Console.WriteLine("Event occured: " + eventType);
			foreach(ActionInput input in inputs)
				Console.WriteLine(input);
			foreach(EventArgument argument in arguments)
				Console.WriteLine(argument);
			return true;
		}
		
		#endregion
	}
}
