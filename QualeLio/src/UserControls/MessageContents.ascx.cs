/*
 * Renders one mail message as HTML in the format chosen by MessageType: the HTML body, plain text,
 * the header block or the raw source. The markup is built once, cached in Output by LoadMessage or
 * Render, and written out on render. On the HTML path, cid: references become attachment-download
 * URLs and document-level tags are stripped. Scripts are filtered unless AllowScripts is set,
 * remote images are blanked for untrusted senders unless AllowImages is set, and links are set to
 * open in a new window. HasDangerousScripts and ImagesBlocked are only set as a side effect of
 * that build, so read them after LoadMessage or Render.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using QualeLio;

namespace QualeLio.UserControls
{
    [ToolboxData("<{0}:MessageContents runat=server />")]
    public class MessageContents : System.Web.UI.WebControls.Label
    {
        /// <summary>
        /// Matched case-insensitively against html, plain, header and raw; any other value renders
        /// an empty string.
        /// </summary>
        public string MessageType = "plain";

        /// <summary>
        /// Null renders nothing; MessageData.Empty renders the localized not-found message instead
        /// of a body.
        /// </summary>
        public MessageData Message = null;

        public bool AllowScripts = false;
        public bool AllowImages = false;

        public string FolderName;

        /// <summary>
        /// Owner of the mailbox being read; used in attachment URLs, in the raw-source lookup and
        /// by IsShared.
        /// </summary>
        public string ResourceOwnerUsername;

        /// <summary>
        /// Cached markup; null means not built yet, so the body is built at most once per instance.
        /// </summary>
        private string Output = null;

        public uint MessageID = 0;

        /// <summary>
        /// Set during the HTML build only when the image rewrite actually changed the markup.
        /// </summary>
        public bool ImagesBlocked = false;
        private bool hasDangerousScripts = false;

        public MessageContents()
        {
            this.EnableViewState = false;
        }

        private bool IsShared
        {
            get
            {
                // True when the mailbox owner differs from the signed-in user, ignoring case;
                // passed as the mapped flag in attachment URLs.
                return (ResourceOwnerUsername.ToLowerInvariant() != Global.CurrentUser.UserName.ToLowerInvariant());
            }
        }
		
		public bool HasDangerousScripts
		{
		    get
		    {
		        return hasDangerousScripts;
		    }
		}
		
		private string _imgGuid = null;
		public string ImgGuid
		{
		    get
		    {
		        // Created lazily and then kept, so every read on this instance returns the same
		        // 32-hex-digit value.
		        if(_imgGuid == null)
        		{
        		    _imgGuid = Guid.NewGuid().ToString("n");
        		}
        		return _imgGuid;
        	}
		}

        /// <summary>
        /// Builds the output ahead of rendering so that the page can check HasDangerousScripts and
        /// ImagesBlocked first.
        /// </summary>
        public void LoadMessage()
        {
            if (Output == null)
            {
                Output = GetMessageOutput();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Output == null)
            {
                Output = GetMessageOutput();
            }
            writer.WriteLine(Output);
        }

        private string GetMessageOutput()
        {
            if (Message == null)
                return "";
            if (Message == MessageData.Empty)
                return ResourceManager.GetGlobalResourceString("@ErrorMessageNotFound");

            switch (MessageType.ToLowerInvariant())
            {
                case ("html"): return GetHTML();
                case ("plain"): return GetPlainText();
                case ("header"): return GetHeader();
                case ("raw"): return GetRaw();
                default: return "";
            }
        }

        /// <summary>
        /// Orders keys longest first, so that with content ids img1 and img10, cid:img10 is
        /// replaced before cid:img1 can match its first five characters and corrupt it.
        /// </summary>
        public class LengthSort : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return y.Length - x.Length;
            }
        }

        /// <summary>
        /// Replaces every cid: reference in the body with a frmReadMail_Attachment.aspx URL naming
        /// the folder, message, part, file, owner and shared flag.
        /// </summary>
        public void ReplaceInlineAttachments(StringBuilder sbHTML, Dictionary<string, MessagePartData> cidParts)
        {
            //First fix any inline attachments.
            //This involves changing the inline attachments to actually work on the page
            List<string> cidKeys = new List<string>(cidParts.Keys);
            cidKeys.Sort(new LengthSort());
            foreach (string key in cidKeys)
            {
                MessagePartData part = cidParts[key];
                string fileName = EvbeDex.Common.Text.Encoder.DecodeHeaderString(part.fileName);

                if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822")
                    fileName += ".eml";

                string src = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}";
                sbHTML.Replace("cid:" + part.contentIdStripped, string.Format(src,
                    HttpUtility.UrlEncode(FolderName),
                    MessageID,
                    part.partID,
                    HttpUtility.UrlEncode(part.fileName),
                    HttpUtility.UrlEncode(ResourceOwnerUsername),
                    IsShared));
            }
        }

        /// <summary>
        /// Walks the part tree depth-first and records only leaf parts that have a non-blank
        /// content id, keyed by the trimmed id; if an id repeats, the later part wins.
        /// </summary>
        public void ReplaceInlineAttachments(MessagePartData part, StringBuilder sbHTML, ref Dictionary<string, MessagePartData> cidParts)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData p in part.MessageParts)
                {
                    ReplaceInlineAttachments(p, sbHTML, ref cidParts);
                }
            }
            else if (part.contentIdStripped.Trim().Length > 0)
            {
                cidParts[part.contentIdStripped.Trim()] = part;
            }
        }

        private string GetRaw()
        {
            // Fetches the full source for the owner's address in the current user's domain;
            // HTML-encoding inside pre keeps headers and markup visible as text.
            string rawMessage = RemoteWrapper.GetFullMessageText(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.domain, FolderName, MessageID);
            return "<pre><span class=\"ReadMailPlainText\">" + HttpUtility.HtmlEncode(rawMessage) + "</span></pre>";
        }

        private string GetHeader()
        {
            return "<pre><span class=\"ReadMailPlainText\">" + HttpUtility.HtmlEncode(Message.header) + "</span></pre>";
        }

        private string GetPlainText()
        {
            UserMailSettingsData settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            bool wasOriginallyText;
            // Decodes with the encoding named in the user's mail settings; wasOriginallyText
            // reports whether the message had a text part or only HTML.
            string retVal = Message.GetPlainText(out wasOriginallyText, EvbeDex.Common.Text.Encoder.GetEncoder(settings.textEncoding).BodyName);
            if (wasOriginallyText)
            {
                retVal = HttpUtility.HtmlEncode(retVal);
            }
            else
            {
                // An HTML-only message is first flattened to plain text, and then encoded like a
                // text message.
                retVal = HttpUtility.HtmlEncode(HtmlConverter.HtmlToPlainText(retVal));
            }
            string strTemp = retVal.Replace("\r\n\r\n\r\n", "\r\n\r\n");
            // Loops until the length stops changing, because one pass can leave runs behind; four
            // CRLFs become three, then two.
            while (strTemp.Length != retVal.Length)
            {
                retVal = strTemp;
                strTemp = retVal.Replace("\r\n\r\n\r\n", "\r\n\r\n");
            }

            strTemp = strTemp.Trim();
            // Carriage returns are dropped and each line feed becomes a br tag, so line breaks
            // survive as HTML.
            retVal = "<span class=\"ReadMailPlainText\">" + strTemp.Replace("\r", "").Replace("\n", "<br>") + "</span>";
            return retVal;
        }

        /// <summary>
        /// Checks four lists in order, stopping at the first match ignoring case: the user's
        /// whitelisted addresses, the domain's whitelisted addresses, the user's whitelisted
        /// domains and the domain's whitelisted domains.
        /// </summary>
        private bool IsTrustedSender(string email)
        {
            string domain = Parser.StripDomain(email);

            UserMailSettingsData userData = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            DomainSettingsData domainData = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            foreach (string s in userData.whitelistAddresses)
            {
                if (String.Equals(s, email, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            foreach (string s in domainData.whitelistAddresses)
            {
                if (String.Equals(s, email, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            foreach (string s in userData.whitelistDomains)
            {
                if (String.Equals(s, domain, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            foreach (string s in domainData.whitelistDomains)
            {
                if (String.Equals(s, domain, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }

        private string GetHTML()
        {
            UserMailSettingsData userSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            StringBuilder sbHTML = new StringBuilder();
            
            sbHTML.Append(Message.GetHTML(EvbeDex.Common.Text.Encoder.GetEncoder(userSettings.textEncoding).BodyName));
            
            //replace inline CIDs
            Dictionary<string, MessagePartData> cidParts = new Dictionary<string, MessagePartData>();
            // Collecting first and replacing second lets the collected ids be sorted by length
            // before any replacement.
            ReplaceInlineAttachments(Message.mainPart, sbHTML, ref cidParts);
            ReplaceInlineAttachments(sbHTML, cidParts);
            
            string retVal = sbHTML.ToString();

            //remove unneeded tags
            retVal = rxHTML.Replace(retVal, "");
            // Strips html, body, head, doctype and meta tags so the fragment can sit inside the
            // host page.
            retVal = rxBODY.Replace(retVal, "");
            retVal = rxHEAD.Replace(retVal, "");
            retVal = rxDOCTYPE.Replace(retVal, "");
            retVal = rxMETA.Replace(retVal, "");
            
            //fix style
            Match m = rxSTYLE.Match(retVal);
            if(m.Success)
            {
                // Only the first body rule found in a style block is changed; margin and padding
                // become xmargin and xpadding, so the browser ignores them and the host page
                // layout is not shifted.
                string orig = m.Groups[1].ToString();
                string repl = ReplaceEx.Replace(orig, "margin", "xmargin").Replace("padding", "xpadding");
                retVal = retVal.Replace(orig, repl);
            }
            
            //dangerous scripts
            if (!AllowScripts) 
            {
                // perform the parse for us.
                string filtered = HtmlFilter.filter(retVal, 16);
                // Any change made by the filter counts as dangerous content, which sets the flag
                // the page can read.
                if (filtered != retVal)
                {
                    hasDangerousScripts = true;
                    retVal = filtered;
                } 
            }
            
            // image blocking
            try
            {
                string fromAddress = Message.from;
                string before = retVal;
                // Image URLs are replaced with the local s.gif only when images are not allowed,
                // the sender is not whitelisted and the user's settings block images.
                if (!AllowImages && !IsTrustedSender(fromAddress) && UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).blockImages)
                {
                    // Covers src values of img tags, then background attributes on any tag; only
                    // quoted values match.
                    retVal = rxImgSrc.Replace(retVal, EvbeDex.Web.WebPath.VirtualAppPath + "s.gif");
                    retVal = rxBgImg.Replace(retVal, EvbeDex.Web.WebPath.VirtualAppPath + "s.gif");
                }
                if (!AllowImages && retVal != before)
                {
                    ImagesBlocked = true;
                }
            }
            catch { }
            
            //Make links open in a new window
            retVal = rxLinkTarget.Replace(retVal, "$1 $3");
            // Existing target text is removed first, then target="_blank" is added before the
            // closing bracket of each anchor opening tag.
            retVal = rxLink.Replace(retVal, "$1 target=\"_blank\"$2");
            retVal = regexURL.Replace(retVal, "<a target=\"_blank\" href=\"$1\">$1</a>");
            retVal = regexURL2.Replace(retVal, "<a target=\"_blank\" href=\"http://$1\">$1</a>");

            //filter again, since the rewriting above changes the markup
            if (!AllowScripts)
            {
                // The link rewriting inserts new markup, so the filter runs a second time over the
                // result.
                retVal = HtmlFilter.filter(retVal, 16);
            }

            //Make :hover, etc work
            retVal = ReplaceEx.Replace(retVal, "a:link", "a.innerStyle:link");
            retVal = ReplaceEx.Replace(retVal, "a:hover", "a.innerStyle:hover");
            retVal = ReplaceEx.Replace(retVal, "a:visited", "a.innerStyle:visited");
            return retVal;
        }

        private static Regex rxHTML = new Regex(@"\<\s*/?\s*HTML[^\>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex rxBODY = new Regex(@"\<\s*/?\s*BODY[^\>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex rxHEAD = new Regex(@"\<\s*/?\s*HEAD[^\>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex rxDOCTYPE = new Regex(@"\<!\s*/?\s*DOCTYPE[^\>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static Regex rxMETA = new Regex(@"\<\s*/?\s*META[^\>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches a style block that has no inner tag and captures its first rule whose selector
        /// text begins with body.
        /// </summary>
        private static Regex rxSTYLE = new Regex(@"\<STYLE[^>]*\>[^<]*(body[^{]*\{[^}]*\})[^<]*\</STYLE[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private static Regex regexURL = new Regex(@"(?<=^|[>\s])(?<!<a\s[^>]*>)((?:https?|ftp|mailto):\/\/(?:[A-Za-z0-9$_.+!*,;/?:@&~=-]|%[A-Fa-f0-9]{2}){4,}(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*,;/?:@&~=%-]*)?)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private static Regex regexURL2 = new Regex(@"(?<=^|[>\s])(?<!<a\s[^>]*>)(www\.[A-Za-z0-9.]*\.(?:com|net|gov|org|uk|ca|in|il|de)(?:/(?:(?:[A-Za-z0-9$_.+!*(),;/?{}:@&~=-])|%[A-Fa-f0-9]{2})*(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*(),;/?:@&~=%-]*)?[A-Za-z0-9$_+!*();/?:~-])?)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private static Regex rxLink = new Regex(@"(<a\s[^>]*)(>)", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex rxLinkTarget = new Regex(@"(<a\s[^>]*)(\starget=[^\s>\""]*)([^>]*>)", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// The lookbehind needs img, then src= and a quote on the same line; the capture runs up to
        /// the next quote.
        /// </summary>
        private static Regex rxImgSrc = new Regex(@"(?<=img\s+(?:.*)?src\=[\x27\x22])(?<Url>[^\x27\x22]*)(?=[\x27\x22])", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static Regex rxBgImg = new Regex(@"(?<=<(?:[^>]*)?\s+background\=[\x27\x22])(?<Url>[^\x27\x22]*)(?=[\x27\x22])", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
