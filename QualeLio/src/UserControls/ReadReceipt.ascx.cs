/*
 * Shows the banners above an opened mail message: a draft notice, notices for removed scripts and
 * blocked images, a read-receipt prompt and the importance level. It also handles the user's
 * answer to the receipt prompt. The host calls a Setup overload, which stores or lazily fetches
 * the message and toggles the banner divs; the receipt and importance values are parsed from the
 * message's raw header text. Yes and No both mark the receipt as checked on the server, Yes also
 * sends a MIME receipt, and both hide the prompt, calling ShareHideBar when no importance banner
 * remains.
 */
namespace QualeLio.UserControls
{
    using System;
    using System.Collections;
    using System.IO.Compression;

    public class ReadReceipt : System.Web.UI.UserControl
    {
        /// <summary>
        /// Called by the click handlers once no banner is left visible. The host must assign it
        /// before a click arrives, because it is invoked without a null check.
        /// </summary>
        public HideShareBar ShareHideBar;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divDraft;
        protected System.Web.UI.WebControls.Label lblDraft;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divDangerScripts;
        protected System.Web.UI.WebControls.Label lblDangerScripts;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAllowImages;
        protected System.Web.UI.WebControls.Label lblAllowImages;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divReadReceipt;
        protected System.Web.UI.WebControls.Label lblReadReceipt;
        protected System.Web.UI.WebControls.LinkButton lnkReadReceiptYes;
        protected System.Web.UI.WebControls.LinkButton lnkReadReceiptNo;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divImportance;
        protected System.Web.UI.WebControls.Label lblImportance;

        /// <summary>
        /// The handlers are attached in OnInit so they are registered before postback events are
        /// raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.lnkReadReceiptNo.Click += new EventHandler(this.lnkReadReceiptNo_Click);
            this.lnkReadReceiptYes.Click += new EventHandler(this.lnkReadReceiptYes_Click);

            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Declining still sets IsReceiptChecked to True. Once Message.isReceiptChecked is true,
        /// ReceiptNameValue and ReceiptEmailValue return empty, so the prompt is not offered again.
        /// </summary>
        protected void lnkReadReceiptNo_Click(Object sender, EventArgs e)
        {
            EvbeDex.ZallaLio.Remoting.MessageFlagsUpdateData flagsData = new EvbeDex.ZallaLio.Remoting.MessageFlagsUpdateData();
            flagsData.IsReceiptChecked = EvbeDex.ZallaLio.Remoting.MessageFlagUpdateType.True;
            QualeLio.HelperClasses.RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ResourceOwnerEmail, FolderName, this.Message.uid, flagsData);

            divReadReceipt.Visible = false;
            // The bar is hidden only when the importance banner is not showing either.
            if (!divImportance.Visible)
                ShareHideBar();
        }

        protected void lnkReadReceiptYes_Click(Object sender, EventArgs e)
        {
            EvbeDex.ZallaLio.Remoting.MessageFlagsUpdateData flagsData = new EvbeDex.ZallaLio.Remoting.MessageFlagsUpdateData();
            flagsData.IsReceiptChecked = EvbeDex.ZallaLio.Remoting.MessageFlagUpdateType.True;
            // Marks the receipt as handled in the same way as the No handler, then mails a receipt
            // to the address in the Disposition-Notification-To header.
            QualeLio.HelperClasses.RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ResourceOwnerEmail, FolderName, this.Message.uid, flagsData);

            //Send Read Receipt
            Abderaware.Net.Mime.Message msg;

            // Try to setup a valid ReplyTo header
            string replyToAddress = UserSettings.replyToAddress.Trim();
            // An empty reply-to setting falls back to the user's own address. A value that yields
            // zero addresses, or several, from GetEmailArray is replaced by it too, so exactly one
            // Reply-To is set.
            if (replyToAddress.Length == 0)
                replyToAddress = Global.CurrentUser.EmailAddress;
            string[] arrReplyTo = GetEmailArray(replyToAddress);
            if (arrReplyTo.Length != 1)
                arrReplyTo = new string[] { Global.CurrentUser.EmailAddress };

            string rfc822Date = HelperClasses.Utility.GetRFC822Date();
            EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData gSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // A Received trace line is placed in front of the MIME text before sending. It names
            // the client IP, the configured host name and the current RFC 822 date.
            string header = String.Format("Received: from [{0}] by {1} via HTTP; {2}", Request.UserHostAddress, gSettings.hostName, rfc822Date);

