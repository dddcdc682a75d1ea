/*
 * Renders the header and layout for a message preview. Content pages fill the three label
 * dictionaries and the NotAPreview and ShowGap flags before PreRender. OnLoad hides the header
 * panel for popup requests when the user's popupNewMessage setting is on. OnPreRender then shows
 * or hides rows according to which placeholders received controls. It also calls GenerateTables,
 * which writes the dictionaries as HTML rows into the FieldData, FullLengthData and AltFieldData
 * literals.
 */
using System;
using Telerik.WebControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web;
using EvbeDex.Web;
using EvbeDex.Common;
using QualeLio;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
using System.Web.UI;
using EvbeDex.Standards;
using EvbeDex.HyperControls;
using System.Collections.Generic;
using System.Collections.Generic;
using EvbeDex.Compression;
using EvbeDex.Common;

namespace EvbeDex.MasterPages.V5
{
	public partial class InnerPreview : CustomMasterPage
	{
		/// <summary>
		/// Indicates that we are NOT in the preview part of the page
		/// </summary>
		public bool NotAPreview = false;
		/// <summary>
		/// ShowGap keeps PreviewGap visible even when NotAPreview is false. Both flags are read
		/// only in OnPreRender, so setting them after that point has no effect.
		/// </summary>
		public bool ShowGap = false;
		/// <summary>
		/// Rows for the full header table. They are written only when HeaderLabels has entries,
		/// because GenerateTables returns before reaching them otherwise.
		/// </summary>
		public Dictionary<string, string> FullHeaderLabels = new Dictionary<string, string>();
		/// <summary>
		/// Keys become label cells and values are appended as-is into field cells. The key
		/// "!scripts" instead becomes a single ReadMailDangerousField cell spanning both columns,
		/// with its label left out.
		/// </summary>
		public Dictionary<string, string> HeaderLabels = new Dictionary<string, string>();
		/// <summary>
		/// Rows for the alternate view; each key is written as an inline "Label: " span in front of
		/// its value.
		/// </summary>
		public Dictionary<string, string> AltHeaderLabels = new Dictionary<string, string>();
	
		protected override void OnInit(EventArgs e)
		{

			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Hides the header only on the first request, when the user's popupNewMessage setting
			// is on and the query has popup=true. OnPreRender changes HeaderPanel only when the
			// popup key is absent, so this hiding holds for the rest of the request.
			if (!IsPostBack && UserSettings.popupNewMessage && HttpContext.Current.Request.QueryString["popup"] != null && HttpContext.Current.Request.QueryString["popup"] == "true")
				HeaderPanel.Visible = false;

			base.OnLoad(e);
			EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
			Response.CacheControl = "no-cache";
		}

		public void SetNoMargins()
		{
			if(PTAB != null)
				PTAB.Attributes["class"] = "";
		}

		/// <summary>
		/// Read through UserCache on every access instead of being stored on the page.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.UserMailSettingsData UserSettings
		{
			get
			{
				return QualeLio.HelperClasses.UserCache.GetUsersMailSettings(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
			}
		}

		private bool GenerateTables()
		{
			Page page = this.Page as Page; //make sure we have a "page"..

			// With no HeaderLabels the method returns false and all three literals keep their
			// markup text, so OnPreRender hides the whole Header.
			if (HeaderLabels.Count == 0) //exit if we don't have fields or buttons
				return false;



			#region Generate Left Table
			//start the <table>
			StringBuilder sb = new StringBuilder();
			sb.Append("<table class=\"PreviewHeaderLeft\">");

			foreach (string strLabel in HeaderLabels.Keys)
			{
				if (strLabel == "!scripts")
				{
					sb.Append("<tr>");
					sb.Append("<td class=\"ReadMailDangerousField\" colspan=\"2\">");
					sb.Append(HeaderLabels[strLabel]);
					sb.Append("</td>");
					sb.Append("</tr>");
				}
				else
				{
					sb.Append("<tr>");
					sb.Append("<td class=\"PreviewHeaderLabel\">");
					sb.Append(strLabel);
					sb.Append("</td>");
					sb.Append("<td class=\"PreviewHeaderField\">");
					sb.Append(HeaderLabels[strLabel]);
					sb.Append("</td>");
					sb.Append("</tr>");
				
				}
			}

			sb.Append("</table>");
			FieldData.Text = sb.ToString();
			#endregion

			#region Generate the Full Header Table
			sb = new StringBuilder();
			sb.Append("<table class=\"PreviewHeaderLeft\">");


			foreach (string strLabel in FullHeaderLabels.Keys)
			{
				sb.Append("<tr>");
				sb.Append("<td class=\"PreviewHeaderLabel\">");
				sb.Append(strLabel);
				sb.Append("</td>");
				sb.Append("<td class=\"PreviewHeaderField\">");
				sb.Append(FullHeaderLabels[strLabel]);
				sb.Append("</td>");
				sb.Append("</tr>");
			}

			sb.Append("</table>");
			FullLengthData.Text = sb.ToString();
			#endregion

			#region Generate the Alt/Print Table
			// Unlike the two tables above, the alternate view is written as <tr> rows only, with
			// no enclosing table element.
			sb = new StringBuilder();
			//Alt view
			foreach (string strLabel in AltHeaderLabels.Keys)
			{
				sb.Append("<tr>");
				sb.Append("<td class=\"PreviewHeaderFieldAlt\">");
				sb.Append("<span class=\"PreviewHeaderLabelAlt\">" + strLabel + ": &nbsp;</span>");
				sb.Append(AltHeaderLabels[strLabel]);
				sb.Append("</td>");
				sb.Append("</tr>");
			}
			AltFieldData.Text = sb.ToString();
			#endregion

			return true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			Page page = this.Page as Page; //make sure we have a page

			if (!BrPH.HasControls())
				PreviewButtons.Visible = false;

			trTabStrip.Visible = TPH.HasControls();
			trTabStripBreak.Visible = TPH.HasControls();

			// With any popup value in the query, the visibility chosen in OnLoad is left alone.
			if (HttpContext.Current.Request.QueryString["popup"] == null)
				HeaderPanel.Visible = NotAPreview;

			ButtonRow.Visible = NotAPreview;
			PreviewGap.Visible = (NotAPreview || ShowGap);

			// Runs in PreRender so the dictionaries already hold whatever content pages added
			// during their load and event handlers.
			Header.Visible = GenerateTables();

			//Share Links
			CustomPage pg = this.Page as CustomPage;

			if (pg.ShowShareInfo)
				ShareInfo.Visible = true;
			else
				ShareInfo.Visible = false;

			base.OnPreRender(e);
		}
	}	
}
