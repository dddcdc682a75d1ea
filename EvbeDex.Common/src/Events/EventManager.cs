using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace EvbeDex.Events
{
	/// <summary>
	/// Knows the events the program fires, keeps the owners' hooks on them (saved to a file) and, when an event
	/// fires, runs the actions of every hook whose conditions its arguments pass. Actions are registered by name.
	/// </summary>
	public class EventManager
	{
		private readonly string hooksFile;
		private readonly object sync = new object();
		private readonly Dictionary<int, Event> events = new Dictionary<int, Event>();
		private List<EventHook> hooks = new List<EventHook>();
		private readonly Dictionary<string, EventActionDelegate> actions = new Dictionary<string, EventActionDelegate>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Hooks are read from and saved to hooksFile (none when null).
		/// </summary>
		public EventManager(string hooksFile)
		{
			this.hooksFile = hooksFile;
			DefineEvents();
			Load();
		}

		public void RegisterAction(string name, EventActionDelegate action)
		{
			lock (sync)
				actions[name] = action;
		}

		#region event catalogue

		private void Define(int id, string name, string category, EventRequirements req, params string[] conditionKeys)
		{
			Event e = new Event(id, id.ToString(), "@Event_" + name, "@EventCategory_" + category, req);
			foreach (string k in conditionKeys)
			{
				bool number = k.EndsWith("#");
				string key = k.TrimEnd('#', '!');
				EventCondition c = EventCondition.ConditionFactory(number ? "evbedex.events.eventconditionint" : "evbedex.events.eventconditionstring",
					"@EventCondition_" + key, key, "", "", "Equals");
				// A key marked '!' is the owner's own address or domain: filled in for users and domain admins.
				if (k.EndsWith("!"))
				{
					c.PrefillKey = key;
					c.Requirements = EventRequirements.DomainAdmin;
				}
				e.Conditions.Add(c);
			}
			events[id] = e;
		}

		private void DefineEvents()
		{
			EventRequirements sys = EventRequirements.SystemAdmin;
			Define((int)EventTypes.ServiceStarted, "ServiceStarted", "Server", sys, "service", "servername");
			Define((int)EventTypes.ServiceStopped, "ServiceStopped", "Server", sys, "service", "servername");
			Define((int)EventTypes.MemoryWarning, "MemoryWarning", "Server", sys, "memorymbused#", "memorypercent#", "servername");
			Define((int)EventTypes.ThreadCountWarning, "ThreadCountWarning", "Server", sys, "threads#", "servername");
			Define((int)EventTypes.SpoolWarning, "SpoolWarning", "Server", sys, "spoolcount#", "servername");
			Define((int)EventTypes.NewVersionSMAvailable, "NewVersionAvailable", "Server", sys, "version");
			Define((int)EventTypes.Uptime, "Uptime", "Server", sys, "uptimedays#", "servername");
			Define((int)EventTypes.LicenseExpire, "LicenseExpire", "Server", sys, "daysleft#", "licensetype");
			Define((int)EventTypes.MailServerSettingsUpdated, "MailServerSettingsUpdated", "Server", sys, "servername");
			Define(10011, "SpamAssassinError", "Server", sys, "spamassassinip", "consecutivefailures#", "filesize#");
			Define(10012, "GatewayFailure", "Server", sys, "gatewayip");
			Define(10013, "ClamAVError", "Server", sys, "clamip", "consecutivefailures#", "filesize#");
			Define(10016, "VirusFound", "Security", EventRequirements.None, "toaddress!", "fromaddress", "virusname", "subject");
			Define(10017, "OutgoingSpam", "Security", sys, "fromaddress", "toaddress", "weight#", "subject");
			Define(20003, "ListPosted", "Domain", EventRequirements.DomainAdmin, "domain!", "listname", "fromaddress");
			Define(20009, "ThrottleLimitReached", "Domain", EventRequirements.DomainAdmin, "domain!", "throttlelimittype");
			Define(30000, "MessageReceived", "Messages", EventRequirements.None, "emailaddress!", "fromaddress", "fromdomain", "subject", "spamlevel", "sizekb#");
			Define(30001, "MessageReceivedIntraDomain", "Messages", EventRequirements.None, "emailaddress!", "fromaddress", "subject", "sizekb#");
		}

		#endregion

		#region hooks

		private void Load()
		{
			if (string.IsNullOrEmpty(hooksFile) || !File.Exists(hooksFile))
				return;
			try
			{
				using (FileStream fs = File.OpenRead(hooksFile))
					hooks = (List<EventHook>)new BinaryFormatter().Deserialize(fs);
			}
			catch
			{
				hooks = new List<EventHook>();
			}
		}

		private void Save()
		{
			if (string.IsNullOrEmpty(hooksFile))
				return;
			string tmp = hooksFile + ".tmp";
			using (FileStream fs = File.Create(tmp))
				new BinaryFormatter().Serialize(fs, hooks);
			if (File.Exists(hooksFile))
				File.Delete(hooksFile);
			File.Move(tmp, hooksFile);
		}

		/// <summary>
		/// Adds the hook, replacing one with the same guid.
		/// </summary>
		public void HookEvent(EventHook hook)
		{
			lock (sync)
			{
				hooks.RemoveAll(delegate(EventHook h) { return h.Guid == hook.Guid; });
				hooks.Add(hook);
				Save();
			}
		}

		public void UnhookEvent(string guid)
		{
			lock (sync)
			{
				if (hooks.RemoveAll(delegate(EventHook h) { return h.Guid == guid; }) > 0)
					Save();
			}
		}

		/// <summary>
		/// The hooks of an owner ("" for the system); owners compare without case.
		/// </summary>
		public List<EventHook> GetHooksByOwner(string owner)
		{
			lock (sync)
				return hooks.FindAll(delegate(EventHook h) { return string.Compare(h.Owner, owner ?? "", StringComparison.OrdinalIgnoreCase) == 0; });
		}

		public EventHook GetHookByGuid(string guid)
		{
			lock (sync)
				return hooks.Find(delegate(EventHook h) { return h.Guid == guid; });
		}

		#endregion

		#region catalogue queries

		private static bool Allowed(Event e, bool systemLevel, bool domainLevel, bool userLevel, bool isEnterprise)
		{
			if ((e.Requirements & EventRequirements.SystemAdmin) != 0 && !systemLevel) return false;
			if ((e.Requirements & EventRequirements.DomainAdmin) != 0 && !systemLevel && !domainLevel) return false;
			if ((e.Requirements & EventRequirements.NotSystemAdmin) != 0 && systemLevel) return false;
			if ((e.Requirements & EventRequirements.Enterprise) != 0 && !isEnterprise) return false;
			return true;
		}

		/// <summary>
		/// The categories holding an event the level may hook and the domain does not restrict.
		/// </summary>
		public List<string> GetCategories(bool systemLevel, bool domainLevel, bool userLevel, List<int> restricted, bool isEnterprise)
		{
			List<string> list = new List<string>();
			foreach (Event e in events.Values)
			{
				if (restricted != null && restricted.Contains(e.EventId)) continue;
				if (!Allowed(e, systemLevel, domainLevel, userLevel, isEnterprise)) continue;
				if (!list.Contains(e.CategoryResourceId)) list.Add(e.CategoryResourceId);
			}
			return list;
		}

		/// <summary>
		/// Copies of the category's events that are not restricted.
		/// </summary>
		public List<Event> GetEvents(string category, List<int> restricted)
		{
			List<Event> list = new List<Event>();
			foreach (Event e in events.Values)
			{
				if (e.CategoryResourceId == category && (restricted == null || !restricted.Contains(e.EventId)))
					list.Add(e.Clone());
			}
			return list;
		}

		public Dictionary<int, Event> GetEventListClone()
		{
			Dictionary<int, Event> d = new Dictionary<int, Event>();
			foreach (KeyValuePair<int, Event> kv in events)
				d[kv.Key] = kv.Value.Clone();
			return d;
		}

		/// <summary>
		/// A copy of the event with the guid, or null.
		/// </summary>
		public Event GetEvent(string guid)
		{
			foreach (Event e in events.Values)
			{
				if (e.Guid == guid)
					return e.Clone();
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Runs, on a worker thread, the actions of every hook on the event whose conditions the arguments pass.
		/// A repeating hook waits RepeatFrequency minutes before it runs again; a hook that doesn't repeat runs
		/// once per firing.
		/// </summary>
		public void FireEvent(int eventId, List<EventArgument> arguments)
		{
			List<EventHook> matched = new List<EventHook>();
			lock (sync)
			{
				foreach (EventHook h in hooks)
				{
					if (h.EventGuid != eventId || !h.Matches(arguments))
						continue;
					if (h.Repeating && h.RepeatFrequency > 0 && h.LastFiredUTC.AddMinutes(h.RepeatFrequency) > DateTime.UtcNow)
						continue;
					h.LastFiredUTC = DateTime.UtcNow;
					matched.Add(h);
				}
			}
			if (matched.Count == 0)
				return;
			List<EventArgument> args = arguments ?? new List<EventArgument>();
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				foreach (EventHook h in matched)
					RunActions(eventId, h, args);
			});
		}

		private void RunActions(int eventId, EventHook hook, List<EventArgument> arguments)
		{
			foreach (EventAction a in hook.GetActionsClone())
			{
				EventActionDelegate d;
				lock (sync)
					actions.TryGetValue(a.ActionName, out d);
				if (d == null)
					continue;
				try
				{
					d(eventId, a.Inputs, arguments, hook);
				}
				catch
				{
				}
			}
		}
	}
}
