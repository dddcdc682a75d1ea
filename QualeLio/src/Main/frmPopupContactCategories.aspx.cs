/*
 * Lets the current user view and edit their own list of categories in a popup. On the first
 * request the list is fetched through RemoteWrapper and shown in one text box, joined with ", ".
 * On OK the box text is split on newlines and commas, trimmed and stripped of empty entries, then
 * saved back through RemoteWrapper. After saving, a script is written into a label that closes the
 * popup window, first telling the parent to reload when its current section matches a given name.
 */
namespace QualeLio.Main
{
	using System;
	using System.Web;
	using System.Web.UI.HtmlControls;

	using EvbeDex.ZallaLio.Remoting;
	using System.Text;


	public class frmPopupContactCategories : QualeLio.HelperClasses.CustomPage
	{
        #region Web Controls

        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon OKImageButton;
		protected System.Web.UI.WebControls.Label lblScript;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox txtCategories;

		#endregion
        
        #region Initialization Code
		
		/// <summary>
		/// Both handlers are attached before base.OnInit, so they are in place before the page
		/// raises Load and the button's postback event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			OKImageButton.Click += new EventHandler(OKImageButton_Click);
			this.Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		#endregion						

		#region Load Logic

		private void Page_Load(object sender, EventArgs e)
		{
			this.PopupStyle = PopupType.DataEntry;

			// Only on the first request: Page_Load runs before the click handler, so reloading on
			// a postback would overwrite the edited text before GetCategories reads it.
			if (!IsPostBack)
			{
				LoadUsersCategories();	
			}
			
		}

		private void LoadUsersCategories()
		{					
			string[] categories = HelperClasses.RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

			StringBuilder sb = new StringBuilder();
			// A separator goes before every item but the first, so {"Work","Home"} becomes "Work,
			// Home"; an empty array leaves the box empty.
			for (int i=0; i<categories.Length; i++)
			{
				if (i>0)
					sb.Append(", ");
				sb.Append(categories[i]);
			}

			txtCategories.Text = sb.ToString(); 
		}

		#endregion

		#region General Methods

		private void OKImageButton_Click(object sender, EventArgs e)
		{
			string[] categories = GetCategories();

			HelperClasses.RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, categories);			
			// close window					
			lblScript.Text = "<script language=javascript> \r\n                var oWindow = null;\r\n                if (window.radWindow) oWindow = window.radWindow; //Will work in Moz in all cases, including clasic dialog\r\n                else if (window.frameElement.radWindow) oWindow = window.frameElement.radWindow;//IE (and Moz az well)\r\n\r\n                if (parent.currentSection == 'UserCollaboration')\r\n                {\r\n                    parent.UpdateSection('reload');\r\n                    oWindow.Close();\r\n                }\r\n                else\r\n                {\r\n                    oWindow.Close();\r\n                }   \r\n                </script>";


		}						

		private string[] GetCategories()
		{
			// Removing carriage returns leaves "\n" as the only line separator, so Windows line
			// breaks split the same way as plain newlines.
			string s = txtCategories.Text.Replace("\r","");
			
			System.Collections.ArrayList al = new System.Collections.ArrayList();
			// Example: "Work,\r\n Home ,," becomes "Work,\n Home ,,", splits into "Work", "", "
			// Home ", "", "" and keeps only "Work" and "Home"; duplicates are not removed.
			string[] values = s.Split(new char[]{'\n', ','});
			for (int i=0; i<values.Length; i++)
			{
				values[i] = values[i].Trim();
				if (values[i].Length > 0)
				{
					al.Add(values[i]);
				}
			}

			return (string[])al.ToArray(typeof(string));
		}
		#endregion
	}
}
