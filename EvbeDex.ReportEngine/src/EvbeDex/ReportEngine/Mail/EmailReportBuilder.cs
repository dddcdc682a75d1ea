using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using EvbeDex.ReportEngine.FileIO;

namespace EvbeDex.ReportEngine.Mail
{
    /// <summary>
    /// Writes reports into the text of an email message, headers included.
    /// </summary>
    public static class EmailReportBuilder
    {
        /// <summary>
        /// An html message (multipart/related, its charts as inline png parts) or, for the plain
        /// format, a text message with each report's tables as tab separated lines. Chart files
        /// are deleted once they are in the message.
        /// </summary>
        public static string BuildReportEmail(EmailReportSettings settings)
        {
            bool html = settings.Format.ToLowerInvariant() != "plain";
            string boundary = "----=_Report_" + Guid.NewGuid().ToString("N");

            StringBuilder content = new StringBuilder();
            StringBuilder images = new StringBuilder();
            if (html)
            {
                CssLoad css = new CssLoad();
                css.Path = settings.CssFilePath;
                content.Append("<html><head><title>" + HttpUtility.HtmlEncode(settings.Subject) + "</title>" + css.GetCssCode() + "</head><body>");
                content.Append("<div class=\"ReportMessage\">" + HttpUtility.HtmlEncode(settings.Body).Replace("\n", "<br />") + "</div>");
            }
            else
            {
                content.Append(settings.Body + "\r\n\r\n");
            }

            foreach (Report rpt in settings.Reports)
            {
                if (rpt == null)
                    continue;
                if (!html || !settings.IncludeCharts)
                    rpt.UsedDefinition.ChartConfig.Clear();
                rpt.Target = html ? ReportDefinition.ReportTarget.Email : ReportDefinition.ReportTarget.TABThreaded;
                content.Append(rpt.Generate());
                foreach (string file in rpt.ChartFiles)
                {
                    images.Append("--" + boundary + "\r\n");
                    images.Append("Content-Type: image/png; name=\"" + Path.GetFileName(file) + "\"\r\n");
                    images.Append("Content-Transfer-Encoding: base64\r\n");
                    images.Append("Content-ID: <" + Path.GetFileName(file) + ">\r\n");
                    images.Append("Content-Disposition: inline; filename=\"" + Path.GetFileName(file) + "\"\r\n\r\n");
                    images.Append(Convert.ToBase64String(File.ReadAllBytes(file), Base64FormattingOptions.InsertLineBreaks) + "\r\n");
                    File.Delete(file);
                }
            }
            if (html)
                content.Append("</body></html>");

            StringBuilder msg = new StringBuilder();
            string from = settings.FromName != "" ? "\"" + settings.FromName.Replace("\"", "") + "\" <" + settings.From + ">" : settings.From;
            msg.Append("From: " + from + "\r\n");
            msg.Append("To: " + string.Join(", ", settings.To) + "\r\n");
            if (settings.CC.Length > 0)
                msg.Append("Cc: " + string.Join(", ", settings.CC) + "\r\n");
            msg.Append("Subject: " + EncodeHeader(settings.Subject) + "\r\n");
            msg.Append("Date: " + DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + DateTime.Now.ToString("zzz", CultureInfo.InvariantCulture).Replace(":", "") + "\r\n");
            msg.Append("Message-ID: <" + Guid.NewGuid().ToString("N") + "@reports>\r\n");
            msg.Append("MIME-Version: 1.0\r\n");

            string body = Convert.ToBase64String(Encoding.UTF8.GetBytes(content.ToString()), Base64FormattingOptions.InsertLineBreaks);
            if (!html)
            {
                msg.Append("Content-Type: text/plain; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + body + "\r\n");
                return msg.ToString();
            }
            msg.Append("Content-Type: multipart/related; type=\"text/html\"; boundary=\"" + boundary + "\"\r\n\r\n");
            msg.Append("--" + boundary + "\r\n");
            msg.Append("Content-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + body + "\r\n");
            msg.Append(images);
            msg.Append("--" + boundary + "--\r\n");
            return msg.ToString();
        }

        /// <summary>
        /// A header text with other than plain ascii becomes an encoded word.
        /// </summary>
        private static string EncodeHeader(string text)
        {
            foreach (char c in text)
            {
                if (c > 126 || c < 32)
                    return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
            }
            return text;
        }
    }
}
