/*
 * Lists synchronization products the user can download. On first load, Page_Load asks the remote
 * ProductInfo web service for products matching the licence edition, application version and
 * licence key. It builds a three-column DataTable of name, download link and more-info link and
 * binds it to ProductsGrid. ParseProductVariables pulls the two link URLs out of each product's
 * key=value variables. Any exception along the way shows a single connection error message
 * instead.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Standards;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
	/// <summary>
	/// frmSyncTool - A class that queries for any new synchronization products that are available.
	/// </summary>
	public class frmSyncTool : HelperClasses.CustomPage
	{
		/// <summary>
		/// Raises the <see cref="Page.Init"/> event
		/// </summary>
		/// <param name="e">The event data</param>
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// Queries the product information web service for any sync products to be downloaded by the user.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				try
				{
					Globalizedlabel11.Text = String.Format(PageString("Blurb"), ApplicationFriendlyName);
					QualeLio.ProductInfo.ProductInfo masterInfo = new QualeLio.ProductInfo.ProductInfo();
					masterInfo.Url = "http://www.vendor.example/billing/services/ProductInfo.asmx";
					string licenseKey = HelperClasses.Licensing.Licensing.CurrentLicenseKey;
					string edition = "";

					// Free keys report FREE. Otherwise Enterprise maps to ENT and Professional to
					// PRO, and any other functionality leaves the edition empty.
					if (HelperClasses.Licensing.Licensing.IsFreeKey(licenseKey))
						edition = "FREE";
					else
					{
						switch (HelperClasses.Licensing.Licensing.Functionality)
						{
							case HelperClasses.Licensing.FunctionalityKeyType.Enterprise:
								edition = "ENT";
								break;
							case HelperClasses.Licensing.FunctionalityKeyType.Professional:
								edition = "PRO";
								break;
						}
					}

					string version = HelperClasses.CustomPage.ApplicationFullVersion;
					// Filters are sent as name=value strings, such as "sm.edition=PRO".
					string[] filters = {"sm.edition=" + edition, "sm.version=" + version, "sm.licenseKey=" + licenseKey};
					DataTable dt = new DataTable();
					dt.Columns.Add("Name");
					dt.Columns.Add("DownloadLink");
					dt.Columns.Add("MoreInfoLink");

					QualeLio.ProductInfo.MasterProductInfoEx[] products = masterInfo.GetZallaLioSyncProductsEx(filters);
					foreach (QualeLio.ProductInfo.MasterProductInfoEx prod in products)
					{
						// Links stay "#" when the product lists no matching variable.
						string downloadLink = "#";
						string moreInfoLink = "#";
						string[] prodVars = prod.Variables;
						ParseProductVariables(prodVars, ref downloadLink, ref moreInfoLink);

						// URLs are attribute-encoded before going into the anchors. The more-info
						// link opens in a window named moreInfoWindow.
						string downloadHyperLink = String.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(downloadLink), PageString("Download"));
						string moreInfoHyperLink = String.Format("<a href=\"{0}\" target=\"moreInfoWindow\">{1}</a>", HttpUtility.HtmlAttributeEncode(moreInfoLink), PageString("MoreInfo"));
						DataRow nr = dt.NewRow();
						nr["Name"] = prod.ProductName;
						nr["DownloadLink"] = downloadHyperLink;
						nr["MoreInfoLink"] = moreInfoHyperLink;
						dt.Rows.Add(nr);						
					}

					ProductsGrid.Columns[0].HeaderText = PageString("ProductHeader");
					ProductsGrid.Columns[1].HeaderText = PageString("LinksHeader");
					ProductsGrid.Columns[2].HeaderText = "";

					ProductsGrid.DataSource = dt;
					ProductsGrid.DataBind();
				}
				catch
				{
					ResultFailure = PageString("Error_UnableToConnectToWebService");
				}
			}
			

		}
		
		/// <summary>
		/// Searches the provided collection of key=value pairs and parses out download and moreInfo values.
		/// </summary>
		/// <param name="prodVars"></param>
		/// <param name="downloadLink"></param>
		/// <param name="moreInfoLink"></param>
		private void ParseProductVariables(string[] prodVars, ref string downloadLink, ref string moreInfoLink)
		{
			foreach (string var in prodVars)
			{
				// Splits at the first '=', so values may themselves contain '='. The key is
				// lower-cased, so matching ignores case, and a later duplicate key overwrites an
				// earlier one. An entry without '=' makes Substring throw, which the catch in
				// Page_Load reports as the connection error.
				int index = var.IndexOf("=");
				string key = var.Substring(0, index).ToLowerInvariant();
				string val = var.Substring(index + 1);
				switch (key)
				{
					case "download.url":
						downloadLink = val;
						break;
					case "moreinfo.url":
						moreInfoLink = val;
						break;
				}
			}
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// Designer Variables
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTable DetailsTable;
		protected EvbeDex.Web.Controls.HoverGrid ProductsGrid;
		protected System.Web.UI.HtmlControls.HtmlTable Table1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdProducts;
		#endregion

	}
}
