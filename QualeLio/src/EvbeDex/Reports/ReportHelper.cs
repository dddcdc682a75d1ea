/*
 * Static helpers for the reporting pages that fetch stored favorite, custom and email report
 * definitions from the remote service and turn them into engine reports. Every remote call picks
 * its scope the same way: when isUser is false and an admin is logged in, the admin overload gets
 * the current user only; otherwise the user overload also gets the current user's email address.
 * Building a report fetches the stored definition and filters it through CheckViewingSettings.
 * ReportingEngine then builds the report from the caller's specs, and the stored rows, sort, chart
 * and grouping values are applied through UpdateReportConfig. The redirect helpers send visitors
 * away when enterprise or email report features are off.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Reports;
using System.Web.Services.Protocols;
using EvbeDex.HyperControls;
using EvbeDex.ReportEngine;
using System.Data.SqlClient;
using System.Resources;
using QualeLio.Reports;
using QualeLio;
using QualeLio.HelperClasses;
using EvbeDex.Common;
using EvbeDex.Web;

namespace EvbeDex.Reports
{
    public class ReportHelper
    {
        #region FavoriteReports
        /// <summary>
        /// Splits a comma-separated string into the pieces before each comma. A piece is added only
        /// when a comma ends it, so "a,b," gives ["a", "b"], "a,b" gives ["a"] and ",," gives two
        /// empty strings; empty input gives an empty list and null input throws.
        /// </summary>
        public static List<string> FilterFromQuery(string filters)
        {
            List<string> returnList = new List<string>();

            int prevPos = 0;
            int distance = 0;
            for (int i = 0; i < filters.Length; i++)
            {
                if (filters[i] == ',')
                {
                    // distance is the piece length; for "ab,c," the comma at i=2 with prevPos 0
                    // takes "ab", then prevPos becomes 3 and the comma at i=4 takes "c".
                    distance = i - prevPos;
                    returnList.Add(filters.Substring(prevPos, distance));
                    prevPos = i + 1;
                }
            }

            return returnList;
        }
        #endregion
        #region Report Building Methods
        /// <summary>
        /// Builds one engine report from a stored favorite, or returns null when
        /// CheckViewingSettings hides that report from the current viewer; isUser chooses the scope
        /// of the lookup.
        /// </summary>
        public static EvbeDex.ReportEngine.Report CreateFavoriteReport(string favoriteID, Dictionary<string, object> specs, string theme, bool isUser, bool isUpdating)
        {
            //Grabbing/setting/updating report information.
            EvbeDex.ZallaLio.Remoting.FavoriteReport favReport = GetFavoriteReport(favoriteID, isUser);
            if (CheckViewingSettings(favReport.idReport))
            {
                string groupBy = favReport.groupBy;
                // On a first build the favorite's stored grouping is written into specs, under
                // GroupBy if that key exists, else into the ReportConsoleEventArgs under
                // EventArgs; with neither key specs is untouched. When updating, a GroupBy already
                // in specs wins and is used for the config below.
                if (isUpdating == false)
                {
                    if (specs.ContainsKey("GroupBy") == true)
                    {
                        specs["GroupBy"] = favReport.groupBy;
                    }
                    else if (specs.ContainsKey("EventArgs") == true)
                    {
                        ReportConsoleEventArgs tempArgs = (ReportConsoleEventArgs)specs["EventArgs"];
                        tempArgs.GroupBy = favReport.groupBy;
                        specs["EventArgs"] = (object)tempArgs;
                    }
                }
                else if (specs.ContainsKey("GroupBy") == true)
                {
                    groupBy = specs["GroupBy"].ToString();
                }
                // specs is changed in place, so the caller's dictionary keeps any grouping written
                // above.
                EvbeDex.ReportEngine.Report report = ReportingEngine.GetReport(favReport.idReport, specs, theme);
                report.Title = favReport.name;

                // The favorite's stored rows, sort and chart values, with the grouping chosen
                // above, are applied to the built report.
                return UpdateReportConfig(report, favReport.rowsToShow, favReport.sortBy, favReport.sortOrder, favReport.chartType, favReport.chartValue1, favReport.chartValue2, groupBy);
            }
            return null;
        }

        /// <summary>
        /// Builds one report per item of a stored custom report, in item order, skipping items
        /// CheckViewingSettings rejects, so the list can be empty. The same specs dictionary goes
        /// to every item, and each build overwrites the grouping the previous one left there.
        /// </summary>
        public static List<EvbeDex.ReportEngine.Report> CreateCustomReportList(string customID, Dictionary<string, object> specs, string theme, bool isUser)
        {
            EvbeDex.ZallaLio.Remoting.CustomReport cusReport = GetCustomReport(customID, isUser);

            List<EvbeDex.ReportEngine.Report> reports = new List<EvbeDex.ReportEngine.Report>();

            foreach (EvbeDex.ZallaLio.Remoting.CustomReportItem cusReportItem in cusReport.reportItems)
            {
                if (CheckViewingSettings(cusReportItem.idReport))
                {
                    reports.Add(CreateCustomReport(cusReportItem, specs, theme));
                }
            }
            return reports;
        }

        /// <summary>
        /// Unlike CreateFavoriteReport, always writes the item's grouping into specs before
        /// building and always uses it for the config; it does no visibility check of its own.
        /// </summary>
        public static EvbeDex.ReportEngine.Report CreateCustomReport(EvbeDex.ZallaLio.Remoting.CustomReportItem item, Dictionary<string, object> specs, string theme)
        {
            if (specs.ContainsKey("GroupBy") == true)
            {
                specs["GroupBy"] = item.groupBy;
            }
            else if (specs.ContainsKey("EventArgs") == true)
            {
                ReportConsoleEventArgs tempArgs = (ReportConsoleEventArgs)specs["EventArgs"];
                tempArgs.GroupBy = item.groupBy;
                specs["EventArgs"] = (object)tempArgs;
            }
            EvbeDex.ReportEngine.Report report = ReportingEngine.GetReport(item.idReport, specs, theme);
            report.Title = item.name;

            return UpdateReportConfig(report, item.rowsToShow, item.sortBy, item.sortOrder, item.chartType, item.chartValue1, item.chartValue2, item.groupBy);
        }
        #endregion

        #region Config Updates
        
        /// <summary>
        /// Each value is turned into text with ToString, so no argument may be null; e.g. a
        /// rowsToShow of 25 becomes MaxRows "25". The settings reach the report only through
        /// ReportUpdater's static properties, since the final call receives just the report, so all
        /// seven must be set before it.
        /// </summary>
        public static EvbeDex.ReportEngine.Report UpdateReportConfig(EvbeDex.ReportEngine.Report rptToUpdate, object defaultRows, object sort, object sortOrder, object chartType, object value1, object value2, string groupby)
        {
            

            ReportUpdater.MaxRows = defaultRows.ToString();
            ReportUpdater.Sort = sort.ToString();
            ReportUpdater.SortOrder = sortOrder.ToString();
            ReportUpdater.ChartType = chartType.ToString();
            ReportUpdater.Value1 = value1.ToString();
            ReportUpdater.Value2 = value2.ToString();
            ReportUpdater.GroupBy = groupby.ToString();

            return ReportUpdater.UpdateReportConfig(rptToUpdate);
        }

        #endregion

        #region Other Shared Methods
        /// <summary>
        /// Decides whether the current viewer may see a report. An alwaysShow custom variable that
        /// parses as a Boolean, true or false, returns true at once. Otherwise admins (CurrentAdmin
        /// set) always pass. Other users are refused when the reportLevel is domainadmin and their
        /// domain's showDomainReports is false, or user and showUserReports is false. Level
        /// matching ignores case, and a missing or other level passes.
        /// </summary>
        public static bool CheckViewingSettings(string rptId)
        {
            bool alwaysShow = false;
            bool defExists = false;

            // TryParse fails on text such as "yes", which leaves defExists false and falls through
            // to the level checks.
            defExists = ReportingEngine.GetCustomVariables(rptId).ContainsKey("alwaysShow") ? Boolean.TryParse(ReportingEngine.GetCustomVariables(rptId)["alwaysShow"], out alwaysShow) : false;

            if (defExists == false)
            {
                if (QualeLio.Global.CurrentAdmin == null)
                {
                    // Domain settings are fetched only on this path, so admins never trigger this
                    // remote call.
                    EvbeDex.ZallaLio.Remoting.DomainSettingsData domainSettings = QualeLio.HelperClasses.RemoteWrapper.GetDomainSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain);
                    string reportLevel = ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel") ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
                    if (reportLevel.ToLowerInvariant() == "domainadmin" && domainSettings.showDomainReports == false)
                        return false;
                    else if (reportLevel.ToLowerInvariant() == "user" && domainSettings.showUserReports == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When checkEmailEnabled is set and email reports are off, redirects at once; otherwise it
        /// falls through to the enterprise check. Admins outside user scope go to
        /// SystemAdmin/frmDomains.aspx, everyone else to the user's mail page under Main/.
        /// </summary>
        public static void RedirectIfNotEnterprise(bool checkEmailEnabled, bool isUser)
        {
            if (checkEmailEnabled == true && ReportHelper.IsEmailEnabled() == false)
            {
                if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                    HttpContext.Current.Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
                else
                    HttpContext.Current.Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/" + QualeLio.HelperClasses.UserInformation.UsersMailPage);
                // Returning here keeps the enterprise check below from issuing a second redirect.
                return;
            }
            RedirectIfNotEnterprise(isUser);
        }

        /// <summary>
        /// Uses the same redirect targets as above, taken only when HasEnterpriseFunctionality is
        /// false; otherwise nothing happens.
        /// </summary>
        public static void RedirectIfNotEnterprise(bool isUser)
        {
            if (CustomMailPage.HasEnterpriseFunctionality == false)
            {
                if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                    HttpContext.Current.Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
                else
                    HttpContext.Current.Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/" + QualeLio.HelperClasses.UserInformation.UsersMailPage);
            }
        }

        /// <summary>
        /// Picks the name for an emailed report. A custom id that is neither null nor empty loads
        /// that custom report; otherwise a favorite id loads that favorite. The first name that
        /// differs from the empty string is returned, then the engine's title for repID, else null.
        /// For example cusID "" with favID "7" returns the favorite's name.
        /// </summary>
        public static string DetermineEmailReportName(string cusID, string favID, string repID, bool isUser)
        {
            // Fresh instances let both name checks run when only one report, or neither, was
            // fetched.
            EvbeDex.ZallaLio.Remoting.CustomReport cusReport = new EvbeDex.ZallaLio.Remoting.CustomReport();
            EvbeDex.ZallaLio.Remoting.FavoriteReport favReport = new EvbeDex.ZallaLio.Remoting.FavoriteReport();

            if (cusID != "" && cusID != null)
            {
                cusReport = ReportHelper.GetCustomReport(cusID, isUser);
            }
            else if (favID != "" && favID != null)
            {
                favReport = ReportHelper.GetFavoriteReport(favID, isUser);
            }


            if (cusReport.name != "")
            {
                return cusReport.name;
            }
            if (favReport.name != "")
            {
                return favReport.name;
            }
            if (repID != null && repID != "")
            {
                return ReportingEngine.GetReport(repID).UsedDefinition.ReportTitle;
            }
            return null;
        }

        #endregion

        #region Settings Manager Methods
        //Settings Manager - Adding updating and deleting the 3 classifications of reports.

        public static bool IsEmailEnabled()
        {
            // Email reports need enterprise functionality first. Past that check, a system admin
            // who is not impersonating gets true and an impersonating system admin gets false. Any
            // other user gets their domain's enableEmailReports setting.
            if (CustomMailPage.HasEnterpriseFunctionality == false)
                return false;
            // Any exception here, for example from the remote domain settings call or a null
            // current user, makes the method answer true.
            try
            {
                bool retVal = false;
                if (QualeLio.Global.CurrentUser.securityFlags.IsSystemAdmin == true && QualeLio.Global.IsImpersonating == false)
                {
                    return true;
                }
                else if (QualeLio.Global.CurrentUser.securityFlags.IsSystemAdmin == false)
                {
                    DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain);
                    retVal = domainSettings.enableEmailReports;
                }
                return retVal;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// The admin path sends through the system admin call; the user path sends the message with
        /// the current user's email address.
        /// </summary>
        public static void SendEmailMessage(string[] recipients, string text, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.SendMessageForSysAdmin(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, recipients, text);
            else
                RemoteWrapper.SendMessage(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, recipients, text);
        }

        /// <summary>
        /// Like every wrapper below, picks the remote overload by scope: admin calls pass the
        /// current user and the id, user calls add the current user's email address between them.
        /// </summary>
        public static EvbeDex.ZallaLio.Remoting.CustomReport GetCustomReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetCustomReport(QualeLio.Global.CurrentUser, id);
            else
                return RemoteWrapper.GetCustomReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        public static EvbeDex.ZallaLio.Remoting.CustomReport[] GetCustomReports(bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetCustomReports(QualeLio.Global.CurrentUser);
            else
                return RemoteWrapper.GetCustomReports(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
        }

        /// <summary>
        /// Add, update and delete for custom, favorite and email reports follow the same scope rule
        /// and pass the report object or id through unchanged.
        /// </summary>
        public static void AddCustomReport(EvbeDex.ZallaLio.Remoting.CustomReport customRpt, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.AddCustomReport(QualeLio.Global.CurrentUser, customRpt);
            else
                RemoteWrapper.AddCustomReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, customRpt);
        }

        public static void UpdateCustomReport(EvbeDex.ZallaLio.Remoting.CustomReport customRpt, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.UpdateCustomReport(QualeLio.Global.CurrentUser, customRpt);
            else
                RemoteWrapper.UpdateCustomReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, customRpt);
        }

        public static void DeleteCustomReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.RemoveCustomReport(QualeLio.Global.CurrentUser, id);
            else
                RemoteWrapper.RemoveCustomReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        /// <summary>
        /// Favorite reports use the same scoped lookup that CreateFavoriteReport and
        /// DetermineEmailReportName rely on.
        /// </summary>
        public static EvbeDex.ZallaLio.Remoting.FavoriteReport GetFavoriteReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetFavoriteReport(QualeLio.Global.CurrentUser, id);
            else
                return RemoteWrapper.GetFavoriteReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        public static EvbeDex.ZallaLio.Remoting.FavoriteReport[] GetFavoriteReports(bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetFavoriteReports(QualeLio.Global.CurrentUser);
            else
                return RemoteWrapper.GetFavoriteReports(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
        }

        public static void AddFavoriteReport(EvbeDex.ZallaLio.Remoting.FavoriteReport favReport, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.AddFavoriteReport(QualeLio.Global.CurrentUser, favReport);
            else
                RemoteWrapper.AddFavoriteReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, favReport);
        }

        public static void UpdateFavoriteReport(EvbeDex.ZallaLio.Remoting.FavoriteReport favReport, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.UpdateFavoriteReport(QualeLio.Global.CurrentUser, favReport);
            else
                RemoteWrapper.UpdateFavoriteReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, favReport);
        }

        public static void DeleteFavoriteReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.RemoveFavoriteReport(QualeLio.Global.CurrentUser, id);
            else
                RemoteWrapper.RemoveFavoriteReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        /// <summary>
        /// Email report lookups follow the same scope rule, by id or for the whole list.
        /// </summary>
        public static EvbeDex.ZallaLio.Remoting.EmailReport GetEmailReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetEmailReport(QualeLio.Global.CurrentUser, id);
            else
                return RemoteWrapper.GetEmailReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        public static EvbeDex.ZallaLio.Remoting.EmailReport[] GetEmailReports(bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                return RemoteWrapper.GetEmailReports(QualeLio.Global.CurrentUser);
            else
                return RemoteWrapper.GetEmailReports(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
        }

        public static void AddEmailReport(EvbeDex.ZallaLio.Remoting.EmailReport emailRpt, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.AddEmailReport(QualeLio.Global.CurrentUser, emailRpt);
            else
                RemoteWrapper.AddEmailReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, emailRpt);
        }

        public static void UpdateEmailReport(EvbeDex.ZallaLio.Remoting.EmailReport emailRpt, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.UpdateEmailReport(QualeLio.Global.CurrentUser, emailRpt);
            else
                RemoteWrapper.UpdateEmailReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, emailRpt);
        }

        public static void DeleteEmailReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.RemoveEmailReport(QualeLio.Global.CurrentUser, id);
            else
                RemoteWrapper.RemoveEmailReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }

        /// <summary>
        /// Calls the remote SendEmailReport for the stored report id under the chosen scope.
        /// </summary>
        public static void SendEmailReport(string id, bool isUser)
        {
            if (isUser == false && QualeLio.Global.CurrentAdmin != null)
                RemoteWrapper.SendEmailReport(QualeLio.Global.CurrentUser, id);
            else
                RemoteWrapper.SendEmailReport(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, id);
        }
        #endregion
    }
}
