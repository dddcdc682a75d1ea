/*
 * Sends a reminder message to one of four audiences: all users, one domain, all domain admins or
 * one user. The dropdown's value decides whether the address row is shown and which label it
 * carries. The send handler checks the required fields, then passes the value, address, subject
 * and body to the remote wrapper as the current admin.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
	public class frmSendReminder : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSend;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.DropDownList ddTo;
		protected System.Web.UI.HtmlControls.HtmlTableRow trTo;
		protected EvbeDex.Web.Controls.GlobalizedLabel GL4;
		protected System.Web.UI.WebControls.TextBox txtTo;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox txtSubject;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox txtBody;

		protected override void OnInit(EventArgs e)
		{
			ddTo.SelectedIndexChanged += new System.EventHandler(this.ddTo_SelectedIndexChanged);
			btnSend.Click += new System.EventHandler(this.btnSend_Click);
			base.OnInit(e);
		}
		
		private void btnSend_Click(Object sender, EventArgs e)
		{	
			// The checks run in order and stop at the first empty field. The address is required
			// only for "email" and "domain"; after it come the subject and then the body.
			if(ddTo.SelectedValue == "email" && string.IsNullOrEmpty(txtTo.Text))
			{
				SetFieldValidationFailure(GlobalString("@EmailAddress"), EvbeDex.Web.ValidationFailureType.Empty);
				return;
			}

			if(ddTo.SelectedValue == "domain" && string.IsNullOrEmpty(txtTo.Text))
			{
				SetFieldValidationFailure(GlobalString("@DomainName"), EvbeDex.Web.ValidationFailureType.Empty);
				return;
			}

			if(string.IsNullOrEmpty(txtSubject.Text))
			{
				SetFieldValidationFailure(GlobalString("@Subject"), EvbeDex.Web.ValidationFailureType.Empty);
				return;
			}
			
			if(string.IsNullOrEmpty(txtBody.Text))
			{
				SetFieldValidationFailure(GlobalString("@Message"), EvbeDex.Web.ValidationFailureType.Empty);
				return;
			}

			// For "allusers" and "alldomainadmins", txtTo.Text is still passed along as it is,
			// though nothing above checks it for those targets.
			RemoteWrapper.SendReminder(Global.CurrentAdmin, ddTo.SelectedValue, txtTo.Text, txtSubject.Text, txtBody.Text);
            ResultSuccess = PageString("SentReminders");
		}

		private void ddTo_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if(ddTo.SelectedValue == "email" || ddTo.SelectedValue == "domain")
				trTo.Visible = true;
			else
				trTo.Visible = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Any value other than "email", including the two targets that need no address, labels
			// the row as a domain name.
			if(ddTo.SelectedValue == "email")
				GL4.ResourceIDGlobal = "@EmailAddress";
			else
				GL4.ResourceIDGlobal = "@DomainName";
			base.OnPreRender(e);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Items are added only on the first load, and "allusers", as the first item, is the
			// default selection.
			if(!IsPostBack)
			{
				ddTo.Items.Add(new ListItem(GlobalString("@AllUsers"),"allusers"));
				ddTo.Items.Add(new ListItem(GlobalString("@SpecificDomain"),"domain"));
				ddTo.Items.Add(new ListItem(GlobalString("@AllDomainAdmins"),"alldomainadmins"));
				ddTo.Items.Add(new ListItem(GlobalString("@SpecificUser"),"email"));
			}
		}
	}
}
