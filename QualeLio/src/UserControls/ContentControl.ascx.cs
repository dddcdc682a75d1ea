namespace QualeLio.UserControls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Reflection;
    using System.Text;

    using QualeLio.HelperClasses;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web;

    public class ContentControl : UserControl
    {
        /// <summary>
        /// Walks up the Parent chain from this control and returns the first CustomPage ancestor,
        /// or null when the chain ends without one.
        /// </summary>
        public CustomPage ParentPage
        {
            get
            {
                CustomPage p = null;
                Control c = this;

                while (!(c is CustomPage))
                {
                    if (c == null) { break; }
                    c = c.Parent;
                    if (c is CustomPage)
                    {
                        p = (CustomPage)c;
                    }
                }

                return p;
            }
        }

        public string PageTitle
        {
            get
            {
                // A null application title becomes the empty string.
                object title = ParentPage.ApplicationTitleString;

                return title != null ? (string)title : string.Empty;
            }
        }


        public string Copyright
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Copyright1") + " " + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Copyright2");
            }
        }

        public string ProductTitle
        {
            get
            {
                string strVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);

                return CustomMailPage.ApplicationFriendlyName.Replace("&#8482;", "") + " " + strVersion;
            }
        }

        public string VR
        {
            get
            {
                return EvbeDex.Web.WebPath.VirtualAppPath;
            }
        }

        public string TipText
        {
            get
            {
                object TipText = ParentPage.TipText;
                object successObj = ParentPage.ResultSuccess;
                string success = successObj == null ? string.Empty : (string)successObj;

                object failureObj = ParentPage.ResultFailure;
                string failure = failureObj == null ? string.Empty : (string)failureObj;

                // Success takes precedence: when both messages are set only the success div is
                // emitted, and when neither is set the result is empty; message text is inserted
                // as given.
                StringBuilder sb = new StringBuilder();
                if (success.Length > 0)
                {
                    sb.AppendFormat("<div class='TipTextSuccess'>{0}</div>", success);
                }
                else if (failure.Length > 0)
                {
                    sb.AppendFormat("<div class='TipTextFailure'>{0}</div>", failure);
                }

                return sb.ToString();
            }
        }

        public string ServerTime
        {
            get
            {
                return CustomPageBase.ServerTimeString;
            }
        }

        public string DomainTitle
        {
            get
            {
                // Returns empty when no user is signed in or the user has no domain.
                if (Global.CurrentUser != null && Global.CurrentUser.domain != null)
                {
                    return Global.CurrentUser.domain;
                }
                else 
                {
                    return "";
                }
            }
        }
        
        public string SectionTitle
        {
            get
            {
                object title = ParentPage.Title;

                string strTitle = title != null ? (string)title : string.Empty;

                // Only a non-empty title is wrapped in markup, so pages without a title render
                // nothing here.
                if (strTitle != "") 
                {
                    return "<span class='titletext'><font size=3>" + strTitle + "</font></span>";
                }
                else
                { 
                    return ""; 
                }
            }
        }
    }
}
