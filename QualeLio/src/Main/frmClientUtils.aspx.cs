/*
 * On first load the page shows a blurb and asks a remote product-information web service which
 * sync products fit this installation. It sends the edition, version and license key, then lists
 * the products in a grid with download and more-info links. ParseProductVariables fills each
 * product's links from its name=value variables. Any exception along this path shows a connection
 * error instead of the grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

using QualeLio;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Licensing;
using QualeLio.ProductInfo;

namespace QualeLio.Main
{
	public class frmClientUtils : CustomPage
	{
		protected GlobalizedLabel Globalizedlabel11;
		protected HyperGrid HyperGrid1;

		#region Page Load/Component Designer Generated Code
		
		protected override void OnInit(EventArgs e)
		{
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		
		#endregion

		#region Events

		#region Page Load
		private void Page_Load(object sender, System.EventArgs e)
		{			
			// This runs only on the first request; postbacks do not call the service again.
			if (!IsPostBack)
			{
				try
				{
					Globalizedlabel11.Text = string.Format(PageString("Blurb"), CustomMailPage.ApplicationFriendlyName);
				
					
					ProductInfo.ProductInfo prodService = new ProductInfo.ProductInfo();
					prodService.Url = "http://www.vendor.example/billing/services/ProductInfo.asmx";

					// Get License Key
					string licenseKey = Licensing.CurrentLicenseKey;

					// Get Edition
					string smEdition = "";
					// A free key is checked first. Otherwise Enterprise maps to ENT and
					// Professional to PRO, and any other functionality leaves the edition empty.
					if (Licensing.IsFreeKey(licenseKey))
						smEdition = "FREE";
					else
					{
						switch (Licensing.Functionality)
						{
							case FunctionalityKeyType.Enterprise:
								smEdition = "ENT";
								break;
							case FunctionalityKeyType.Professional:
								smEdition = "PRO";
								break;
						}
					}

					// Get version
					string smVersion = CustomMailPage.ApplicationFullVersion;

					// These values are passed to the service as name=value strings.
					string[] passVars = new string[] 
					{
						string.Format("sm.edition={0}", smEdition),
						string.Format("sm.version={0}", smVersion),
						string.Format("sm.licenseKey={0}", licenseKey)
					};

					// Check to see if user should even be able to update and what products are available
					DataTable dt = new DataTable();

					dt.Columns.Add("Name");
					dt.Columns.Add("DownloadLink");
					dt.Columns.Add("MoreInfoLink");

					MasterProductInfoEx[] prodInfoEx = prodService.GetZallaLioSyncProductsEx(passVars);
					foreach (MasterProductInfoEx prodInfo in prodInfoEx)
					{
						// "#" remains as the link target when a product supplies no URL.
						string downloadPage = "#";
						string moreInfoPage = "#";
						string[] prodVars = prodInfo.Variables;
						ParseProductVariables(prodVars, ref downloadPage, ref moreInfoPage);

						string downloadLink = string.Format("<a href=\"{0}\">{1}</a>", downloadPage, PageString("Download"));
						string moreInfoLink = string.Format("<a href=\"{0}\" target=\"moreInfoWindow\">{1}</a>", moreInfoPage, PageString("MoreInfo"));
					
						DataRow dr = dt.NewRow();
						dr["Name"] = prodInfo.ProductName;
						dr["DownloadLink"] = downloadLink;
						dr["MoreInfoLink"] = moreInfoLink;

						dt.Rows.Add(dr);
					}

					// The columns are cleared before being added, so binding again does not
					// duplicate them. The two link columns have no header.
					HyperGrid1.Columns.Clear();
					HyperGrid1.AddColumn(new HGDataColumn("Name", PageString("ProductHeader")));
					HyperGrid1.AddColumn(new HGDataColumn("DownloadLink", ""));
					HyperGrid1.AddColumn(new HGDataColumn("MoreInfoLink", ""));

					HyperGrid1.DataSource = dt;
					HyperGrid1.DataBind();
				}
				catch
				{
					// Any exception, from the service call through to the binding, is reported
					// with this message.
					ResultFailure = PageString("Error_UnableToConnectToWebService");
				}
			}
		}
		#endregion

		private void ParseProductVariables(string[] prodVars, ref string downloadLink, ref string moreInfoLink)
		{
			foreach (string var in prodVars)
			{
				// The variable is split at the first '=', so the value may itself contain '='.
				// Names compare case-insensitively, so "Download.URL=..." sets the download link.
				// A later duplicate overrides an earlier one, and unknown names are ignored.
				int idx = var.IndexOf("=");
				string varName = var.Substring(0, idx).ToLowerInvariant();
				string varValue = var.Substring(idx + 1);

				switch (varName)
				{
					case "download.url":
						downloadLink = varValue;
						break;
					case "moreinfo.url":
						moreInfoLink = varValue;
						break;
					default:
						break;
				}
			}
		}

		#endregion
	}
}
