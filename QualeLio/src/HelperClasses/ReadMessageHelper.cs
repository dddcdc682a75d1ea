/*
 * Builds the HTML fragments for a message's read view: the attachment link list, the address and
 * subject tooltips, the links that switch between views, and an add-or-edit-contact button.
 * GenerateHeader is the entry point. It walks the MIME tree through CheckForAtts, places the
 * resulting fragments into the label dictionaries of an InnerPreview master page, and sets the
 * URLs or client scripts of the reply, reply-all and forward buttons. Attachments inside
 * winmail.dat are listed by fetching that part remotely and parsing it as TNEF. Several steps read
 * the current request's query string, so these methods expect to run inside an HTTP request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Text;
using System.Web.UI;
using EvbeDex.Common.TNEF;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Text;
using EvbeDex.Common;
using EvbeDex.Web;
using St = EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.Sharing;
using QualeLio.UserControls;
using Tl = EvbeDex.Web.Controls;

namespace QualeLio.HelperClasses
{
    /// <summary>
    ///  WebController for Reading a Message
    /// </summary>
    public class ReadMessageHelper
    {
        /// <summary>
        /// Link templates for one attachment: {0} is the URL-encoded folder, {1} the message uid,
        /// {2} the part id, {3} the URL-encoded file name, {4} the HTML-encoded link text, {5} the
        /// mailbox owner and {6} the shared flag. The second template differs only by
        /// winmaildat=true; it is used for entries extracted from a winmail.dat part, where {2} is
        /// the container part and {3} the entry's name.
        /// </summary>
        const string attString = "<a class=\"ReadMailLink\" target=\"_self\" href=\"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}\">{4}</a>";
        const string winMailAttString = "<a class=\"ReadMailLink\" target=\"_self\" href=\"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}&winmaildat=true\">{4}</a>";

        /// <summary>
        /// Reads through message data and generates a list of attachments
        /// </summary>
        /// <param name="part">message data to read through</param>
        /// <param name="sbAttachments">Append HTML entity to Attachment section on main Message box</param>
        /// <param name="attachmentCount">Number of attachments </param>
        /// <param name="msg"> The message to read attachments off of</param>
        /// <param name="currentFolder"> The current folder for the person viewing the message</param>
        public static void CheckForAtts(MessagePartData part, StringBuilder sbAttachments, ref int attachmentCount, MessageData msg, string currentFolder)
        {
            // Only leaf parts can be attachments. Container parts are descended depth-first,
            // sharing one builder and one counter, so links come out in MIME tree order.
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData curPart in part.MessageParts)
                {
                    CheckForAtts(curPart, sbAttachments, ref attachmentCount, msg, currentFolder);
                } // end  foreach part
            }
            else
            {
                // A leaf is kept only when its disposition starts with attachment or inline,
                // compared case-insensitively. Any other disposition, including an empty one,
                // skips the part.
                if (!part.disposition.ToLowerInvariant().StartsWith("attachment") && !part.disposition.ToLowerInvariant().StartsWith("inline")) { return; }
                // Inline parts whose main type is text are skipped. Inline parts of any other
                // type, such as an inline image, are still listed.
                if (part.type.Trim().ToLowerInvariant() == "text" && part.disposition.ToLowerInvariant().StartsWith("inline")) { return; }

                // A winmail.dat part is not listed itself. Instead its content is read, and each
                // valid entry inside the TNEF data gets its own link.
                if (part.fileName.Trim().ToLowerInvariant() == "winmail.dat")
                {
                    // The bytes come from this separate remote fetch. It is addressed as the
                    // resource owner's username at the current user's domain, with the message uid
                    // and this part's id.
                    MessagePartData realpart = HelperClasses.RemoteWrapper.GetMessagePart(global::QualeLio.Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + global::QualeLio.Global.CurrentUser.domain, currentFolder, msg.uid, part.partID);

                    byte[] bytes = realpart.GetBytes();
                    TnefFile file = TnefFile.ParseFromWinmailData(bytes);
                    foreach (TnefAttachment att in file.Attachments)
                    {
                        if(att.IsValid)
                        {
                            attachmentCount++;
                            // Each valid TNEF entry increments the shared counter. Its link uses
                            // the winmail template, with the container's part id and the entry's
                            // own file name.
                            sbAttachments.AppendFormat(winMailAttString, System.Web.HttpUtility.UrlEncode(currentFolder), msg.uid, part.partID, HttpUtility.UrlEncode(att.FileName), HttpUtility.HtmlEncode(att.FileName), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
                        }
                    }
                }

                // Every other leaf that passed the filters is listed, whether or not it has a
                // usable file name.
                if (part.fileName.Trim().ToLower(CultureInfo.InvariantCulture) != "winmail.dat")
                {
                    // The separator is written before incrementing, so it comes before every entry
                    // after the first. The first attachment sees a count of 0 and gets no
                    // separator; the second sees 1 and gets ', '.
                    if (attachmentCount >= 1) { sbAttachments.Append(", "); }
                    attachmentCount++;

                    // see if we can get a filename for the attachment
                    string outFilename = CommonTextConverter.FindAndDecodeWords(part.fileName);
                    // Encoded-word names are decoded first. A blank result falls back to the
                    // localized unnamed-attachment text, formatted with the count after
                    // incrementing, so an unnamed third attachment is numbered 3.
                    if (outFilename.Trim().Length == 0) { outFilename = string.Format(ResourceManager.GetGlobalResourceString("@UnnamedAttachment"), attachmentCount); }
                    // Attached messages (message/rfc822) get .eml appended unless the decoded name
                    // already ends with it, in any case. For example, Forwarded becomes
                    // Forwarded.eml.
                    if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822" && outFilename.ToLowerInvariant().EndsWith(".eml") == false)
                        outFilename += ".eml"; //Email attachments should always have .eml extension
                    // When the spoolmessage parameter is absent or empty, the name becomes a
                    // download link. For spool messages only the HTML-encoded name is written,
                    // with no link.
                    if (HttpContext.Current.Request.QueryString["spoolmessage"] == null || HttpContext.Current.Request["spoolmessage"] == "")
                        sbAttachments.AppendFormat(attString, HttpUtility.UrlEncode(currentFolder), msg.uid, part.partID, HttpUtility.UrlEncode(outFilename), HttpUtility.HtmlEncode(outFilename), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
                    else
                        sbAttachments.Append(HttpUtility.HtmlEncode(outFilename));
                }
            } // end else there are no child parts on this part
        } // end CheckForAtts


        /// <summary>
        /// Generates a tooltip with friendly names
        /// </summary>
        static public string GenerateAddressTooltip(string addressList, int zIndex)
        {
            // Both strings collect every parsed address followed by ', '. fullResult uses each
            // address's Format, while result uses its friendly name where one exists.
            EmailAddress[] addresses = EmailParser.GetEmailAddressesFromString(addressList);
            string fullResult = "";
            string result = "";

            foreach (EmailAddress address in addresses)
            {
                fullResult += address.Format + ", ";
                result += address.FriendlyIfPossible + ", ";
            }

            // Only the friendly list is capped. Beyond 75 characters it keeps the first 75 and
            // appends '...', so a 90-character list shows 75 characters plus the ellipsis.
            if (result.Length > 75)
            {
                result = result.Substring(0, 75) + "...";
            }

            // Trimming removes the trailing ', ' left by the loop. Since only commas and spaces
            // are trimmed, a truncation ellipsis stays.
            fullResult = fullResult.Trim(new char[] { ',', ' ' });
            result = result.Trim(new char[] { ',', ' ' });

            // Lists that are equal, including both empty, return plain encoded text, so no input
            // yields an empty string. A non-empty friendly list that differs from the full list
            // becomes a hover popup, whose element id is lbl{zIndex}Div (for example lbl60Div). A
            // differing but empty friendly list returns the localized no-address placeholder.
            if (fullResult == result)
                return HttpUtility.HtmlEncode(fullResult);
            else if (result.Length > 0)
                return string.Format("<div style=\"z-index: {2}; position: relative; overflow: visible\">\r\n\t\t\t\t\t\t\t\t\t\t<span onmouseover=\"document.getElementById('{3}Div').style.visibility = 'visible';\">{0}</span>\r\n\t\t\t\t\t\t\t\t\t\t<div class=\"PopUpBox\" id=\"{3}Div\" onmouseout=\"document.getElementById('{3}Div').style.visibility = '';\">{1}</div>\r\n\t\t\t\t\t\t\t\t\t   </div>",
                    HttpUtility.HtmlEncode(result), HttpUtility.HtmlEncode(fullResult), zIndex.ToString(), "lbl" + zIndex.ToString());
            else
                return ResourceManager.GetGlobalResourceString("@NoFromAddressBracket");
        }

        /// <summary>
        /// Generates a tooltip with truncated text
        /// </summary>
        static public string GenerateTooltip(string text, int zIndex)
        {
            string result = "";
            string fullResult = "";

            // Text of 80 characters or fewer is returned HTML-encoded, with no popup. Only longer
            // text gets the hover markup.
            if (text.Length > 80)
            {
                // Encoding happens before word-break tags are inserted, so those tags stay as
                // markup. The whole text goes into the popup, while the visible span shows its
                // first 75 characters plus '...'.
                result = TextHelper.InsertWBRsIntoHtml(HttpUtility.HtmlEncode(text), 30);
                fullResult = TextHelper.InsertWBRsIntoHtml(HttpUtility.HtmlEncode(text.Substring(0, 75)), 30) + @"...";
            }
            else
            {
                return HttpUtility.HtmlEncode(text);
            }

            // This reuses the popup markup of GenerateAddressTooltip, so callers must pass
            // distinct zIndex values to keep element ids unique on one page.
            return string.Format("<div style=\"z-index: {2}; position: relative; overflow: visible\">\r\n\t\t\t\t\t\t\t\t\t\t<span onmouseover=\"document.getElementById('{3}Div').style.visibility = 'visible';\">{0}</span>\r\n\t\t\t\t\t\t\t\t\t\t<div class=\"PopUpBox\" id=\"{3}Div\" onmouseout=\"document.getElementById('{3}Div').style.visibility = '';\">{1}</div>\r\n\t\t\t\t\t\t\t\t\t   </div>",
                fullResult, result, zIndex.ToString(), "lbl" + zIndex.ToString());
        }

        /// <summary>
        /// Builds the ' | '-separated switcher between message views. The current view, matched
        /// case-insensitively, is shown as bold text. Every other view is a link that posts back to
        /// postBackControl with the argument view=&lt;key&gt;, such as view=plain.
        /// </summary>
        static public string CreateViewTypes(Control postBackControl, string ViewType, Page page, bool SpoolMessage)
        {
            StringBuilder viewTypes = new StringBuilder();
            Dictionary<string, string> viewTypeNames = new Dictionary<string, string>();

            viewTypeNames.Add("html", ResourceManager.GetGlobalResourceString("@HTML"));
            viewTypeNames.Add("plain", ResourceManager.GetGlobalResourceString("@PlainText"));
            viewTypeNames.Add("header", ResourceManager.GetGlobalResourceString("@Header"));
            // Spool messages get no raw-content option.
            if (!SpoolMessage)
                viewTypeNames.Add("raw", ResourceManager.GetGlobalResourceString("@RawContent"));

            string delim = "";
            foreach (string curKey in viewTypeNames.Keys)
            {
                if (string.Compare(curKey, ViewType, true, CultureInfo.InvariantCulture) == 0)
                    viewTypes.AppendFormat("{0}<b>{1}</b>", delim, viewTypeNames[curKey]);
                else
                    viewTypes.AppendFormat("{0}<a target=_self class=\"ReadMailLink\" href=\"{2}\">{1}</a>", delim, viewTypeNames[curKey], page.ClientScript.GetPostBackClientHyperlink(postBackControl, "view=" + curKey));
                // delim is empty only for the first entry, so separators fall between entries and
                // never lead.
                delim = " | ";
            } // end foreach viewType

            return viewTypes.ToString();
        }

        /// <summary>
        /// Generates the add contact icon wit the mail address for a given message
        /// </summary>
        /// <param name="page">page calling the method</param>
        /// <param name="Message">message where the from address and addresses will come from</param>
        static public string GenerateAddContactButton(CustomPage page, MessageData Message)
        {
            // Only the first address in the From header is used.
            EmailAddress[] addresses = EmailParser.GetEmailAddressesFromString(Message.from);

            // No button is returned when From has no parseable address, or when the spoolmessage
            // parameter is present at all, even with an empty value.
            if (addresses.Length == 0 || HttpContext.Current.Request.QueryString["spoolmessage"] != null)
                return "";

            string email = addresses[0].Address;
            string displayName = addresses[0].FriendlyIfPossible;
            if (string.IsNullOrEmpty(email))
                return "";

            string toolTip = string.Format(GlobalString("@AddContact"), HttpUtility.HtmlEncode(Message.from));
            // By default the link opens the contact form prefilled with the address and friendly
            // name. Each is URL-encoded and then escaped, because both end up inside the
            // JavaScript string literal built below.
            string contactLink = string.Format("{2}Main/frmContact.aspx?email={0}&displ={1}&popup=true", TextHelper.EscapeString(HttpUtility.UrlEncode(email)), TextHelper.EscapeString(HttpUtility.UrlEncode(displayName)), WebPath.VirtualAppPath); // href
            // If the user's address book already holds a contact for this address, the link and
            // tooltip switch to editing that contact by its id.
            string guid = Global.GetUserAddressBook().GetUIDFromEmail(email);
            if (!string.IsNullOrEmpty(guid))
            {
                contactLink = string.Format("{1}Main/frmContact.aspx?guid={0}&popup=true", guid, WebPath.VirtualAppPath);
                toolTip = string.Format(GlobalString("@EditContact"), HttpUtility.HtmlEncode(Message.from));
            }

            // The link opens the contact form through ShowGenericRadWindow at 300 by 460, using
            // the skin's new-contact icon.
            string contactAddButton = string.Format(@"<a class=""AddContact"" href=""javascript:ShowGenericRadWindow('{0}', 300, 460, null);""><img src=""{1}"" title=""{2}"" alt=""{2}"" class=""AddContact""></a>", contactLink, page.SkinImages + @"16x16/NewContact.gif", toolTip);
            return contactAddButton;
        }

        /// <summary>
        /// Generates the header for the ReadMessage Inner and Preview pages
        /// </summary>
        /// <param name="page">page calling the method</param>
        /// <param name="Message">message where the from address and addresses will come from</param>
        /// <param name="MessageContents">ReadMessage UserControl</param>
        /// <param name="btnReply">ReadMessage Inner/Preview btnReply button</param>
        /// <param name="btnReplyAll">ReadMessage Inner/Preview btnReplyAll button</param>
        /// <param name="btnForward">ReadMessage Inner/Preview btnForward button</param>
        /// <param name="FolderName">Folder name where message is located</param>
        /// <param name="MessageID">Message uid</param>
        /// <param name="ResourceOwnerUsername">Mailbox name where message is located</param>
        /// <param name="IsShared">If message is shared</param>
        /// <param name="ViewType">View type</param>
        /// <param name="rowNumber">Current row</param>
        /// <param name="SpoolMessage">If message is spool message</param>
        /// <param name="preview">Show preview instead of message</param>
        static public void GenerateHeader(CustomPage page, MessageData Message, MessageContents MessageContents, Tl.ButtonBarIcon btnReply, Tl.ButtonBarIcon btnReplyAll, Tl.ButtonBarIcon btnForward, string FolderName, uint MessageID, string ResourceOwnerUsername, bool IsShared, string ViewType, string rowNumber, bool SpoolMessage, bool preview)
        {
            // Attachments are collected first, so the count and the link list are ready for either
            // header layout below.
            StringBuilder sbAttachments = new StringBuilder(1024);
            int attachmentCount = 0;
            CheckForAtts(Message.mainPart, sbAttachments, ref attachmentCount, Message, FolderName);

            // previewOnRight, combined with the preview argument, chooses which header layout is
            // filled.
            UserMailSettingsData UserMailSettings = UserCache.GetUsersMailSettings(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.EmailAddress);
            bool isPreview = UserMailSettings.previewOnRight;
            
            // Each tooltip takes the current value and then decrements it. With all four present,
            // From gets 60, To 59, CC 58 and Subject 57, so popup ids differ and earlier rows get
            // the higher z-index.
            int zCount = 60;
            // Header labels are filled only when the master page is an InnerPreview. With any
            // other master this block is skipped and only the buttons below are set.
            EvbeDex.MasterPages.V5.InnerPreview mp = page.Master as EvbeDex.MasterPages.V5.InnerPreview;
            if (mp != null)
            {
                // A sent date of DateTime.MinValue is left out. Otherwise the date is normalized
                // to UTC, converted to the user's local time and shown as abbreviated day name,
                // short date and short time.
                DateTime sentDate = Message.internalDate;
                string contactAddButton = GenerateAddContactButton(page, Message);
                
                // With the preview on the right, date and sender go to HeaderLabels. Recipients,
                // subject, attachments and the view switcher go to FullHeaderLabels.
                if (preview && isPreview)
                {
                    //InnerPreview Header                       
                    if (sentDate != DateTime.MinValue)
                        mp.HeaderLabels[GlobalString("@Date")] = HttpUtility.HtmlEncode(string.Format("{0:ddd} {0:d} {0:t}", UserInformation.ConvertUtcToLocal(sentDate.ToUniversalTime())));
                    // The From label key starts with the add-contact button markup, so the button
                    // renders beside the label text.
                    if (Message.from.Length > 0)
                        mp.HeaderLabels[contactAddButton + GlobalString("@From")] = GenerateAddressTooltip(Message.from, zCount--);
                    
                    if (Message.to.Length > 0)
                        mp.FullHeaderLabels[GlobalString("@To")] = GenerateAddressTooltip(Message.to, zCount--);
                    if (Message.cc.Length > 0)
                        mp.FullHeaderLabels[GlobalString("@CC")] = GenerateAddressTooltip(Message.cc, zCount--);
                    if (Message.subject.Length > 0)
                        mp.FullHeaderLabels[GlobalString("@Subject")] = GenerateTooltip(Message.subject, zCount--);
                    if (attachmentCount > 0)
                        mp.FullHeaderLabels[GlobalString("@Attachments")] = sbAttachments.ToString();

                    mp.FullHeaderLabels[GlobalString("@View")] = CreateViewTypes(MessageContents, ViewType, page, SpoolMessage);
                }
                else
                {
                    // In the other layout, sender, recipients, subject and attachments go to
                    // HeaderLabels, while the date and the view switcher go to AltHeaderLabels.
                    if (Message.from.Length > 0)
                        mp.HeaderLabels[contactAddButton + GlobalString("@From")] = GenerateAddressTooltip(Message.from, zCount--);
                    
                    if (Message.to.Length > 0)
                        mp.HeaderLabels[GlobalString("@To")] = GenerateAddressTooltip(Message.to, zCount--);
                    if (Message.cc.Length > 0)
                        mp.HeaderLabels[GlobalString("@CC")] = GenerateAddressTooltip(Message.cc, zCount--);
                    if (Message.subject.Length > 0)
                        mp.HeaderLabels[GlobalString("@Subject")] = GenerateTooltip(Message.subject, zCount--);
                    if (attachmentCount > 0)
                        mp.HeaderLabels[GlobalString("@Attachments")] = sbAttachments.ToString();

                    //InnerPreview AltHeader / Mouseover
                    if (sentDate != DateTime.MinValue)
                        mp.AltHeaderLabels[GlobalString("@Date")] = HttpUtility.HtmlEncode(string.Format("{0:ddd} {0:d} {0:t}", UserInformation.ConvertUtcToLocal(sentDate.ToUniversalTime())));
                    mp.AltHeaderLabels[GlobalString("@View")] = CreateViewTypes(MessageContents, ViewType, page, SpoolMessage);
                }
            }
            

            // Mail settings are read again here. popupNewMessage and openMessageInWindow decide
            // how reply, reply-all and forward open.
            UserMailSettingsData userMailSettings = UserCache.GetUsersMailSettings(global::QualeLio.Global.CurrentUser, global::QualeLio.Global.CurrentUser.EmailAddress);
            // fromFilter is written into the URL as a parameter name with the value true, for
            // example fromPreview=true.
            string fromFilter = "fromReadMessage";
            if (preview)
                fromFilter = "fromPreview";

            // For a shared message in preview with rowNumber 3, the reply URL ends with
            // &mapped=True&fromPreview=true&rowNumber=3, because the bool formats as True or
            // False.
            btnReply.NavigateURL = string.Format("{0}Main/frmComposeInner.aspx?action=reply&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromFilter);
            btnReplyAll.NavigateURL = string.Format("{0}Main/frmComposeInner.aspx?action=replytoall&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromFilter);
            btnForward.NavigateURL = string.Format("{0}Main/frmComposeInner.aspx?action=forward&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromFilter);

                
            // With popupNewMessage set, the buttons open the compose URL through OpenNewMessage at
            // 800 by 600. Each script is built from NavigateURL before NavigateURL is cleared;
            // reversing these steps would put empty URLs into the scripts.
            if (userMailSettings.popupNewMessage)
            {
                btnReply.ClientSideScriptOnClick = "OpenNewMessage('" + TextHelper.EscapeString(btnReply.NavigateURL) + "', 800, 600)";
                btnReplyAll.ClientSideScriptOnClick = "OpenNewMessage('" + TextHelper.EscapeString(btnReplyAll.NavigateURL) + "', 800, 600)";
                btnForward.ClientSideScriptOnClick = "OpenNewMessage('" + TextHelper.EscapeString(btnForward.NavigateURL) + "', 800, 600)";
                btnReply.NavigateURL = "";
                btnReplyAll.NavigateURL = "";
                btnForward.NavigateURL = "";
            }
            else
            {
                // Otherwise popup=true is carried forward only from the full read page. That
                // happens when this request has popup=true (compared case-insensitively) and the
                // user opens messages in a window.
                if(fromFilter == "fromReadMessage")
                {
                    if (HttpContext.Current.Request.QueryString["popup"] != null && HttpContext.Current.Request.QueryString["popup"].ToLowerInvariant() == "true")
                    {
                        if (userMailSettings.openMessageInWindow)
                        {
                            btnReply.NavigateURL += "&popup=true";
                            btnReplyAll.NavigateURL += "&popup=true";
                            btnForward.NavigateURL += "&popup=true";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand for a global resource lookup by key.
        /// </summary>
        static private string GlobalString(string p)
        {
            return ResourceManager.GetGlobalResourceString(p);
        }
    }
}
