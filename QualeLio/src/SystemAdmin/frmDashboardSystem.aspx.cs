/*
 * Shows the system dashboard: CPU and memory gauges, DNS cache counters, service start time and
 * uptime, and the combined HTML of four fixed reports. Page_Load sets up the tab strip and fills
 * the gauges and labels from remote statistics calls made for the current user. It then writes the
 * report markup into a literal. That markup is cached per user for three seconds, so rapid reloads
 * reuse it instead of regenerating all four reports.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ReportEngine;
using EvbeDex.Standards;

namespace QualeLio.SystemAdmin
{
    public partial class frmDashboardSystem : CustomPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Dashboards");
            RadHelper.Setup(TabStrip, MP1, this);

            SetupFlashGauges();

            ServerStatInfoGroup stats = RemoteWrapper.GetStats(Global.CurrentUser);

            lblStartTime.Text = stats.LastServiceStart.ToString();
            lblUpTime.Text = GetFriendlyTimeSpanString(DateTime.Now - stats.LastServiceStart);

            litReport.Text = OtherReportCode;
        }

        private void SetupFlashGauges()
        {
            CurrentStatistics info = RemoteWrapper.GetCurrentStatistics(Global.CurrentUser);

            // Memory is shown as a percentage plus one, clamped to 0–100; 512 of 2048 gives 25 + 1
            // = 26. With zero total memory the gauge shows 0.
            int mem = 0;
            if(info.totalSystemMemory > 0)
                mem = Convert.ToInt32((info.memory * 100) / info.totalSystemMemory) + 1;

            if (mem < 0)
                mem = 0;
            if (mem > 100)
                mem = 100;

            // Each pair of gauges is registered under the same key as one of the values added
            // below.
            FlashGaugeManager1.Gauges.Add(CpuHistGauge, "CPU");
            FlashGaugeManager1.Gauges.Add(FlashGauge1, "CPU");
            FlashGaugeManager1.Gauges.Add(MemoryHistGauge, "Memory");
            FlashGaugeManager1.Gauges.Add(FlashGauge2, "Memory");

            // CPU is capped at 100 before it reaches the gauges.
            FlashGaugeManager1.Data.Add("CPU", (long)(info.cpu > 100 ? 100 : info.cpu));
            FlashGaugeManager1.Data.Add("Memory", (long)mem);

            lblHitsMisses.Text = string.Format("{0} / {1}", info.dnsCacheHits, info.dnsCacheMisses);
            lblTotalCached.Text = info.dnsCacheTotalItems.ToString();
        }

        public string OtherReportCode
        {
            get
            {
                // On a cache miss all four reports are generated for a start and end date of now,
                // concatenated, and stored for three seconds.
                string code = UserCache.GetCachedItem("DashboardSystemOtherReportCode") as string;
                if (code == null)
                {
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("StartDate", DateTime.Now);
                    data.Add("EndDate", DateTime.Now);

                    Report spam = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D1993163F", data);
                    Report size = ReportingEngine.GetReport("B1D8D206169D4069A572F451B30B81FC", data);
                    Report msgSize = ReportingEngine.GetReport("20C07A6BFF554F869AFC4E7D3158AB70", data);
                    Report idle = ReportingEngine.GetReport("BF3BFA7232F04E30B2C1162117C50623", data);

                    spam.Target = 1;
                    size.Target = 1;
                    msgSize.Target = 1;
                    idle.Target = 1;

                    code = spam.Generate() + size.Generate() + msgSize.Generate() + idle.Generate();

                    UserCache.CacheItem("DashboardSystemOtherReportCode", code, TimeSpan.FromMilliseconds(3000));
                }
                return code;
            }
        }

        private string GetFriendlyTimeSpanString(TimeSpan ts)
        {
            // Only days, hours and minutes reach the page's UptimeFormat string, and seconds are
            // dropped; 1 day 2:30:45 becomes 1, 2, 30.
            int days = ts.Days;
            int hours = ts.Hours;
            int minutes = ts.Minutes;
            return string.Format(PageString("UptimeFormat"), days, hours, minutes);
        }
    }
}
