/*
 * Builds a popup that shows a single day's busy times for a list of users as a stack of PNG bars
 * in an HTML table. Page_Load reads the users and date from the query string and sets the previous
 * and next links. It then renders an hour header, the current user's bar, a bar for each listed
 * user and a final group bar. Each bar is drawn with GDI+, saved under a random name in the mail
 * processing folder, and referenced by an img tag. GetTimes gathers event start and end marks for
 * each visible calendar into the shared slXor list. The group bar, drawn last, uses that list to
 * paint the gaps where nobody is busy, so the order of the rows matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Web.UI.WebControls;

using QualeLio.HelperClasses;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.Main
{
    public class frmPopupAvailability : HelperClasses.CustomPage
    {
		protected EvbeDex.Web.Controls.ButtonBarIcon OKImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon NextDate;
		protected EvbeDex.Web.Controls.ButtonBarIcon PreviousDate;
		protected Literal DateLiteral;
		protected Literal ImageLiteral;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

        /// <summary>
        /// startdate and enddate bound the shown day, running from midnight to the next midnight.
        /// thedate is the same day and drives the header and group drawing.
        /// </summary>
        DateTime startdate = DateTime.MinValue;
        DateTime enddate = DateTime.MinValue;
        DateTime thedate = DateTime.MinValue;
        private DomainSettingsData _dsd = null;
        /// <summary>
        /// Counter added as ticks to each event mark, so that marks falling at the same time still
        /// get distinct keys in the sorted lists. Page_Load resets it on each request.
        /// </summary>
        private int i;

        /// <summary>
        /// Collects the start marks (true) and end marks (false) of every user drawn so far.
        /// DrawGroup reads it.
        /// </summary>
        SortedList slXor = new SortedList();

        string CalendarName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Fetches the domain settings once per request and caches them. When this is true, every
        /// user counts as public.
        /// </summary>
        bool publicAvail
        {
            get
            {
                if (_dsd == null)
                    _dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                return _dsd.publicAvailability;
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // The date must be read before SetButtons and the image rows, because they all use
            // startdate or thedate.
            PopupStyle = PopupType.Information;
            string[] users = GetUserList();
            GetDates(out startdate, out enddate);

            DateLiteral.Text = startdate.ToLongDateString();

            SetButtons(users);

            // Clears the shared marks and the tick counter so that the group bar reflects only
            // this request's rows.
            slXor = new SortedList();
            i = 0;
            ImageLiteral.Text += "<table class=\"TabStripContent\"><tr>";
            ImageLiteral.Text += string.Format("<td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>",
                "", GenerateHeader());
            ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>",
                PageString("MyAvailability"), GenerateImage(Global.CurrentUser.EmailAddress, ColorScheme.My));
            foreach (string username in users)
            {
                // A user counts as public if the domain allows public availability or the user
                // shares a calendar with the current user. Other users get an asterisk after their
                // name.
                bool isPublic = publicAvail;
                foreach (ShareConnectorData shareItem in scd)
                {
                    if (isPublic)
                        break;
                    if (shareItem.OwnerUsername == username && shareItem.ShareType == SharingItem.Calendar)
                        isPublic = true;
                }
                ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}{2}</td><td class=\"AvailabilitySetting\">{1}</td></tr>",
                    HttpUtility.HtmlEncode(username.Split(new char[] {'@'})[0]), GenerateImage(username, ColorScheme.Others), isPublic ? "" : "*");
            }

            // The group row must come after all the user rows, because DrawGroup paints from the
            // marks those rows added to slXor.
            ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>",
                GlobalString("@Group"), GenerateImage(Global.CurrentUser.EmailAddress, ColorScheme.Group));

            ImageLiteral.Text += "</table>";
        }

        private void SetButtons(string[] userlist)
        {
            string users = string.Join(";", userlist);
            string next, prev;
			// Formats the date with the invariant short pattern, which GetDates parses back with
			// the same culture. The user list is joined with ';', one of the separators
			// GetUserList splits on.
			next = startdate.AddDays(1).ToString("d", CultureInfo.InvariantCulture);
            prev = startdate.AddDays(-1).ToString("d", CultureInfo.InvariantCulture);
            NextDate.NavigateURL = string.Format("frmPopupAvailability.aspx?users={0}&date={1}", users, next);
            PreviousDate.NavigateURL = string.Format("frmPopupAvailability.aspx?users={0}&date={1}", users, prev);
        }

        /// <summary>
        /// A missing, empty or unparsable date falls back to today. The range always spans exactly
        /// one day.
        /// </summary>
        private void GetDates(out DateTime start, out DateTime end)
        {
            string qdate = Request.QueryString["date"];
            if (qdate == null || qdate.Length < 1)
            {
                thedate = DateTime.Today;
                start = DateTime.Today;
                end = start.AddDays(1);
            }
            else
            {
                try
                {
                    // Keeps only the date part, so a query value that includes a time still starts
                    // the range at midnight.
                    thedate = DateTime.Parse(qdate, CultureInfo.InvariantCulture).Date;
                    start = thedate;
                    end = start.AddDays(1);
                }
                catch
                {
                    thedate = DateTime.Today;
                    start = DateTime.Today;
                    end = start.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Each hour is 20 px wide and each quarter hour is 5 px wide. The bar is 24 × 20 + 1 = 481
        /// px wide, so the closing line at 480 px still fits.
        /// </summary>
        static int height = 20;
        static int sectionWidth = 20;
        static int quarterSectionWidth = sectionWidth / 4;
        static int width = (sectionWidth * 24) + 1;
        enum ColorScheme { My, Group, Others };
        /// <summary>
        /// Draws a shadow offset one pixel right and up, then the filled block, then its one-pixel
        /// border. The visible block is two pixels narrower than the requested width.
        /// </summary>
        private void DrawSemi3dBlock(Graphics g, Color inner, Color border, Color shadow,
            int x, int y, int width, int height)
        {
            g.FillRectangle(new SolidBrush(shadow), x + 1, y - 1, width - 1, height + 1);
            g.FillRectangle(new SolidBrush(inner), x, y, width - 2, height);
            g.DrawRectangle(new Pen(new SolidBrush(border), 1), x, y, width - 2, height);
        }

        /// <summary>
        /// Draws the 24 hour labels, each centered in its 20 px section, and returns an img tag for
        /// the saved PNG.
        /// </summary>
        private string GenerateHeader()
        {
            string filename = System.Guid.NewGuid().ToString("n") + ".png";

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);

            g.PageUnit = GraphicsUnit.Pixel;
            g.PageScale = 1;

            g.FillRectangle(new SolidBrush(Color.White), 0, 0, width, height);
            Font font = new Font("Arial", 9);

            int i = 0;
            for (DateTime t = thedate; t < thedate.AddDays(1); t = t.AddHours(1))
            {
                // Starts from the 12-hour "hh" text, then takes the culture's long time string up
                // to the first ':' so the hour follows the local clock style. If there is no
                // colon, the Substring throws and the "hh" text is kept.
                string time = t.ToString("hh");
                try
                {
                    string tm = t.ToString("T");
                    time = tm.Substring(0, tm.IndexOf(':'));
                }
                catch { }
                float tw = g.MeasureString(time, font).Width;
                float pos = i * sectionWidth + ((sectionWidth / 2f) - (tw / 2));
                g.DrawString(time, font, new SolidBrush(Color.Black), pos, 4);
                i++;            
            }
            g.Dispose();

            string fullName = System.IO.Path.Combine(SmarterMailPaths.MailProcessingPath, filename);

            // If the save fails, the error is ignored and the img tag is still returned.
            try
            {
                bitmap.Save(fullName, ImageFormat.Png);
            }
            catch { }

            string appPath = EvbeDex.Web.WebPath.VirtualAppPath;
            return string.Format("<img src=\"{1}MailProcessing/{0}\">", filename, appPath);
        }

        /// <summary>
        /// Draws an empty track with hour ticks and then fills in the busy blocks for one user, or
        /// the free gaps for the group. The username may be a full address, in which case its
        /// domain is used. A bare name means the current user's domain.
        /// </summary>
        private string GenerateImage(string username, ColorScheme cs)
        {
            string filename = System.Guid.NewGuid().ToString("n") + ".png";
            string domain = Global.CurrentUser.domain;
            string user = username;
            if (username.IndexOf("@") > -1)
            {
                string[] ud = username.Split(new char[] { '@' });
                user = ud[0];
                domain = ud[1];
            }
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);

            g.PageUnit = GraphicsUnit.Pixel;
            g.PageScale = 1;

            g.FillRectangle(new SolidBrush(Color.White), 0, 0, width, height);
            // The thin gray track runs from y = 7 to y = 11. The busy blocks drawn later sit from
            // y = 4 to y = 15, covering it.
            DrawSemi3dBlock(g, Color.LightGray, Color.Black, Color.DarkGray, 0, 7, width, 4);

            // The tick marks sit at every hour boundary except the two ends.
            for (int i = 1; i < 24; i++)
            {
                g.DrawLine(new Pen(new SolidBrush(Color.Black), 1), i * sectionWidth, 7, i * sectionWidth, 10);
            }

            if (cs == ColorScheme.Group)
                DrawGroup(g, cs);
            else
                GetTimes(user, domain, g, cs);            


            g.Dispose();

            string fullName = System.IO.Path.Combine(SmarterMailPaths.MailProcessingPath, filename);

            try
            {
                bitmap.Save(fullName, ImageFormat.Png);
            }
            catch { }

            string appPath = EvbeDex.Web.WebPath.VirtualAppPath;
            return string.Format("<img src=\"{1}MailProcessing/{0}\">", filename, appPath);
        }

        ShareConnectorData[] _scd = null;
        /// <summary>
        /// Loads the shares available to the current user once and caches them. Both the asterisk
        /// check and GetTimes read it.
        /// </summary>
        ShareConnectorData[] scd
        {
            get
            {
                if (_scd == null)
                    _scd = QualeLio.HelperClasses.RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                return _scd;
            }
        }

        /// <summary>
        /// Draws a user's busy blocks only if that calendar is public, the user is the current
        /// user, or the user has granted some calendar access, and only if the user is in the
        /// current user's domain. A user who fails these checks gets an empty bar and adds nothing
        /// to the group marks.
        /// </summary>
        private void GetTimes(string user, string domain, Graphics g, ColorScheme cs)
        {
            bool isPublic = publicAvail;
            foreach (ShareConnectorData shareItem in scd)
            {
                if (isPublic)
                    break;
                if (shareItem.OwnerUsername == user && shareItem.ShareType == SharingItem.Calendar)
                    isPublic = true;
            }
            SortedList sl = new SortedList();
            ShareAccess access = QualeLio.HelperClasses.Sharing.WebHelper.GetAccessToShareWS(Global.CurrentUser, user, SharingItem.Calendar, CalendarName);
            if ((isPublic || user == Global.CurrentUser.userName || access != ShareAccess.None) && string.Equals(domain, Global.CurrentUser.domain, StringComparison.OrdinalIgnoreCase))
            {
                try 
                {
                    CalendarData cal = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, domain, user, CalendarName);
                    if (cal != null)
                    {
                        cal.ParseAllEvents();
                        ArrayList cals = cal.ParsedEvents;
                        foreach (VCalendar c in cals)
                        {
                            foreach (EvbeDex.Standards.Calendaring.Event ev in c.EventList)
                            {
                                // The time zone bias is computed from the start of the shown day
                                // and applied to every occurrence.
                                TimeSpan bias = HelperClasses.UserInformation.GetUserTimeZoneBias(startdate.ToUniversalTime());
                                DateTime[] dateRanges = ev.DatesInRange(startdate, enddate, c, bias);
                                foreach (DateTime dt in dateRanges)
                                {
                                    // A MinValue occurrence is skipped.
                                    if (dt != DateTime.MinValue)
                                    {
                                        // Constrain returns the event's start and end, clipped to
                                        // the shown day.
                                        DateTime[] dates = ev.Constrain(dt, startdate.Date);
                                        if (dates != null)
                                        {
                                            // An event whose start and end are both at midnight on
                                            // different dates is skipped. For example, an all-day
                                            // event from 00:00 on the 5th to 00:00 on the 6th is
                                            // dropped. An event from 09:00 to 10:00 is kept.
                                            if (dates[0].Date == dates[1].Date || dates[0].TimeOfDay != new TimeSpan(0, 0, 0) || dates[1].TimeOfDay != new TimeSpan(0, 0, 0))
                                            {
                                                // Each mark goes both into this user's own list and
                                                // into the shared group list.
                                                sl[dates[0].AddTicks(i++)] = true;
                                                sl[dates[1].AddTicks(i++)] = false;

                                                slXor[dates[0].AddTicks(i++)] = true;
                                                slXor[dates[1].AddTicks(i++)] = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
                DrawTime(g, sl, cs);
            }
        }

        /// <summary>
        /// Walks all marks in time order, keeping a count of how many events are open. Each time
        /// the count rises from 0 to 1, it paints the stretch since the last moment the count fell
        /// to 0. The result is the free time shared by everyone drawn.
        /// </summary>
        private void DrawGroup(Graphics g, ColorScheme cs)
        {
            int overlap = 0;
            DateTime start = thedate;
            // A sentinel start mark just past midnight at the end of the day closes the last free
            // gap. Without it, the time after the final busy block would not be painted.
            slXor[thedate.AddDays(1).AddTicks(99999)] = true;
            foreach (DateTime t in slXor.Keys)
            {
                if ((bool)slXor[t] == false)
                {
                    overlap--;
                    if (overlap == 0)
                    {
                        start = t;
                    }
                }
                else
                {
                    overlap++;
                    if (overlap == 1)
                    {
                        TimeSpan ts = t.Subtract(start);
                        int ll = (int)(ts.TotalMinutes / 15 * quarterSectionWidth + 1);

                        // Gaps shorter than 12 minutes are not drawn. For example, 12 minutes
                        // gives 12 / 15 × 5 + 1 = 5 px, which is drawn, while 10 minutes gives 4
                        // px, which is not.
                        if (ll > 4)
                        {
                            TimeSpan tsd = start.Subtract(start.Date);
                            // Converts minutes after midnight to pixels. For example, 09:30 is 570
                            // minutes, and 570 / 15 × 5 = 190 px.
                            int pos = (int)(tsd.TotalMinutes / 15 * quarterSectionWidth);

                            if (cs == ColorScheme.My)
                                DrawSemi3dBlock(g, Color.LightYellow, Color.Black, Color.PaleGoldenrod, pos, 4, ll, 11);
                            else if (cs == ColorScheme.Group)
                                DrawSemi3dBlock(g, Color.LightGreen, Color.Black, Color.ForestGreen, pos, 4, ll, 11);
                            else if (cs == ColorScheme.Others)
                                DrawSemi3dBlock(g, Color.LightBlue, Color.Black, Color.DarkBlue, pos, 4, ll, 11);

                            // Redraws the hour ticks across the block at full height so the hours
                            // remain readable over the color.
                            for (int i = 1; i < 24; i++)
                            {
                                if (i * sectionWidth > pos && i * sectionWidth < (pos + ll))
                                {
                                    g.DrawLine(new Pen(new SolidBrush(Color.Black), 1), i * sectionWidth, 4, i * sectionWidth, 15);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges overlapping events into single blocks. A block starts when the count of open
        /// events goes from 0 to 1 and is drawn when the count returns to 0. For example, events
        /// from 9:00 to 10:00 and from 9:30 to 11:00 produce one block from 9:00 to 11:00, which is
        /// 180 / 15 × 5 + 1 = 61 px wide.
        /// </summary>
        private void DrawTime(Graphics g, SortedList sl, ColorScheme cs)
        {
            int overlap = 0;
            DateTime start = DateTime.MinValue;
            foreach (DateTime t in sl.Keys)
            {
                if ((bool)sl[t] == true)
                {
                    overlap++;
                    if (overlap == 1)
                    {
                        start = t;
                    }
                }
                else
                {
                    overlap--;
                    if (overlap == 0 && start != DateTime.MinValue)
                    {
                        TimeSpan ts = t.Subtract(start);
                        int ll = (int)(ts.TotalMinutes / 15 * quarterSectionWidth + 1);

                        TimeSpan tsd = start.Subtract(start.Date);
                        int pos = (int)(tsd.TotalMinutes / 15 * quarterSectionWidth);

                        if (cs == ColorScheme.My)
                            DrawSemi3dBlock(g, Color.LightYellow, Color.Black, Color.Goldenrod, pos, 4, ll, 11);
                        else if (cs == ColorScheme.Group)
                            DrawSemi3dBlock(g, Color.LightGreen, Color.Black, Color.ForestGreen, pos, 4, ll, 11);
                        else if (cs == ColorScheme.Others)
                            DrawSemi3dBlock(g, Color.LightBlue, Color.Black, Color.DarkBlue, pos, 4, ll, 11);

                        for (int i = 1; i < 24; i++)
                        {
                            if (i * sectionWidth > pos && i * sectionWidth < (pos + ll))
                            {
                                g.DrawLine(new Pen(new SolidBrush(Color.Black), 1), i * sectionWidth, 4, i * sectionWidth, 15);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no users parameter, the list is just the current user. Otherwise the value is split
        /// on ';' or ','. Entries of one character or fewer are dropped, and the rest are trimmed.
        /// </summary>
        private string[] GetUserList()
        {
            string users = Request.QueryString["users"];
            string[] userl;
            if (users == null)
                userl = new string[] { Global.CurrentUser.EmailAddress };
            else
                userl = users.Split(new char[] { ';', ',' });
            ArrayList arrTemp = new ArrayList();
            foreach (string user in userl)
            {
                if (user.Length > 1)
                    arrTemp.Add(user.Trim());
            }

            return (string[])arrTemp.ToArray(typeof(string));
        }

    }
}
