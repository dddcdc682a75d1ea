/*
 * Renders one item of a user's RSS feed, chosen by two query values: ID picks the feed among the
 * user's stored feeds and Show picks the item within it. ShowArticle loads the feed through
 * UserCache and finds the item whose hashed title, description and date string matches Show. It
 * then fills the literals with encoded text. Any failure along the way leaves the literals empty
 * instead of raising an error.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Common;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using Telerik.WebControls;
using System.IO;
using EvbeDex.Common.RSS;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;

namespace QualeLio.Main
{
    public class frmRss_Body : QualeLio.HelperClasses.CustomPage
    {
        protected Literal litTitle;
        protected Literal litDesc;
        protected Literal litSub;
        protected Literal litDate;
        protected Literal litArticle;

        protected override void OnInit(EventArgs e)
        {
            Load += frmRss_Body_Load;
            base.OnInit(e);
        }

        private void frmRss_Body_Load(object sender, EventArgs e)
        {
            // Check if it is everything that we are looking for
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"] == string.Empty)
                return;
            // Both ID and Show must be non-empty; otherwise the page renders with every literal
            // blank.
            if (Request.QueryString["Show"] == null || Request.QueryString["Show"] == string.Empty)
                return;

            string feedUID = Request.QueryString["ID"];

            // Load the user's feeds
            RSSData feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);

            // Loop through the feeds to find the one we are looking for
            foreach (RSSFeedData feed in feeds.Feeds)
            {
                // Feed UIDs are compared exactly and only the first match is shown; if no feed
                // matches, the page stays blank.
                if (feed.UID == feedUID)
                {
                    // Attempt to show the article
                    ShowArticle(feed);
                    break;
                }
            }
        }

        private void ShowArticle(RSSFeedData item)
        {
            string itemUID = Request.QueryString["Show"];

            try
            {
                string rssDir = Path.Combine(WebPath.PhysicalAppPath, "App_Data\\RSS");

                if (!Directory.Exists(rssDir))
                {
                    Directory.CreateDirectory(rssDir);
                }

                // A malformed feed address throws here and is swallowed by the catch below. The
                // parsed Uri is later the base for resolving relative item links in ArticleLink.
                Uri url = new Uri(item.Data);
                RSS loadedRSS = UserCache.RSSFeed(item.UID, item.Data);

                if (loadedRSS == null)
                    throw new Exception("InvalidRSSFeed");

                // Look in the items to check for a hash match
                foreach (RSSItem itm in loadedRSS.Items)
                {
                    // The hash of title, description and date string serves as the item key. The
                    // Show value must equal that int's decimal text, including a leading minus
                    // sign when the hash is negative.
                    int hash = TextHelper.HashString(itm.Title + itm.Description + itm.DateString);
                    if (hash.ToString() == itemUID)
                    {
                        litTitle.Text = HttpUtility.HtmlEncode(loadedRSS.Title);
                        litDesc.Text = HttpUtility.HtmlEncode(loadedRSS.Description);
                        // The link is attribute-encoded for href and the title is HTML-encoded.
                        // Unlike the other fields, the article body below goes through HtmlFilter
                        // rather than being encoded.
                        litSub.Text = string.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", HttpUtility.HtmlAttributeEncode(ArticleLink(url, itm.Link)), HttpUtility.HtmlEncode(itm.Title));
                        litDate.Text = HttpUtility.HtmlEncode(itm.DateString);
                        litArticle.Text = EvbeDex.Common.Text.HtmlFilter.filter(itm.Description, 16);
                        return;
                    }
                }
            }
            catch
            {
                // Errors will be thrown from the load in from the RSS Feeds if dirs/files aren't present and
                // will also be caught here.
            }
        }

        /// <summary>
        /// Resolves an item link against the feed address, so a relative link such as "/news/1"
        /// takes the feed's scheme and host. The result is returned only when its scheme is http or
        /// https. An empty link, an unresolvable link or one with another scheme, such as one
        /// starting "javascript:", yields an empty string.
        /// </summary>
        private static string ArticleLink(Uri feedUrl, string link)
        {
            Uri target;
            if (!string.IsNullOrEmpty(link) && Uri.TryCreate(feedUrl, link, out target) &&
                (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                return target.AbsoluteUri;
            return string.Empty;
        }
    }
}