            DateTime date = DateTime.Now;
            // System administrators get the server's local time. Everyone else gets UTC converted
            // to their own local time for the "was read on" line.
            if (!Global.CurrentUser.securityFlags.IsSystemAdmin)
                date = HelperClasses.UserInformation.ConvertUtcToLocal(DateTime.UtcNow);

            string[] to = new string[] { this.ReceiptEmailValue };
            string body = GlobalString("@YourMessage") + "<br /><br />\r\n\r\n" +
                GlobalString("@To") + ": " + this.ReceiptEmailValue + "<br />\r\n" +
                GlobalString("@Subject") + ": " + this.Message.subject + "<br />\r\n" +
                GlobalString("@Sent") + ": " + this.Message.internalDate + "<br /><br />\r\n\r\n" +
                String.Format(GlobalString("@WasReadOn"), date);
            // The body is encoded in the user's configured text encoding. The charset and transfer
            // encoding chosen there are copied into both parts below.
            EvbeDex.Common.Text.EncodedResult er = EvbeDex.Common.Text.Encoder.EncodeBodyString(body, UserSettings.textEncoding);
            body = er.text;

            // The same encoded body goes into both the text/plain and the text/html part of a
            // multipart/alternative message, so both parts carry identical text, including its br
            // markup.
            msg = new Abderaware.Net.Mime.Message("multipart", "alternative");

            Abderaware.Net.Mime.Part textPart = new Abderaware.Net.Mime.Part("text", "plain");
            textPart.Body = body;
            // Any existing charset parameter is removed before the encoder's charset is added, so
            // each part ends up with only one charset parameter.
            textPart.ContentSubtypeParameters.Remove("charset");
            textPart.ContentSubtypeParameters.Add("charset", er.encoding.HeaderName);
            textPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding", (er.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
            msg.Parts.Add(textPart);

            Abderaware.Net.Mime.Part htmlPart = new Abderaware.Net.Mime.Part("text", "html");
            htmlPart.Body = body;
            htmlPart.ContentSubtypeParameters.Remove("charset");
            htmlPart.ContentSubtypeParameters.Add("charset", er.encoding.HeaderName);
            htmlPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding", (er.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
            msg.Parts.Add(htmlPart);

            string subject = GlobalString("@Read") + ": " + this.Message.subject;
            EvbeDex.Common.Text.Encoder.EncodeHeaderString(subject, UserSettings.textEncoding, "Subject: ");
            msg.Subject = subject;
            msg.From = GetFromAddress(UserSettings.textEncoding);
            if (arrReplyTo.Length == 1)
                msg.ReplyTo = arrReplyTo[0];
            msg.To = ReceiptEmailValue;
            msg.Date = Abderaware.Net.Mime.Rfc822DateTime.ToString(DateTime.Now);

