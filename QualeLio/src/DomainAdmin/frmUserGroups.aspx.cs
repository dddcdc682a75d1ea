/*
 * Edits, creates or deletes a user group in the current domain, choosing the action from the
 * deletegroup and edit query-string values. On first load the page lists every domain user in a
 * multi-select box. It then either deletes the group and redirects, or preselects the name and
 * members of the group being edited, locking the form for protected groups. Saving collects the
 * selected usernames and either updates the existing group or adds a new one, then returns to the
 * group list.
 */
using System;
using System.Collections.Generic;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;


namespace QualeLio.DomainAdmin
{
	public class frmUserGroup : CustomPage 
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.TextBox groupNameBox;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.ListBox listUsers;

		#region Form setup
		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
            this.Load += new EventHandler(Page_Load);
			
			base.OnInit(e);
		}

		#endregion

		#region Form actions

		private void Page_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@UserGroups");

			// The user list and group data are loaded only on first load; on postback the
			// selections come from the posted form.
			if(IsPostBack == false)
			{
				//Fill users
				UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
				foreach(UserData user in users)
				{
					listUsers.Items.Add(new System.Web.UI.WebControls.ListItem(user.fullName + " (" + user.UserName + ")", user.UserName));
				}

				//If we need to delete, do so
				if(Request.QueryString["deletegroup"] != null && Request.QueryString["deletegroup"] != "")
				{
                    string uid = Request.QueryString["deletegroup"];
                    RemoteWrapper.RemoveUserGroup(Global.CurrentUser, Global.CurrentUser.domain, uid);
					Response.Redirect(GetReturnPath("frmUserGroups.aspx"));
				}

				//If we are editing, fill that data
				
				if(Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
				{
					string id = Request.QueryString["edit"];
                    UserGroup group = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.domain, id);
					if(group == null)
					{
						ResultFailure = "Could not find user group.";
						return;
					}

					// Protected groups are shown read-only, and hiding the save button keeps them
					// from being changed through this page.
					if(group.IsProtected)
					{
						groupNameBox.ReadOnly = true;
						listUsers.Enabled = false;
						groupNameBox.CssClass = "cDisabled";
						listUsers.CssClass = "cDisabled";
						SaveTextImageButton.Visible = false;
					}

					groupNameBox.Text = group.name;
					// Members are matched to list items by exact, case-sensitive username; members
					// not in the domain list stay unselected.
					for(int i = 0; i < group.userNames.Length; i++)
					{
						foreach(System.Web.UI.WebControls.ListItem item in listUsers.Items)
						{
							if(group.userNames[i] == item.Value)
								item.Selected = true;
						}
					}                   
				}				
			}
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
            // An empty name is rejected before anything is sent to the server.
            if (groupNameBox.Text == null || groupNameBox.Text.Length < 1)
			{
				ResultFailure = PageString("EnterAGroupName");
				return;
			}

			//Pull out selected users
			List<string> users = new List<string>();
			foreach(System.Web.UI.WebControls.ListItem item in listUsers.Items)
			{
				if(item.Selected)
					users.Add(item.Value);
			}
            string[] theUsers = users.ToArray();
			
			if(Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
			{
				//This is an edit.
				string id = Request.QueryString["edit"];
                // The group is fetched fresh, so stored fields not on this form keep their values;
                // only the name and member list are replaced.
                UserGroup userGroup = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.domain, id);
                if (userGroup == null)
                {
                    ResultFailure = "Could not find user group.";
                    return;
                }

                //We got the group.. now fix it up..
                userGroup.name = groupNameBox.Text;
                userGroup.userNames = theUsers;

                //update it..
                RemoteWrapper.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.domain, userGroup);
				Response.Redirect("frmUserGroups.aspx");
			}
			else
			{
				//It is a create..
				//Create the group..
                UserGroup newGroup = new UserGroup(Guid.NewGuid().ToString("n"), groupNameBox.Text, theUsers, false);

				//Save group information..
                RemoteWrapper.AddUserGroup(Global.CurrentUser, Global.CurrentUser.domain, newGroup);
				Response.Redirect("frmUserGroups.aspx");
			}
		}
		#endregion
	}
}
