/*
 * Lists the domain aliases known to the current user in the results grid, optionally narrowed by
 * the "search" query string. Page_Load localizes two column headers and hands the search term to
 * LoadData. LoadData builds a DataTable with an icon, edit and delete links, the alias name and
 * its target domain for each alias, then binds it to the grid.
 */
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio.SystemAdmin.Reports {
	public class frmDomainAliasReport : HelperClasses.CustomPage {
        protected QualeLio.UserControls.SkinTextImageButton GetReportButton;
        protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
        
        protected override void OnInit(EventArgs e) {
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }

		private void Page_Load(object sender, System.EventArgs e) { 
			HoverGridResults.Columns[1].HeaderText = PageString("DomainAliasName");
            HoverGridResults.Columns[2].HeaderText = PageString("PointsTo");

			string alias = Request.QueryString["search"];
			LoadData(alias);
		}

		public void LoadData(string alias) {
            // Trimming and lowercasing the term once makes the filter below a case-insensitive
            // substring match, for example "  Mail " becomes "mail" and matches "MyMail.com"; a
            // missing parameter becomes empty, which keeps every alias.
            if (alias != null)
				alias = alias.Trim().ToLowerInvariant();
			else
				alias = String.Empty;
            DomainAliasData[] das = HelperClasses.RemoteWrapper.GetDomainAliases(Global.CurrentUser);
            System.Data.DataTable dt = new DataTable();
			dt.Columns.Add("img");
			dt.Columns.Add("editURL");
			dt.Columns.Add("deleteURL");
			dt.Columns.Add("name");
			dt.Columns.Add("domainname");
            
            foreach (DomainAliasData da in das) {
				// Skips an alias only when a filter is given and the lowercased alias name does
				// not contain it.
				if(alias.Length  > 0 && da.Name.ToLowerInvariant().IndexOf(alias) < 0)
					continue;
				DataRow r = dt.NewRow();
				r["img"] = SkinImages + "Misc/Alias.gif";
				r["name"] = da.Name;
				r["domainname"] = da.DomainName;
                // The edit link goes through domain impersonation so the alias page opens for the
                // domain the alias points to; both names are URL-encoded before being put in the
                // query strings.
                r["editURL"] = string.Format("../frmDomains.aspx?ImpersonateDomain={0}&page=domainadmin/frmDomainAliases.aspx", HttpUtility.UrlEncode(da.DomainName));
				r["deleteURL"] = "frmDomainAliases.aspx?del=" + HttpUtility.UrlEncode(da.Name);

                dt.Rows.Add(r);
			}

            HoverGridResults.DataSource = dt;
			HoverGridResults.DataBind();
		}
	}
}
