using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace EvbeDex.Web.Controls
{
	/// <summary>
	/// The header's links to the sections of the interface (mail, collaboration, settings ...): "?section=" on the
	/// current page. It offers the sections App_Data/Navigation declares for the user type (those whose
	/// requirements the user meets); opening a section shows its first page that the user may see.
	/// </summary>
	public class HeaderNavigator : WebControl
	{
		private string type;

		/// <summary>"User" or "Admin": whose sections are shown; by default the current user's type (NavigationSection.GetUserType).</summary>
		public string Type
		{
			get { return type ?? NavigationSection.GetUserType(); }
			set { type = value; }
		}

		public bool ShowCollaboration { get; set; } = true;

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// a section opened from the header shows its first page in the content frame (the root master page
			// opens the session's RedirectURL there)
			string name = Page.Request.QueryString["section"];
			if (name == null || Page.IsPostBack || Page.Session == null || Page.Session["RedirectURL"] != null)
				return;
			// the sections the header offers (the user's while the system administrator acts as a user)
			string type = string.IsNullOrEmpty(Page.Request.QueryString["Impersonating"]) ? Type : "User";
			foreach (NavigationSection section in NavigationSection.GetSections(type))
				if (string.Equals(section.SectionName, name, StringComparison.OrdinalIgnoreCase))
				{
					// the root master page puts the application's path before it while impersonating
					string url = FirstPage(section.SectionName);
					if (url != null)
						Page.Session["RedirectURL"] = (string.IsNullOrEmpty(Page.Request.QueryString["Impersonating"]) ? WebPath.VirtualAppPath : "") + url;
				}
		}

		/// <summary>The first page of the section's tree whose node (and its parents) the user may see.</summary>
		private string FirstPage(string section)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(Page.Server.MapPath("~/App_Data/Navigation/" + section + ".xml"));
			}
			catch (Exception)
			{
				return null;
			}
			foreach (XmlElement node in doc.GetElementsByTagName("Node"))
			{
				string url = node.GetAttribute("NavigateUrl");
				if (url.Length == 0)
					continue;
				bool allowed = true;
				for (XmlElement n = node; n != null && allowed; n = n.ParentNode as XmlElement)
					allowed = QualeLio.HelperClasses.RadHelperMail.HasPermissions(n.GetAttribute("Requires"));
				if (allowed)
					return url.StartsWith("~/") ? url.Substring(2) : url;
			}
			return null;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// while the system administrator acts as a user (the root master page sets the type "User"), the
			// links keep the impersonation
			string query = Type != NavigationSection.GetUserType() ? "&Impersonating=true" : "";
			string current = NavigationSection.GetCurrentSectionName(Page.Session);
			foreach (NavigationSection section in NavigationSection.GetSections(Type))
			{
				if (section.SectionName == "UserCollaboration" && !ShowCollaboration)
					continue;
				if (!QualeLio.HelperClasses.RadHelperMail.HasPermissions(section.Requirements))
					continue;
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "?section=" + section.SectionName + query);
				if (string.Equals(section.SectionName, current, StringComparison.OrdinalIgnoreCase))
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "selected");
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.WriteEncodedText(Localizer.Global(section.LanguageEntry));
				writer.RenderEndTag();
				writer.Write(" ");
			}
		}
	}
}
