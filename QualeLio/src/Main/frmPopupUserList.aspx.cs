/*
 * A popup that lists the users of the signed-in user's domain, with a checkbox on each row. On OK
 * it writes the checked user names back into the opening window's field as a line-separated string
 * through injected script, then closes. Rows whose names already appear in a hidden field are
 * pre-checked on first load. The sort column is kept in view state and flips to descending when
 * the same column is chosen twice.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using System.Text;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using System.Web.Services;
using QualeLio;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Licensing;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
	public class frmPopupUserList : CustomPage
	{
		protected ButtonBarIcon CancelTextImageButton;
		protected ButtonBarIcon OKImageButton;
		protected HiddenField txtContents;
		protected UpdatePanel UP1;
		protected HyperGrid HyperGrid1;
		protected LinkButton btnSubmit;
		protected Label InjectScript;

		#region Page Load/Component Designer Generated Code
		
		protected override void OnInit(EventArgs e)
		{
			Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
			//register the clientside call to load the contents, since the top ones don't work with the way its loaded
			InjectScript.Text = "<script language=javascript>LoadContents();</script>";
		}
		
		#endregion
		
		#region Page Load
		private void Page_Load(object sender, System.EventArgs e)
		{	
			Title = GlobalString("@Users");
			PopupStyle = PopupType.DataEntry;

			// Handlers are not kept across requests, so the OK icon is wired to the submit handler
			// on every load.
			OKImageButton.Click += new EventHandler(btnSubmit_Click);

			if (!IsPostBack)
			{
				SetLinks();
				GetAndBindData();
			}
		}

		public void SetLinks()
		{
			btnSubmit.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@OK");
			// The checkbox column is keyed on email, so CheckedRows holds user names.
			HyperGrid1.Columns.Add(new HGCheckBoxColumn("email"));
			HyperGrid1.Columns.Add(new HGDataColumn("fullName", GlobalString("@DisplayName")));
			HyperGrid1.Columns.Add(new HGDataColumn("email", GlobalString("@Username")));

		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			SetLinks();
			GetAndBindData();
		}


		#endregion

		#region Retrieve Info
		private void GetAndBindData()
		{
			//get the data 
			DataTable data = GetInfo();
		
			int i;

			//check all the values that need to be set
			if (!IsPostBack)
			{
				// A row is pre-checked when its user name occurs anywhere in the hidden field's
				// text.
				for (i = 0; i < data.Rows.Count; i++)
				{
					//if its on the list, check them
					if (txtContents.Value.Contains(data.Rows[i]["email"].ToString()))
						HyperGrid1.CheckedRows.Add(data.Rows[i]["email"].ToString());
				}
			}

			//bind the data
			DataView dv = data.DefaultView;
			// The sort comes from view state and defaults to fullname.
			dv.Sort = SortString;
			HyperGrid1.DataSource = dv;
			HyperGrid1.DataBind();
		}

		private DataTable GetInfo()
		{
			// Get list of users
			EvbeDex.ZallaLio.Remoting.UserData[] users = 
				RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);

			// Create a data table to put data into for the results grid
			DataTable data = new DataTable("data");
			data.Columns.Add("fullName");
			data.Columns.Add("email");

			// Fill data table with users
			foreach (EvbeDex.ZallaLio.Remoting.UserData user in users)
			{
				DataRow dr = data.NewRow();
				dr["fullName"] = user.fullName;
				// The email column holds the account's userName.
				dr["email"] = user.userName;

				data.Rows.Add(dr);
			}

			return data;
		}
		#endregion

		#region data grid event handlers

		private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			SortString = e.SortExpression;
			GetAndBindData();
		}


		#endregion

		#region events
		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			//declare variables
			StringBuilder completedRecips = new StringBuilder();
			// This stays false when nothing is checked. In that case no script is injected and the
			// popup stays open.
			bool one = false;
			
			//build the string that will go back to the main window
			foreach (string recip in HyperGrid1.CheckedRows)
			{
				one = true;
				// The C# text here is backslash-r-backslash-n. The JavaScript string literal turns
				// that into a real line break between names.
				if (completedRecips.Length > 0)
					completedRecips.Append("\\r\\n");
				
				// Each name is escaped so it fits inside the double-quoted JavaScript string built
				// below.
				completedRecips.AppendFormat("{0}", EncodeJsString(recip));
			}
			
			//inject the script on it's way out, if its not a duplicate element too
			if (one)
			{
				string script = "<script language=javascript>GetRadWindow().element.value = \"" + completedRecips.ToString() + "\"; ClosePopup();</script>";
				InjectScript.Text = script;
			}

			//rebind the data - this way anything not on the box still shows as checked, just no longer added to the output
			SetLinks();
			GetAndBindData();
		}

		private static string EncodeJsString(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char ch in s)
			{
				if (ch < 0x20 || ch == '"' || ch == '\'' || ch == '\\' || ch == '<' || ch == '>' || ch == '&' || ch == '\u2028' || ch == '\u2029')
					sb.AppendFormat("\\u{0:x4}", (int)ch);
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}
		#endregion

		#region Properties
		private string SortString
		{
			get
			{
				object o = ViewState["___sortstring"];
				if (o != null)
					return (string) o;
				else
					return "fullname";
			}
			set
			{
				// Choosing the current column again appends " desc". With "fullname" stored,
				// setting "fullName" stores "fullname desc"; setting it once more compares unequal
				// and restores "fullname". Values are always stored lower-cased.
				if (SortString.ToLowerInvariant() == value.ToLowerInvariant())
					ViewState["___sortstring"] = value.ToLowerInvariant() + " desc";
				else
					ViewState["___sortstring"] = value.ToLowerInvariant();
			}
		}
		#endregion
	}
}