            Abderaware.Net.Mime.Header messageIDh = new Abderaware.Net.Mime.Header();
            messageIDh.Name = "Message-ID";
            messageIDh.Value = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Global.CurrentUser.domain);
            msg.Headers.Add(messageIDh);
            msg.MessageID = String.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Global.SystemDnsName);

            string mailMessage = header + "\r\n" + msg.GetMimeText();
            // Sent from the current user to the single receipt address taken from
            // ReceiptEmailValue.
            HelperClasses.RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, to, mailMessage);

            divReadReceipt.Visible = false;
            if (!divImportance.Visible)
                ShareHideBar();
        }

        /// <summary>
        /// Returns false in the sent items folder, compared case-insensitively. Otherwise it
        /// returns true when Setup(message) shows a banner, or when scripts were removed or images
        /// were blocked and not yet allowed. The script and image notices are set before the folder
        /// check, so they can be visible even when false is returned.
        /// </summary>
        public bool Setup(EvbeDex.ZallaLio.Remoting.MessageData message, MessageContents contents)
        {
            if (contents.HasDangerousScripts && !contents.AllowScripts)
            {
                divDangerScripts.Visible = true;
                // The notice embeds a postback link on the contents control that carries
                // allowscripts=true. The images notice below works the same way with
                // allowimages=true.
                lblDangerScripts.Text = String.Format(GlobalString("@DangerousScriptsRemoved"), Page.ClientScript.GetPostBackClientHyperlink(contents, "allowscripts=true"));
            }
            if (contents.ImagesBlocked && !contents.AllowImages)
            {
                divAllowImages.Visible = true;
                lblAllowImages.Text = String.Format(GlobalString("@ImagesNotDisplayed"), Page.ClientScript.GetPostBackClientHyperlink(contents, "allowimages=true"));
            }
            if (String.Compare(FolderName, "sent items", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                return false;
            if (!Setup(message))
            {
                if (!contents.HasDangerousScripts || contents.AllowScripts)
                    return (contents.ImagesBlocked && !contents.AllowImages);
            }
            return true;

        }

        public bool Setup(EvbeDex.ZallaLio.Remoting.MessageData message)
        {
            // Storing the message here means the Message property does not fetch it again.
            Message = message;

            // A draft returns at once, so drafts never show a receipt prompt or an importance
            // banner.
            if (Message.isDraft)
            {
                divDraft.Visible = true;
                lblDraft.Text = GlobalString("@MessageNotSent");
                return true;
            }
            string receiptInfo = ReceiptNameValue;
            // Read Receipt
            if (receiptInfo != "" && !Message.isReceiptChecked)
            {
                divReadReceipt.Visible = true;
                // The requester's name is HTML-encoded because it comes from the message header.
                lblReadReceipt.Text = String.Format(GlobalString("@RequestedReceipt"), Server.HtmlEncode(receiptInfo));
                lnkReadReceiptYes.Text = GlobalString("@Yes");
                lnkReadReceiptNo.Text = GlobalString("@No");
            }

            // Check for importance flag
            string importanceInfo = ImportanceHeaderValue;
            if (importanceInfo != "")
            {
                divImportance.Visible = true;
                lblImportance.Text = String.Format(GlobalString("@ImportanceLevel"), importanceInfo);
            }

            // True only if this method made a receipt or importance banner visible with non-blank
            // text.
            if ((receiptInfo.Trim() != "" && divReadReceipt.Visible) || (importanceInfo.Trim() != "" && divImportance.Visible))
                return true;
            return false;
        }

        /// <summary>
        /// Builds the From value. A non-blank display name is header-encoded and put in quotes
        /// before the user's address in angle brackets; without one, the bare address is returned.
        /// </summary>
        private string GetFromAddress(int encoding)
        {
            string displayName = UserSettings.UserContactInfo.DisplayAs.Trim();
            if (displayName.Length > 0)
            {
                EvbeDex.Common.Text.EncodedResult fromEncoded = EvbeDex.Common.Text.Encoder.EncodeHeaderString(displayName, encoding, "");
                return String.Format("\"{0}\" <{1}>", fromEncoded.text, Global.CurrentUser.EmailAddress);
            }
            return Global.CurrentUser.EmailAddress;
        }
        private string[] GetEmailArray(string toText)
        {
            toText = toText.Replace('<', ' ').Replace('>', ' ').Replace(',', ' ').Replace(';', ' ').Replace('\"', ' ');

            string[] seperatedAddresses = toText.Split(' ');
            System.Collections.ArrayList realAddresses = new System.Collections.ArrayList();
            foreach (string address in seperatedAddresses)
            {
                if (address.IndexOf('@') > -1)
                {
                    if (EvbeDex.Common.Parser.VerifyEmail(address))
                        realAddresses.Add(address);
                }
            }

            return (string[])realAddresses.ToArray(typeof(string));
        }

        // Global String
        //=====================================================================
        private string GlobalString(string param)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(param);
        }

        // Properties
        //=====================================================================

        private string ResourceOwnerEmail
        {
            // The owner of the mailbox being viewed, joined to the current user's domain. The
            // owner is not necessarily the current user.
            get { return QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain; }
        }

        private string ResourceOwnerUsername
        {
            get { return QualeLio.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername; }
        }

        private string FolderName
        {
            // A missing folder parameter means Inbox.
            get { return Request.QueryString["folder"] ?? "Inbox"; }
        }

        private UInt32 MessageID
        {
            get 
            {
                // A missing or non-numeric messageid gives UInt32.MaxValue. For example, "42"
                // gives 42, while "abc" or "-1" give MaxValue.
                string strid = Request.QueryString["messageid"];
                if (String.IsNullOrEmpty(strid))
                    return UInt32.MaxValue;

                UInt32 id = 0;
                if (UInt32.TryParse(strid, out id))
                    return id;

                return UInt32.MaxValue;
            }
        }        

        public EvbeDex.ZallaLio.Remoting.UserMailSettingsData UserSettings
        {
            // Read through the user cache on every access. The receipt handler reads it several
            // times.
            get { return HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); }
        }

        EvbeDex.ZallaLio.Remoting.MessageData _message = null;

        private EvbeDex.ZallaLio.Remoting.MessageData Message
        {
            get
            {
                // Fetched once per control instance. The last argument is true unless markUnread
                // is present with a value other than "true".
                if (_message == null)
                    _message = HelperClasses.RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, FolderName, MessageID, (Request.QueryString["markUnread"] == null || Request.QueryString["markUnread"] == "true"));
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        public string ReceiptNameValue
        {
            get
            {
                // Check for read receipt flag
                int receiptPos = Message.header.ToLowerInvariant().IndexOf("disposition-notification-to:");
                // The position is found in a lowercased copy so the header name matches in any
                // case, and is then applied to the original header text.
                if (receiptPos != -1 && !Message.isReceiptChecked)
                {
                    // Removing CRLF followed by a tab joins a header that continues on a
                    // tab-indented line. Only the first line is kept after splitting on newline.
                    string receiptData = Message.header.Substring(receiptPos).Replace("\r\n\t", "");
                    receiptData = receiptData.Split('\n')[0].Trim();
                    string[] receiptParts = receiptData.Split(new char[] { ':' }, 2);
                    if (receiptParts.Length == 2)
                    {
                        try
                        {
                            string email = receiptParts[1];
                            string emailOnly = EvbeDex.Common.Text.EmailParser.GetEmailAddress(receiptParts[1]);
                            if (email.Contains("<") && email.Contains(">"))
                            {
                                if (email.Contains("<" + emailOnly + ">"))
                                    email = email.Replace("<" + emailOnly + ">", "");
                            }
                            else
                                email = email.Replace(emailOnly, "");

                            email = email.Replace("<", "").Replace(">", "");
                            email = email.Replace("\"", "").Trim();

                            if (email == "")
                                return GlobalString("@TheSender");
                            return EvbeDex.Common.Text.Encoder.DecodeHeaderString(email);
                        }
                        catch
                        {
                            // Any parse failure also falls back to the generic sender text.
                            return GlobalString("@TheSender");
                        }
                    }
                }
                return "";
            }
        }

        public string ReceiptEmailValue
        {
            get
            {
                //Check for the Requested Receipt
                int receiptPos = Message.header.ToLowerInvariant().IndexOf("disposition-notification-to:");
                if (receiptPos != -1 && !Message.isReceiptChecked)
                {
                    string receiptData = Message.header.Substring(receiptPos);
                    receiptData = receiptData.Split('\n')[0].Trim();
                    // The receipt goes to the first address the regex finds on the header's first
                    // line. Unlike ReceiptNameValue, folded continuation text is not joined first.
                    System.Collections.Generic.List<string> receiptParts = EvbeDex.Common.Text.EmailParser.GetEmailAddressesWithRegex(receiptData);
                    if (receiptParts.Count > 0)
                        return receiptParts[0];
                }
                return "";
            }
        }

        public string ImportanceHeaderValue
        {
            get
            {
                // Check for importance flag
                int importancePos = Message.header.ToLowerInvariant().IndexOf("importance:");
                // The Importance header takes precedence. If it is present, only low or high (in
                // any case) produce text, and any other value returns empty without checking
                // X-Priority.
                if (importancePos != -1)
                {
                    string importanceData = Message.header.Substring(importancePos);
                    importanceData = importanceData.Split('\n')[0].Trim();
                    string[] importanceParts = importanceData.Split(new char[] { ':' }, 2);
                    if (importanceParts.Length == 2)
                    {
                        // The resource key is built from the trimmed value as written, so High
                        // gives the key @High.
                        if (importanceParts[1].Trim().ToLowerInvariant() == "low" || importanceParts[1].Trim().ToLowerInvariant() == "high")
                            return GlobalString("@" + importanceParts[1].Trim());
                    }
                    return "";
                }
                int xPriorityPos = Message.header.ToLowerInvariant().IndexOf("x-priority:");
                // X-Priority values are matched by digit: 1 or 2 means High, 3 means nothing, and
                // 4 or 5 means Low. For example, "2 (High)" gives High. The checks run in that
                // order, so a value that contains both 1 and 5 reads as High.
                if (xPriorityPos != -1)
                {
                    string importanceData = Message.header.Substring(xPriorityPos);
                    importanceData = importanceData.Split('\n')[0].Trim();
                    string[] importanceParts = importanceData.Split(new char[] { ':' }, 2);
                    if (importanceParts.Length == 2)
                    {
                        if (importanceParts[1].Trim().Contains("1") || importanceParts[1].Trim().Contains("2"))
                            return GlobalString("@High");
                        else if (importanceParts[1].Trim().ToLowerInvariant().Contains("3"))
                            return "";
                        else if (importanceParts[1].Trim().Contains("4") || importanceParts[1].Trim().Contains("5"))
                            return GlobalString("@Low");
                    }
                }
                return "";
            }
        }
        #region Nested type: HideShareBar
        /// <summary>
        /// The parameterless callback that the host supplies for ShareHideBar.
        /// </summary>
        public delegate void HideShareBar();
        #endregion
    }
}
