using System;
using System.Collections.Generic;
using System.Web.SessionState;

namespace EvbeDex.Web
{
	/// <summary>
	/// A section of the interface (its name starts with the user type: "UserEmail", "AdminSettings" ...)
	/// and the navigation entries Global.LoadNavigation reads from App_Data/Navigation: each entry
	/// names a script, the section (frame) it belongs to, what it requires and its language resource.
	/// A script that is the section's tree file (&lt;section&gt;.xml) makes the section: the header
	/// offers it, in file order, titled by the resource, to those who meet its requirements; a script
	/// that is a sidebar template (.ascx) is shown in the section's sidebar, in file order (a section
	/// without templates shows SectionNavigator, the tree of its file). The current section is kept
	/// in the session.
	/// </summary>
	public class NavigationSection
	{
		private const string SessionKey = "NavigationSessionCurrent";

		/// <summary>The navigation entries, by lower-case script name.</summary>
		public static Dictionary<string, NavigationSection> Navigation = new Dictionary<string, NavigationSection>();

		private readonly List<string> panelBarTemplates = new List<string>();

		public NavigationSection(bool isSplitter, string userLevelRequired)
		{
			IsSplitter = isSplitter;
			Type = userLevelRequired;
		}

		public NavigationSection(string frame, string script, string userLevelRequired, string requirementsMet, string resource)
		{
			SectionName = frame;
			Script = script;
			Type = userLevelRequired;
			Requirements = requirementsMet;
			LanguageEntry = resource;
		}

		public bool IsSplitter { get; private set; }
		public string SectionName { get; private set; }
		public string Script { get; private set; }
		/// <summary>"User" or "Admin".</summary>
		public string Type { get; private set; }
		public string Requirements { get; private set; }
		/// <summary>Global resource ID of the section's title.</summary>
		public string LanguageEntry { get; private set; }
		/// <summary>The sidebar templates (.ascx file names) of the section.</summary>
		public List<string> PanelBarTemplates { get { return panelBarTemplates; } }

		/// <summary>Gives the current user's type ("User" or "Admin"); the application sets it at start.</summary>
		public static Func<string> GetUserType = delegate { return "User"; };

		/// <summary>The section of that name, with its templates from the navigation entries.</summary>
		public static NavigationSection GetSection(string name)
		{
			string type = name.StartsWith("Admin", StringComparison.OrdinalIgnoreCase) ? "Admin" : "User";
			NavigationSection declared = GetSections(null).Find(s => string.Equals(s.SectionName, name, StringComparison.OrdinalIgnoreCase));
			NavigationSection section = new NavigationSection(declared != null ? declared.SectionName : name, null, type, declared != null ? declared.Requirements : "", declared != null ? declared.LanguageEntry : "@Section_" + name);
			foreach (NavigationSection entry in Navigation.Values)
				if (!entry.IsSplitter && string.Equals(entry.SectionName, name, StringComparison.OrdinalIgnoreCase) && entry.Script.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase))
					section.PanelBarTemplates.Add(entry.Script);
			return section;
		}

		/// <summary>The sections of a user type ("User" or "Admin", null for all): the entries naming a section's tree file, in file order.</summary>
		public static List<NavigationSection> GetSections(string type)
		{
			List<NavigationSection> sections = new List<NavigationSection>();
			foreach (NavigationSection entry in Navigation.Values)
				if (!entry.IsSplitter && (type == null || entry.Type == type) && string.Equals(entry.Script, entry.SectionName + ".xml", StringComparison.OrdinalIgnoreCase))
					sections.Add(entry);
			return sections;
		}

		/// <summary>The first section of the current user type.</summary>
		public static NavigationSection GetDefaultSection()
		{
			return GetSection(GetUserType() == "Admin" ? "AdminManage" : "UserEmail");
		}

		public static NavigationSection GetCurrentSection(HttpSessionState session)
		{
			string name = session[SessionKey] as string;
			return string.IsNullOrEmpty(name) ? GetDefaultSection() : GetSection(name);
		}

		public static string GetCurrentSectionName(HttpSessionState session)
		{
			return GetCurrentSection(session).SectionName;
		}

		public static void SetCurrentSection(HttpSessionState session, string name)
		{
			session[SessionKey] = name;
		}
	}
}
