/*
 * Streams either a mail attachment or a mailing list's subscriber addresses to the browser as a
 * file download. Page_Load first checks access to the requested folder with VerifyAccess, then, on
 * the first request only, writes the content to a uniquely named temp file under the mail
 * processing path. For a list it writes the de-duplicated addresses; otherwise GetLocalFilePath
 * fetches the message part, optionally pulls a named entry out of a winmail.dat payload, and saves
 * the bytes. SendFile streams that temp file with an attachment header, and a finally block
 * deletes it afterwards. Any exception in Page_Load is caught and ignored, so a failure simply
 * ends the response.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QualeLio.HelperClasses;
using EvbeDex.Common.TNEF;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using System.IO;
using System.Text;
using EvbeDex.Common;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Main
{
    public partial class frmReadMail_Attachment : System.Web.UI.Page
    {
        /// <summary>
        /// Filled as out parameters by VerifyAccess in Page_Load.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared;

        protected override void OnInit(EventArgs e)
        {
            // Page_Load is attached by hand here, so it runs on the page's Load event.
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string folder;

                try
                {
                    folder = Request.QueryString["folder"];
                    WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out m_shared, out m_access);
                }
                catch
                {
                    // If the access check throws, the request ends with nothing written.
                    return;
                }

                // Downloads are produced only on the initial request, not on postbacks.
                if (!this.IsPostBack)
                {
                    if (Request.QueryString["inline"] == "true")
                    {
                        string inlineFolder = HttpUtility.UrlDecode(Request.QueryString["folder"]);
                        uint inlineUid = System.Convert.ToUInt32(Request.QueryString["uid"]);
                        int inlinePartid = System.Convert.ToInt32(Request.QueryString["partid"]);
                        string inlineCID = Request.QueryString["cid"];
                    }

                    if (Request.QueryString["list"] == "true")
                    {
                        string listname = Request.QueryString["listname"];
                        ListTypes listType = Utility.GetListType(Request.QueryString["filetype"]);
                        string[] addresses = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, listname.Split('@')[0] + "@" + Global.CurrentUser.domain, listType);
                        
                        string tempFN = Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
                        var f = new StreamWriter(tempFN, false);
                        var hs = new System.Collections.Hashtable();

                        foreach (string email in addresses)
                        {
                            if (!hs.ContainsKey(email))
                            {
                                f.WriteLine(email);
                                hs.Add(email, 0);
                            }
                        }

                        // Closing flushes the writer so the whole list is on disk before SendFile
                        // streams it.
                        f.Close();
                        try
                        {
                            SendFile(tempFN, "list.txt", ".txt");
                        }
                        finally
                        {
                            // Runs even if sending throws, so the temp file does not outlive the
                            // request.
                            File.Delete(tempFN);
                        }
                    }
                    else
                    {
                        string wsFolder = HttpUtility.UrlDecode(Request.QueryString["folder"]);
                        uint wsUid = System.Convert.ToUInt32(Request.QueryString["uid"]);
                        int wsPartid = System.Convert.ToInt32(Request.QueryString["partid"]);
                        string wsFileName = HttpUtility.UrlDecode(Request.QueryString["filename"]);

                        // A file name containing "../", "..\" or a double backslash ends the
                        // request without output.
                        if (wsFileName.Contains("../") || wsFileName.Contains("..\\") || wsFileName.Contains("\\\\"))
                            return;

                        // The part is read from the resource owner's mailbox in the current user's
                        // domain.
                        MessagePartData wsPartData = RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, wsFolder, wsUid, wsPartid);

                        // Only the presence of the key matters; its value is ignored.
                        bool isWinMailDat = Request.QueryString["winmaildat"] != null;
                        var fileInfo = GetLocalFilePath(wsPartData, wsFileName, isWinMailDat);

                        try
                        {
                            // The lowercased extension picks the MIME type, so "Report.PDF" is
                            // sent with the type for ".pdf".
                            SendFile(fileInfo.TempFileName, fileInfo.ActualFileName, Path.GetExtension(wsFileName).ToLowerInvariant());
                        }
                        finally
                        {
                            File.Delete(fileInfo.TempFileName);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the full path as the download name and an empty extension for the MIME lookup.
        /// </summary>
        private void SendFile(string fullFileName)
        {
            SendFile(fullFileName, fullFileName, "");
        }

        private void SendFile(string fullFileName, string fileNameFriendly, string fileExt)
        {
            // With buffering off, the flushed headers and file reach the client as they are
            // written.
            this.Response.BufferOutput = false;
            this.Response.Clear();
            Response.ContentType = RemoteWrapper.GetMIMEType(Global.CurrentUser, fileExt);

            var downloadFileName = Path.GetFileName(fileNameFriendly);
            // For user agents containing "MSIE" the name is UTF-8 URL-encoded, so "a b.txt" is
            // sent as "a+b.txt".
            if (Request.UserAgent.ContainsInvariant("MSIE"))
                downloadFileName = HttpUtility.UrlEncode(downloadFileName, Encoding.UTF8);

            Response.AddHeader("content-disposition", "attachment; filename=\"" + downloadFileName + "\"");
            Response.Flush();
            Response.WriteFile(fullFileName);
            Response.Flush();
        }

        private TempFileInfo GetLocalFilePath(MessagePartData part, string filename, bool isWinMailDat)
        {
            var ret = new TempFileInfo();
            var bytes = part.GetBytes();

            if (isWinMailDat)
            {
                var tnef = TnefFile.ParseFromWinmailData(bytes);
                // The loop does not stop at a match, so the last valid attachment whose name
                // matches case-insensitively wins; with no match, the raw part bytes are kept.
                foreach (var att in tnef.Attachments)
                {
                    if (att.IsValid && att.FileName.ToLowerInvariant() == filename.ToLowerInvariant())
                    {
                        bytes = att.Data;
                    }
                }
            }

            ret.TempFileName = Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            try
            {
                ret.ActualFileName = SmarterMailPaths.MailProcessingWebPath + Path.GetFileName(filename);
            }
            catch
            {
                // Reached when Path.GetFileName throws; the characters listed here are stripped
                // and the cleaned name is used instead.
                var cleanedName = filename.Replace("\\", "").Replace("/", "").Replace("|", "").Replace("*", "");
                cleanedName = cleanedName.Replace("\"", "").Replace(":", "").Replace("?", "").Replace("<", "").Replace(">", "");
                // A name made only of stripped characters becomes "unknown".
                if (cleanedName.Length == 0)
                    cleanedName = "unknown";

                ret.ActualFileName = SmarterMailPaths.MailProcessingWebPath + Path.GetFileName(cleanedName);
            }

            try
            {
                var output = new FileStream(ret.TempFileName, FileMode.Create);
                output.Write(bytes, 0, bytes.Length);
                output.Close();
            }
            catch
            {
                // Any write failure is replaced by this generic exception, which Page_Load's outer
                // catch then swallows.
                throw new Exception("Failed to save temporary attachment file");
            }

            return ret;
        }

        /// <summary>
        /// Pairs the on-disk temp path with the name shown in the download header.
        /// </summary>
        private class TempFileInfo
        {
            public string TempFileName;
            public string ActualFileName;
        }
    }
}
