using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using System.Reflection;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.Reports;
using QualeLio;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// This is the base class for all master pages
    /// </summary>
    public class CustomMasterPage : MasterPage
    {
        /// <summary>
        /// When the page is initialized
        /// </summary>
        /// <param name="e">Passed Arguments</param>
        protected override void OnInit(System.EventArgs e)
        {
            // No extra work here; it passes straight to the base class so subclasses can add their
            // own setup.
            base.OnInit(e);
        }



        /// <summary>
        /// ID of this page
        /// </summary>
        public string PageID
        {
            get
            {
                // Throws when the page is not a CustomPage, because the "as" cast gives null.
                return (this.Page as CustomPage).GetPageID();
            }
        }

        /// <summary>
        /// The name of the current section
        /// </summary>
        public string CurrentSection
        {
            get { return NavigationSection.GetCurrentSectionName(Session); }
        }

        /// <summary>
        /// Gets the needed extra help if it has been set
        /// </summary>
        public string ExtraHelpID
        {
            get { return (this.Page as CustomPage).ExtraHelpID; }
        }

        /// <summary>
        /// Gets the containing custom page of this user control
        /// </summary>
        /// <returns>The custom page instance that this user control resides on</returns>
        private CustomPage _cpCache;
        /// <summary>
        /// Walks up the parent chain to the first CustomPage and caches the result. A null result
        /// is not cached, so the walk repeats on each call until a page is found.
        /// </summary>
        public CustomPage ParentPage
        {
            get
            {
                // Check cache first
                if (_cpCache != null)
                    return _cpCache;

                CustomPage theParentPage = null;
                Control theParent = this;
                while (!(theParent is CustomPage) && theParent != null)
                {
                    theParent = theParent.Parent;
                    if (theParent is CustomPage)
                    {
                        theParentPage = (CustomPage)theParent;
                    }
                }

                // Cache CustomPage to speed up future access
                _cpCache = theParentPage;

                return theParentPage;
            }
        }

        /// <summary>
        /// Gets a resource string from the global resource file by key
        /// based on the current locale
        /// </summary>
        /// <param name="ID">The key to lookup in the resources</param>
        /// <returns>The localized string</returns>
        public string GlobalString(string ID)
        {
            return ResourceManager.GetGlobalResourceString(ID);
        }

        /// <summary>
        /// Gets a page resource string from the global resource file by key
        /// based on the current locale
        /// </summary>
        /// <param name="ID">The key to lookup in the resources</param>
        /// <returns>The localized string</returns>
        protected string GetPageResourceString(string ID)
        {
            //Removes "QualeLio." from the beginning (this will usually be the case)
            string spaceName = "QualeLio.";
            // Uses the base type because the runtime type of an ASP.NET master is the class
            // generated from the markup, and the code-behind class is its base. For example,
            // "QualeLio.Foo" becomes the key prefix "Foo_".
            string baseName = this.GetType().BaseType.ToString();
            if (baseName.StartsWith(spaceName)) { baseName = baseName.Substring(spaceName.Length); }

            return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", baseName, ID), string.Format("{0}_", baseName));
        }

        /// <summary>
        /// Gets the copyright information for the bottom of the page
        /// </summary>
        public string Copyright
        {
            get
            {
                return ResourceManager.GetGlobalResourceString("@Copyright1") + " " + ResourceManager.GetGlobalResourceString("@Copyright2");
            }
        }

        /// <summary>
        /// Gets the application name and version
        /// </summary>
        public string ProductTitle
        {
            get
            {
                string ver = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
                // The trademark entity is removed from the name, and the version shows three
                // parts, such as "5.0.1".
                return CustomMailPage.ApplicationFriendlyName.Replace("&#8482;", "") + " " + ver;
            }
        }

        //Gets the main directional styles for the page
        public string TextDirectionClass
        {
            get
            {
                return "";
            }
        }
        //Gets the main directional styles for the page
        public string TextDirection
        {
            get
            {
                return "ltr";
            }

        }

        protected override void Render(HtmlTextWriter writer)
        {
            //Adds no cache information to the head
            if (this.Page is CustomPage)
            {
                (this.Page as CustomPage).AddNoCacheHeadItems();
            }

            // Runs before base.Render so the header links are removed before they are written. It
            // assumes the page has a theme and a server-side head.
            string theme = this.Page.Theme.ToLowerInvariant();
            // Goes from the end backwards so that RemoveAt does not shift the items still to be
            // checked.
            for (int i = this.Page.Header.Controls.Count - 1; i >= 0; i--)
            {
                if (this.Page.Header.Controls[i] is HtmlLink)
                {
                    HtmlLink item = (HtmlLink)this.Page.Header.Controls[i];
                    string href = item.Href.ToLowerInvariant();

                    // Remove existing control styles unless it is editor styles/spellcheck styles which are still controls
                    if (href.Contains("/app_themes/" + theme + "/controls/")
                        && !href.Contains("/app_themes/" + theme + "/controls/editor/")
                        && !href.Contains("/app_themes/" + theme + "/controls/spell/"))
                    {
                        this.Page.Header.Controls.RemoveAt(i);
                    }
                }
            }

            base.Render(writer);
        }
    }
}
