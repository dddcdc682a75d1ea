/*
 * Edits one reporting chart: each statistic has a checkbox paired with a colour drop-down whose ID
 * is the checkbox ID plus "Color", and the part of the checkbox ID after "chkChart1" names the
 * statistic. Setup fills the offset-type and time-span lists with enum names and gives every
 * colour drop-down a palette with a staggered default. SetReport copies a saved ReportingChart
 * into the controls. GetReport walks the control tree, turns each checked box and its posted
 * colour into a ReportingItem, and appends a new chart to the caller's report. SetReport can only
 * select list entries that Setup has already added.
 */
namespace QualeLio.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using EvbeDex.Common;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web.Controls;
    using QualeLio.HelperClasses;
    using Telerik.WebControls;
    using System.Drawing;

    /// <summary>
    /// Reporting item - with ability to select multiple statistics
    /// </summary>
    public class ReportItem : System.Web.UI.UserControl
    {
        #region Protected Members
        protected GlobalizedLabel Globalizedlabel1;
        /// <summary>
        /// Required only when at least one statistic is checked; GetReport returns false if it is
        /// empty in that case.
        /// </summary>
        protected TextBox txtChart1Name;
        protected GlobalizedLabel Globalizedlabel2;
        /// <summary>
        /// Read back with int.Parse in GetReport, so text that is empty, non-numeric or outside the
        /// Int32 range throws there.
        /// </summary>
        protected TextBox txtChart1TimeOffset;
        protected DropDownList ddChart1OffsetType;
        protected GlobalizedLabel Globalizedlabel3;
        protected DropDownList ddChart1TimeSpan;
        protected GlobalizedLabel Globalizedlabel4;
        /// <summary>
        /// Each checkbox below is matched by exact ID suffix in GetReportingItems, and its partner
        /// drop-down is found by appending "Color" to the checkbox's UniqueID; renaming either
        /// control breaks that pairing.
        /// </summary>
        protected GlobalizedCheckbox chkChart1CPU;
        protected DropDownList chkChart1CPUColor;
        protected GlobalizedCheckbox chkChart1Memory;
        protected DropDownList chkChart1MemoryColor;
        protected GlobalizedCheckbox chkChart1SMTP;
        protected DropDownList chkChart1SMTPColor;
        protected GlobalizedCheckbox chkChart1POP;
        protected DropDownList chkChart1POPColor;
        protected GlobalizedCheckbox chkChart1IMAP;
        protected DropDownList chkChart1IMAPColor;
        protected GlobalizedCheckbox chkChart1Delivery;
        protected DropDownList chkChart1DeliveryColor;
        protected GlobalizedCheckbox chkChart1POPRet;
        protected DropDownList chkChart1POPRetColor;
        protected GlobalizedCheckbox chkChart1SpoolCount;
        protected DropDownList chkChart1SpoolCountColor;
        protected GlobalizedCheckbox chkChart1SpamCount;
        protected DropDownList chkChart1SpamCountColor;
        protected GlobalizedCheckbox chkChart1VirusCount;
        protected DropDownList chkChart1VirusCountColor;
        protected GlobalizedCheckbox chkChart1LocalMessages;
        protected DropDownList chkChart1LocalMessagesColor;
        protected GlobalizedCheckbox chkChart1RemoteMessages;
        protected DropDownList chkChart1RemoteMessagesColor;
        protected GlobalizedCheckbox chkChart1TotalMessages;
        protected DropDownList chkChart1TotalMessagesColor;
        protected GlobalizedCheckbox chkChart1OnlineUsers;
        protected DropDownList chkChart1OnlineUsersColor;
        protected GlobalizedCheckbox chkChart1BlockedPOP;
        protected DropDownList chkChart1BlockedPOPColor;
        protected GlobalizedCheckbox chkChart1BlockedSMTP;
        protected DropDownList chkChart1BlockedSMTPColor;
        protected GlobalizedCheckbox chkChart1BlockedIMAP;
        protected DropDownList chkChart1BlockedIMAPColor;
        protected GlobalizedCheckbox chkChart1BlockedPOPIP;
        protected DropDownList chkChart1BlockedPOPIPColor;
        protected GlobalizedCheckbox chkChart1BlockedSMTPIP;
        protected DropDownList chkChart1BlockedSMTPIPColor;
        protected GlobalizedCheckbox chkChart1BlockedIMAPIP;
        protected DropDownList chkChart1BlockedIMAPIPColor;
        protected GlobalizedCheckbox chkChart1SpamHigh;
        protected DropDownList chkChart1SpamHighColor;
        protected GlobalizedCheckbox chkChart1SpamMed;
        protected DropDownList chkChart1SpamMedColor;
        protected GlobalizedCheckbox chkChart1SpamLow;
        protected DropDownList chkChart1SpamLowColor;
        protected GlobalizedCheckbox chkChart1GreyListBlock;
        protected DropDownList chkChart1GreyListBlockColor;
        protected GlobalizedCheckbox chkChart1GreyListAllow;
        protected DropDownList chkChart1GreyListAllowColor;
        #endregion

        #region Public Methods
        /// <summary>
        /// Setups the control
        /// </summary>
        public void Setup()
        {
            // Default offset of one unit; the unit comes from ddChart1OffsetType.
            txtChart1TimeOffset.Text = "1";
            // List values are the enum member names from ToString, so GetReport can turn them back
            // with Enum.Parse and SetReport can select them with rc.offsetType.ToString().
            ddChart1OffsetType.Items.Add(new ListItem(GlobalString("@Days"), ReportingOffsetType.Days.ToString()));
            ddChart1OffsetType.Items.Add(new ListItem(GlobalString("@Weeks"), ReportingOffsetType.Weeks.ToString()));
            ddChart1OffsetType.Items.Add(new ListItem(GlobalString("@Months"), ReportingOffsetType.Months.ToString()));
            ddChart1OffsetType.Items.Add(new ListItem(GlobalString("@Years"), ReportingOffsetType.Years.ToString()));
            // The same name-based round trip is used for the six time-span choices.
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneDay"), ReportingTimeSpan.OneDay.ToString()));
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@SevenDays"), ReportingTimeSpan.SevenDays.ToString()));
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneWeek"), ReportingTimeSpan.OneWeek.ToString()));
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@ThirtyDays"), ReportingTimeSpan.ThirtyDays.ToString()));
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneMonth"), ReportingTimeSpan.OneMonth.ToString()));
            ddChart1TimeSpan.Items.Add(new ListItem(GlobalString("@OneYear"), ReportingTimeSpan.OneYear.ToString()));

            // Walks the whole control tree and fills every colour drop-down, including ones nested
            // in child controls.
            SetColors(Controls);
        }

        /// <summary>
        /// Sets a reporting chart to show on the reporting page
        /// </summary>
        /// <param name="rc">Reporting chart to use</param>
        /// <returns>True if report was setup</returns>
        public bool SetReport(ReportingChart rc)
        {
            // The text and list values are overwritten, but checkboxes are only ever set, never
            // cleared.
            txtChart1Name.Text = rc.name;
            txtChart1TimeOffset.Text = rc.offsetTime.ToString();
            // Selection works only if Setup has already added an item whose value equals this enum
            // name.
            ddChart1OffsetType.SelectedValue = rc.offsetType.ToString();
            ddChart1TimeSpan.SelectedValue = rc.timeSpan.ToString();
            // A statistic missing from rc.reports keeps whatever checked state it already had. If
            // a type appears twice, the later entry's colour wins. Types not listed below are
            // ignored.
            foreach (ReportingItem ri in rc.reports)
            {
                // This type-to-control mapping mirrors the switch in GetReportingItems, so a new
                // statistic needs a checkbox, a colour list, a branch here and a case there.
                if (ri.type == ReportingItems.CPU)
                {
                    chkChart1CPU.Checked = true;
                    // ri.color is expected to be one of the ARGB strings built by
                    // SetColors(DropDownList), for example "-65536" for Color.Red.
                    chkChart1CPUColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.Memory)
                {
                    chkChart1Memory.Checked = true;
                    chkChart1MemoryColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.POPThreads)
                {
                    chkChart1POP.Checked = true;
                    chkChart1POPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SMTPThreads)
                {
                    chkChart1SMTP.Checked = true;
                    chkChart1SMTPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.DeliveryThreads)
                {
                    chkChart1Delivery.Checked = true;
                    chkChart1DeliveryColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.IMAPThreads)
                {
                    chkChart1IMAP.Checked = true;
                    chkChart1IMAPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.LocalMessagesDelivered)
                {
                    chkChart1LocalMessages.Checked = true;
                    chkChart1LocalMessagesColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.OnlineUsers)
                {
                    chkChart1OnlineUsers.Checked = true;
                    chkChart1OnlineUsersColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.PopRetrievalThreads)
                {
                    chkChart1POPRet.Checked = true;
                    chkChart1POPRetColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.RemoteMessagesDelivered)
                {
                    chkChart1RemoteMessages.Checked = true;
                    chkChart1RemoteMessagesColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SpamCount)
                {
                    chkChart1SpamCount.Checked = true;
                    chkChart1SpamCountColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SpoolCount)
                {
                    chkChart1SpoolCount.Checked = true;
                    chkChart1SpoolCountColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.TotalMessagesDelivered)
                {
                    chkChart1TotalMessages.Checked = true;
                    chkChart1TotalMessagesColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.VirusCount)
                {
                    chkChart1VirusCount.Checked = true;
                    chkChart1VirusCountColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedIMAPConnections)
                {
                    chkChart1BlockedIMAP.Checked = true;
                    chkChart1BlockedIMAPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedPOPConnections)
                {
                    chkChart1BlockedPOP.Checked = true;
                    chkChart1BlockedPOPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedSMTPConnections)
                {
                    chkChart1BlockedSMTP.Checked = true;
                    chkChart1BlockedSMTPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedIMAPIP)
                {
                    chkChart1BlockedIMAPIP.Checked = true;
                    chkChart1BlockedIMAPIPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedPOPIP)
                {
                    chkChart1BlockedPOPIP.Checked = true;
                    chkChart1BlockedPOPIPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.BlockedSMTPIP)
                {
                    chkChart1BlockedSMTPIP.Checked = true;
                    chkChart1BlockedSMTPIPColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SpamLow)
                {
                    chkChart1SpamLow.Checked = true;
                    chkChart1SpamLowColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SpamMed)
                {
                    chkChart1SpamMed.Checked = true;
                    chkChart1SpamMedColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.SpamHigh)
                {
                    chkChart1SpamHigh.Checked = true;
                    chkChart1SpamHighColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.GreyListAllowed)
                {
                    chkChart1GreyListAllow.Checked = true;
                    chkChart1GreyListAllowColor.SelectedValue = ri.color;
                }
                else if (ri.type == ReportingItems.GreyListBlocked)
                {
                    chkChart1GreyListBlock.Checked = true;
                    chkChart1GreyListBlockColor.SelectedValue = ri.color;
                }
            }
            // Returns true on every path; failures such as an unknown selected value surface as
            // exceptions instead.
            return true;
        }

        /// <summary>
        /// Gets the defined reporting chart details to show on the reporting page
        /// </summary>
        /// <param name="rr">Reporting report to populate with the item to show</param>
        /// <returns>True if report was setup successfully</returns>
        public bool GetReport(ReportingReport rr)
        {
            // Holds one ReportingItem per checked statistic, in control-tree order.
            List<ReportingItem> rilist = new List<ReportingItem>();
            // The prefix both picks out the statistic checkboxes and is cut off to leave the key
            // used in the switch.
            GetReportingItems(Controls, "chkChart1", ref rilist);

            // With nothing checked, rr is left unchanged and the method still reports success, so
            // an empty chart simply adds nothing.
            if (rilist.Count > 0)
            {
                // Returning false here also leaves rr unchanged, because the chart is added only
                // after every field has been read.
                if (txtChart1Name.Text.Length == 0)
                    return false;

                ReportingChart rc = new ReportingChart();
                rc.name = txtChart1Name.Text;
                // Not caught here, so bad input in the offset box throws out of GetReport.
                rc.offsetTime = int.Parse(txtChart1TimeOffset.Text);
                // Parses the name that Setup stored as the list value back into the enum; the same
                // applies to the time span on the next line.
                rc.offsetType = (ReportingOffsetType)Enum.Parse(typeof(ReportingOffsetType), ddChart1OffsetType.SelectedValue);
                rc.timeSpan = (ReportingTimeSpan)Enum.Parse(typeof(ReportingTimeSpan), ddChart1TimeSpan.SelectedValue);

                // The items keep the order in which GetReportingItems found them in the control
                // tree.
                foreach (ReportingItem ri in rilist)
                {
                    rc.reports.Add(ri);
                }

                // Appends rather than replaces, so several ReportItem controls can each contribute
                // one chart to the same report.
                rr.charts.Add(rc);
                return true;
            }

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the reporting item that was selected
        /// </summary>
        /// <param name="cc">Control to search</param>
        /// <param name="nameBase">Base name to search on</param>
        /// <param name="list">List of reporting items</param>
        private void GetReportingItems(ControlCollection cc, string nameBase, ref List<ReportingItem> list)
        {
            // Depth-first walk; each call handles one ControlCollection and recurses into every
            // child's Controls.
            foreach (Control c in cc)
            {
                // Any exception while handling a control or its subtree is discarded, and the loop
                // moves on to the next sibling, so that control and its descendants add nothing.
                try
                {
                    // The exact type test excludes the colour drop-downs, whose IDs share the
                    // prefix, and would also exclude any subclass of GlobalizedCheckbox.
                    if (c.ID != null && c.ID.StartsWith(nameBase) && c.GetType() == typeof(GlobalizedCheckbox) && ((GlobalizedCheckbox)c).Checked)
                    {
                        ReportingItem ri = new ReportingItem();
                        // For example, "chkChart1BlockedPOPIP" gives "BlockedPOPIP"; matching is
                        // exact, so "BlockedPOP" and "BlockedPOPIP" stay distinct.
                        string s = c.ID.Substring(nameBase.Length);
                        // A suffix with no case leaves ri.type at the value ReportingItem starts
                        // with, and the item is still added.
                        switch (s)
                        {
                            case "CPU":
                                ri.type = ReportingItems.CPU;
                                break;
                            case "Memory":
                                ri.type = ReportingItems.Memory;
                                break;
                            case "IMAP":
                                ri.type = ReportingItems.IMAPThreads;
                                break;
                            case "SMTP":
                                ri.type = ReportingItems.SMTPThreads;
                                break;
                            case "POP":
                                ri.type = ReportingItems.POPThreads;
                                break;
                            case "Delivery":
                                ri.type = ReportingItems.DeliveryThreads;
                                break;
                            case "POPRet":
                                ri.type = ReportingItems.PopRetrievalThreads;
                                break;
                            case "SpoolCount":
                                ri.type = ReportingItems.SpoolCount;
                                break;
                            case "SpamCount":
                                ri.type = ReportingItems.SpamCount;
                                break;
                            case "VirusCount":
                                ri.type = ReportingItems.VirusCount;
                                break;
                            case "LocalMessages":
                                ri.type = ReportingItems.LocalMessagesDelivered;
                                break;
                            case "RemoteMessages":
                                ri.type = ReportingItems.RemoteMessagesDelivered;
                                break;
                            case "TotalMessages":
                                ri.type = ReportingItems.TotalMessagesDelivered;
                                break;
                            case "OnlineUsers":
                                ri.type = ReportingItems.OnlineUsers;
                                break;
                            case "BlockedIMAP":
                                ri.type = ReportingItems.BlockedIMAPConnections;
                                break;
                            case "BlockedPOP":
                                ri.type = ReportingItems.BlockedPOPConnections;
                                break;
                            case "BlockedSMTP":
                                ri.type = ReportingItems.BlockedSMTPConnections;
                                break;
                            case "BlockedIMAPIP":
                                ri.type = ReportingItems.BlockedIMAPIP;
                                break;
                            case "BlockedPOPIP":
                                ri.type = ReportingItems.BlockedPOPIP;
                                break;
                            case "BlockedSMTPIP":
                                ri.type = ReportingItems.BlockedSMTPIP;
                                break;
                            case "SpamHigh":
                                ri.type = ReportingItems.SpamHigh;
                                break;
                            case "SpamLow":
                                ri.type = ReportingItems.SpamLow;
                                break;
                            case "SpamMed":
                                ri.type = ReportingItems.SpamMed;
                                break;
                            case "GreyListBlock":
                                ri.type = ReportingItems.GreyListBlocked;
                                break;
                            case "GreyListAllow":
                                ri.type = ReportingItems.GreyListAllowed;
                                break;
                        }

                        // Reads the raw posted value rather than the control's SelectedValue. The
                        // key works because the drop-down sits in the same naming container with
                        // the checkbox ID plus "Color". If the field was not posted, color is
                        // null.
                        string color = Request.Form[c.UniqueID + "Color"];
                        ri.color = color;
                        list.Add(ri);
                    }

                    // Recursion also runs for checked boxes, so statistics nested anywhere below
                    // this collection are found.
                    GetReportingItems(c.Controls, nameBase, ref list);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the string value for the passed in resource string
        /// </summary>
        /// <param name="p">Resource string to get</param>
        /// <returns>String value</returns>
        private string GlobalString(string p)
        {
            // Keys are passed through as-is, including their leading "@".
            return ResourceManager.GetGlobalResourceString(p);
        }

        /// <summary>
        /// Sets the drop down to have all the appropriate colors
        /// </summary>
        /// <param name="ddl"></param>
        private void SetColors(DropDownList ddl)
        {
            // Clearing first means repeated calls rebuild the list instead of adding duplicates.
            ddl.Items.Clear();

            // Eleven entries in fixed order (Green at index 0 through Cyan at index 10).
            // SetColors(ControlCollection) picks the default by index, so reordering changes every
            // default.
            ListItem li = new ListItem(GlobalString("@Green"));
            // Text and background share one colour, so the option shows as a solid swatch rather
            // than readable text.
            li.Attributes["style"] = "color: green; background-color: green";
            // The value is the ARGB integer in decimal; colours with full alpha are negative, for
            // example Color.Red gives "-65536".
            li.Value = String.Format("{0}", Color.Green.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Red"));
            li.Attributes["style"] = "color: red; background-color: red";
            li.Value = String.Format("{0}", Color.Red.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Blue"));
            li.Attributes["style"] = "color: blue; background-color: blue";
            li.Value = String.Format("{0}", Color.Blue.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Orange"));
            li.Attributes["style"] = "color: orange; background-color: orange";
            li.Value = String.Format("{0}", Color.Orange.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Yellow"));
            li.Attributes["style"] = "color: yellow; background-color: yellow";
            li.Value = String.Format("{0}", Color.Yellow.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Purple"));
            li.Attributes["style"] = "color: purple; background-color: purple";
            li.Value = String.Format("{0}", Color.Purple.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Black"));
            li.Attributes["style"] = "color: black; background-color: black";
            li.Value = String.Format("{0}", Color.Black.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Brown"));
            li.Attributes["style"] = "color: brown; background-color: brown";
            li.Value = String.Format("{0}", Color.Brown.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Pink"));
            li.Attributes["style"] = "color: pink; background-color: pink";
            li.Value = String.Format("{0}", Color.Pink.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Silver"));
            li.Attributes["style"] = "color: silver; background-color: silver";
            li.Value = String.Format("{0}", Color.Silver.ToArgb().ToString());
            ddl.Items.Add(li);

            li = new ListItem(GlobalString("@Cyan"));
            li.Attributes["style"] = "color: cyan; background-color: cyan";
            li.Value = String.Format("{0}", Color.Cyan.ToArgb().ToString());
            ddl.Items.Add(li);
        }

        /// <summary>
        /// Sets the colors for each control
        /// </summary>
        /// <param name="cc"></param>
        private void SetColors(ControlCollection cc)
        {
            // The counter is local to this call, so each sibling collection starts its staggering
            // at Green again.
            int i = 0;
            foreach (Control c in cc)
            {
                // Matches any DropDownList whose ClientID contains "Color". The offset-type and
                // time-span lists do not, so they are left alone.
                if (c.ClientID.Contains("Color") && c.GetType() == typeof(DropDownList))
                {
                    // Refills the list, then selects the current counter position as the default.
                    // SetReport may later override it with a saved colour.
                    SetColors((DropDownList)c);
                    ((DropDownList)c).SelectedIndex = i;
                    // Cycles through the 11 colours: after the 11th matching drop-down in a
                    // collection (Cyan), i becomes 11 % 11 = 0, so the 12th gets Green again.
                    i = (i + 1) % ((DropDownList)c).Items.Count;
                }

                // Recurses into every control, not just the matched drop-downs, so nested colour
                // lists are found, each level with its own counter.
                SetColors(c.Controls);
            }
        }
        #endregion
    }
}
