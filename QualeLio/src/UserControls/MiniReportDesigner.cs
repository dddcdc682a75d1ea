/*
 * Renders an administrator sidebar of server statistics as stacked skinned boxes for
 * notifications, general counts, current activity and per-drive disk usage. MiniReportDesigner
 * shows a fixed set of zero-valued boxes in the designer, while MiniReport writes the HTML
 * returned by FillControl at render time. FillControl fetches the quick stats once and passes them
 * to each Build method in turn. Each Build method fills its own SidebarSkinNewLook box through
 * StartRow, AddColumn, NewRow and EndRow, then appends the GenerateHTML output to the shared
 * StringBuilder. Drive pie charts come from ChartHelper, styled by SetSideBarCharts, and their
 * image URLs are cached per drive letter and theme.
 */
using System;
using System.Text;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Runtime.Remoting;
using EvbeDex.Common;
using Nevron.Chart.WebForm;
using Nevron.Chart;
using Nevron.GraphicsCore;

using QualeLio.HelperClasses;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.UserControls
{
	/// <summary>
	/// Designer Class, to allow Visual Studio To Render
	/// </summary>
	public class MiniReportDesigner : ControlDesigner
	{
		/// <summary>
		/// Returns static sample markup with zeros for the design surface only. No server data is
		/// read, and the labels here are fixed text rather than the localized strings used at run
		/// time.
		/// </summary>
		public override string GetDesignTimeHtml()
		{ 
			StringBuilder output = new StringBuilder();

			// Notifications
			SidebarSkinNewLook skins = new SidebarSkinNewLook("Notifications");
			skins.StartRow();
			skins.AddColumn("Warnings");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("<a href=\"\">Click To Read</a>", "align=\"right\" colspan=\"2\"");
			skins.EndRow();
			output.Append(skins.GenerateHTML());

			// General Data
			skins = new SidebarSkinNewLook("General Data");
			skins.StartRow();
			skins.AddColumn("Sites");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("Users");
			skins.AddColumn("0", "align=\"right\"");
			skins.EndRow();
			output.Append(skins.GenerateHTML());

			// Current Activity
			skins = new SidebarSkinNewLook("Current Activity");
			skins.StartRow();
			skins.AddColumn("Users Online");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("IMAP Threads");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("POP Threads");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("SMTP Threads");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("Relay Threads");
			skins.AddColumn("0", "align=\"right\"");
			skins.NewRow();
			skins.AddColumn("Process Memory");
			skins.AddColumn("0", "align=\"right\"");
			skins.EndRow();
			output.Append(skins.GenerateHTML());

			// Hard Drive
			skins = new SidebarSkinNewLook("Hard Drives");
			skins.StartRow();
			skins.AddColumn("Generating...");
			skins.EndRow();
			output.Append(skins.GenerateHTML());

			return output.ToString();
		}
    }

	/// <summary>
	/// Summary description for MiniReport.
	/// </summary>
	[ToolboxData("<{0}:MiniReport runat=server />")]
	[Designer(typeof(MiniReportDesigner))]
    [DefaultProperty("Text")]
    public class MiniReport : QualeLio.HelperClasses.WebUserControlBase 
	{ 
		#region OnInit

		/// <summary>
		/// Registers the chart library license with the license manager and locks it before base
		/// initialization, so that chart generation in BuildHardDriveUsage runs under that license.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{ 
			// License NChart
			Nevron.Utility.NLicense license = new Nevron.Utility.NLicense("YOUR-NEVRON-LICENSE-KEY");  
			Nevron.Utility.NLicenseManager.Instance.SetLicense(license); 
			Nevron.Utility.NLicenseManager.Instance.LockLicense = true; 

		    base.OnInit(e);
		}

		#endregion

		/// <summary>
		/// The whole control is emitted as the single string built by FillControl.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{ 
			// Write HTML
			output.Write(FillControl());
		}

		#region Helper Functions

		// This class is more like a module...so we are just making additional
		// functions to assist.

		// Creates our language based strings
		protected string PageString(string ID)
		{ 
			// Keys are prefixed, so PageString("Sites") looks up "UserControls.MiniReport_Sites".
			return ResourceManager.GetGlobalResourceString("UserControls.MiniReport_" + ID);
		}

		// This is the meat for this control.
		protected string FillControl()
		{ 
			System.Text.StringBuilder sb = new System.Text.StringBuilder(); // Our output

			// Any exception is swallowed, so the output is whatever boxes were appended before the
			// failure, possibly none.
			try
			{ 

				// Get server statistics
				SystemAdminQuickStats stats = HelperClasses.QuickStatsCollector.GetSystemAdminQuickStats(Global.CurrentUser);

				// No data
				if (stats == null)
				{ 
					// With no stats, only a "gathering" placeholder box is shown, and the
					// notifications box is skipped as well.
					this.BuildQuickStats(sb);
					return sb.ToString();
				}

				// Add the notifications
				this.BuildNotification(sb);

				// Build the general stats
				this.BuildGeneralData(sb, stats);

				// Load Current Activity
				this.BuildCurrentActivity(sb, stats);
				
				// Hard Drive
				this.BuildHardDriveUsage(sb, stats);
			}
			catch
			{ }
			
			return sb.ToString();
		}

		public void BuildQuickStats(StringBuilder sb)
		{ 
			SidebarSkinNewLook skin = new SidebarSkinNewLook(this.PageString("GeneralData"));
			skin.StartRow();
			skin.AddColumn(this.PageString("Gathering"));
			skin.EndRow();
			sb.Append(skin.GenerateHTML());
		}

		public void BuildHardDriveUsage(StringBuilder sb, SystemAdminQuickStats stats)
		{ 
			// Start row
			SidebarSkinNewLook skin = new SidebarSkinNewLook(this.PageString("HardDrives"));
			// The box HTML is appended only after the loop, so an exception anywhere inside drops
			// the whole drive box.
			skin.StartRow();

			try
			{ 
				// Variables
				int counter = 0; 

				// counter tracks the columns in the current row. The third drive triggers NewRow
				// and resets the counter to 1, so drives lay out two per row: A, B | C, D | E.
				// After the loop, a non-zero counter means at least one drive was shown.
				foreach (DriveData drive in stats.driveData)
				{ 
					// Increment internal counter
					counter++;

					// Close and Open up to two drives per row
					if (counter == 3)
					{ 
						skin.NewRow();
						counter = 1;
					}

					// Generate our chart, 
					// First...set Percent Full
					int oPercentFull = (int)Math.Round((drive.freespace * 100d) / drive.totalspace);

					// Generate our chart, we are reusing the same chart on all of our instances
					// Basically...if the user changes skin, we will have to generate a new chart
					object oURL = QualeLio.HelperClasses.UserCache.cache["chartURLDriveSpace" + drive.letter + "_" + Page.Theme];
					string chartURL = "";

					// Already in the cache, so we will use it!
					if (oURL != null)
					{ 
						chartURL = oURL.ToString();
					}
					else
					{ 
						// Make our internal table
						DataTable dt = new DataTable("data");
						dt.Columns.Add("rank");
						dt.Columns.Add("percent", typeof(int));
						DataRow dr = dt.NewRow();

						// Full first
						dr["rank"] = "full";
						// The "full" slice is 100 minus the free share and the "empty" slice is
						// the free share, so the example above charts 75 and 25.
						dr["percent"] = 100 - oPercentFull; // Fake full amount
						dt.Rows.Add(dr);

						// Empty
						dr = dt.NewRow();
						dr["rank"] = "empty";
						dr["percent"] = oPercentFull;
						dt.Rows.Add(dr);

						// Generate the chart
						chartURL = ChartHelper.GeneratePieChart(ChartHelper.PieChartTemplate.Standard, new Size(75, 75), dt, "rank", "percent", 0, new ChartHelper.SetCustomChartProperties(this.SetSideBarCharts), "jpg");
						
						QualeLio.HelperClasses.UserCache.cache.Insert("chartURLDriveSpace" + drive.letter + "_" + Page.Theme, chartURL, null, DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
					}

					// Show percentage
					string szPercent = string.Format(this.PageString("PercentFull"), (100 - oPercentFull).ToString("N0"));

					// Draw in our box
					skin.AddColumn(string.Format("<img align=\"absmiddle\" src=\"{1}\"><br /><span class=\"DriveLetter\">{0}</span> {2}", drive.letter, chartURL, szPercent), "Center");
				}

				// Close row
				if (counter > 0)
					skin.EndRow();
				else
				{ 
					// When there are no drives, a single message cell takes the place of the
					// charts.
					skin.AddColumn(this.PageString("DriveDataNotAvailable"));
					skin.EndRow();
				}
	
				// Append to our source
				sb.Append(skin.GenerateHTML());
			}
			catch
			{ }
			
		}

		public void BuildCurrentActivity(StringBuilder sb, SystemAdminQuickStats stats)
		{ 
			// Set up our output
			SidebarSkinNewLook skin = new SidebarSkinNewLook(this.PageString("CurrentActivity"));

			// Start row
			skin.StartRow();
			skin.AddColumn(this.PageString("UsersOnline"), "Label");
			// The online user count comes from Global's webmail count rather than from stats.
			skin.AddColumn(Global.UsersInWebMail.ToString(), "RightBold");
			skin.NewRow();
			skin.AddColumn(this.PageString("IMAPThreads"), "Label");
			skin.AddColumn(stats.imapThreads.ToString(), "RightBold");
			skin.NewRow();
			skin.AddColumn(this.PageString("POPThreads"), "Label");
			skin.AddColumn(stats.popThreads.ToString(), "RightBold");
			skin.NewRow();
			skin.AddColumn(this.PageString("POPRetThreads"), "Label");
			skin.AddColumn(stats.popRetThreads.ToString(), "RightBold");
			skin.NewRow();
			skin.AddColumn(this.PageString("SMTPThreads"), "Label");
			skin.AddColumn(stats.smtpThreads.ToString(), "RightBold");
			// The LDAP row appears only when enterprise functionality is available.
			if (QualeLio.HelperClasses.CustomPage.HasEnterpriseFunctionality)
			{
			    skin.NewRow();
                skin.AddColumn(this.PageString("LDAPThreads"), "Label");
                skin.AddColumn(stats.LDAP_Threads.ToString(), "RightBold");
			}
			skin.NewRow();
			skin.AddColumn(this.PageString("RelayThreads"), "Label");
			skin.AddColumn(stats.relayThreads.ToString(), "RightBold");
			skin.NewRow();
			skin.AddColumn(this.PageString("SpoolCount"), "Label");
			skin.AddColumn(stats.spoolSize.ToString(), "RightBold");
			// A value of -1 leaves this row out. Otherwise memory is divided by 1048576 and
			// rounded to whole megabytes, so 52428800 shows "50" followed by the MB resource
			// string.
			if (stats.ProcessMemory != -1)
			{ 
				skin.NewRow();
				skin.AddColumn(this.PageString("ProcessMemory"), "Label");
				skin.AddColumn(Math.Round ( Convert.ToDecimal(stats.ProcessMemory) / 1048576 ).ToString() + " " + ResourceManager.GetGlobalResourceString("@MB"), "RightBold");
			}

			// The CPU row is likewise omitted at -1 and otherwise shows the raw value.
			if (stats.CPU != -1)
			{ 
				skin.NewRow();
				skin.AddColumn(this.PageString("CPU"), "Label");
				skin.AddColumn(stats.CPU.ToString(), "RightBold");
			}
			skin.EndRow();

			// Output
			sb.Append(skin.GenerateHTML());
		}

		public void BuildGeneralData(StringBuilder sb, SystemAdminQuickStats stats)
		{ 
			// Start Row
			SidebarSkinNewLook skin = new SidebarSkinNewLook(this.PageString("GeneralData"));
			skin.StartRow();
			skin.AddColumn(this.PageString("Sites"), "Label");
			skin.AddColumn(stats.totalSites.ToString(), "RightBold");
			skin.NewRow();
			// This label uses a global resource string, unlike the PageString labels around it.
			skin.AddColumn(this.GlobalString("@Users"), "Label");
			skin.AddColumn(stats.totalUsers.ToString(), "RightBold");
			skin.EndRow();

			// Output
			sb.Append(skin.GenerateHTML());
		}

		/// <summary>
		/// Counts notices by level and tracks the highest level by its integer value, and outputs
		/// the box only when that level is above None. Warning-level notices are counted in infos
		/// and Information-level ones in notices1, shown as Warnings and Notices. Two warnings and
		/// one error therefore show Errors 1 and Warnings 2, and each count row appears only when
		/// it is non-zero.
		/// </summary>
		public void BuildNotification(StringBuilder sb)
		{ 
			// Get our notifications for the lightning report
			Notification[] notices = Notification.GetAll();

			// Variables
			Notification.WarningLevel level = Notification.WarningLevel.None;
			int infos = 0;
			int notices1 = 0;
			int errors = 0;

			// Loop through our notifications
			foreach (Notification notice in notices)
			{ 
				// Get our counts
				// Errors
				if (notice.Level == Notification.WarningLevel.Error)
					errors += 1;
				// Warning
				else if (notice.Level == Notification.WarningLevel.Warning)
					infos += 1;
				// Info
				else if (notice.Level == Notification.WarningLevel.Information)
					notices1 += 1;

				// Set our warning level
				if ((int)notice.Level > (int)level)
					level = notice.Level;
			}

			// Notice Pane
			// Only output notifications if we have them
			if (level != Notification.WarningLevel.None)
			{ 
				SidebarSkinNewLook skin = new SidebarSkinNewLook(this.PageString("Notifications"));
				skin.StartRow();
					
				// Errors
				if (errors > 0)
				{ 
					skin.NewRow();
					skin.AddColumn(this.PageString("Errors"), "Label");
					skin.AddColumn(errors.ToString(), "RightBold");	
				}

				// Warnings
				if (infos > 0)
				{ 
					skin.NewRow();
					skin.AddColumn(this.PageString("Warnings"), "Label");
					skin.AddColumn(infos.ToString(), "RightBold");	
				}

				// Notices
				if (notices1 > 0)
				{ 
					skin.NewRow();
					skin.AddColumn(this.PageString("Notices"), "Label");
					skin.AddColumn(notices1.ToString(), "RightBold");	
				}

				// Set our link to see all
                skin.NewRow();
                // The closing row links to the notifications admin page under the virtual
                // application path.
                skin.AddColumn(string.Format("<a href=\"{0}\">{1}</a>", EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmNotifications.aspx", this.PageString("ClickToRead")), 2, "Center"); 
				skin.EndRow();
				sb.Append(skin.GenerateHTML());
			}
		}

		/// <summary>
		/// Styles each drive pie with a white background, no labels or shadow and soft lighting.
		/// The first data point, the full slice, is filled light blue and the second, the empty
		/// slice, white, matching the row order built in BuildHardDriveUsage.
		/// </summary>
		public void SetSideBarCharts(Nevron.Chart.WebForm.NChartControl chartcontrol, Nevron.Chart.NChart chart)  
		{ 
			// Colors
			Color controlBackgroundColor = Color.White;
			Color EmptyColor = Color.LightBlue;
			Color FullColor = Color.White;

			System.Drawing.Color CBC = controlBackgroundColor; 

			chartcontrol.BackColor = CBC;
			chartcontrol.BackgroundStyle.FillStyle = new NColorFillStyle( CBC );  

			NPieSeries series = (NPieSeries)chart.Series[0]; 
			series.LabelMode = PieLabelMode.None; 
			series.DataLabelStyle.Visible = false; 
 
			chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Soft); 
			series.FillStyles.Add(0, new NColorFillStyle(EmptyColor) );  
			series.FillStyles.Add(1, new NColorFillStyle(FullColor)  );  
 
			series.ShadowStyle.Type = ShadowType.None;  
		}

		#endregion
	}
}
