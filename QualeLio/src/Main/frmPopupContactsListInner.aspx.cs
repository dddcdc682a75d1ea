/*
 * Renders a popup grid of contacts for picking email addresses and hands the picked ones back to
 * the window that opened it. The query string's type picks the source address book, which
 * ContactList builds once per request. GetInfo flattens that book into a two-column DataTable,
 * which GetAndBindData sorts by the ViewState-held SortString and binds. Header clicks flip the
 * sort and rebind. Submitting, by the button or by a postback carrying doit=true, reads the
 * checked rows and writes a script that passes their addresses to the opener and closes the
 * window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Contacts;

using EvbeDex.Common;
using EvbeDex.Web;

namespace QualeLio.Main
{
	/// <summary>
	/// Summary description for frmPopupContactsListInner.
	/// </summary>
	public class frmPopupContactsListInner : QualeLio.HelperClasses.CustomPage
	{ 
		#region Designer Generated Code

		protected System.Web.UI.HtmlControls.HtmlForm frmContactList;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
		protected System.Web.UI.WebControls.LinkButton btnSubmit;

		/// <summary>
		/// Wires the sort, submit and load handlers before base initialization, so they are
		/// attached for the rest of the page lifecycle.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			this.HoverGridResults.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.HoverGridResults_SortCommand);
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		#endregion

		#region Helper Properties

		private AddressBook contactList;
		/// <summary>
		/// Built lazily and then held in contactList, so the query string is read at most once per
		/// request. A missing type counts as "0", and any unrecognized value also falls back to the
		/// user's own book; for example type=3 with a friendlyName loads a shared book.
		/// </summary>
		private AddressBook ContactList
		{ 
			get
			{ 
				if (this.contactList == null)
				{ 
					string type = Request.QueryString["type"];
					if (type == null)
					{ 
						type = "0";
					}

					switch (type.Trim().ToLowerInvariant())
					{ 
						case "0":  // Personal Address Book
							this.contactList = Global.GetUserAddressBook();
							break;

						case "1":  // Personal Contacts by Category
							string category = Request.QueryString["category"];
							this.contactList = this.GetUserContactsMatchingCategory(category);
							break;

						case "2": // Global Address Book
							this.contactList = this.GetGlobalContactList();
							break;

						case "3": // Shared Address Book
							string friendlyName = Request.QueryString["friendlyName"];
							this.contactList = this.GetSharedContactList(friendlyName);
							break;

						default: // Personal Address Book
							this.contactList = Global.GetUserAddressBook();
							break;
					}
				}
				return this.contactList;
			}
		}

		/// <summary>
		/// Builds a fresh in-memory book holding only the contacts that have at least one category
		/// equal to the requested one, after both sides are trimmed and lowercased, so " Work "
		/// matches "work".
		/// </summary>
		private AddressBook GetUserContactsMatchingCategory(string category)
		{ 
			AddressBook fullAB = Global.GetUserAddressBook();
			AddressBook newAB = new AddressBook(Global.CurrentUser.userName, true);
			string lowerCaseCategory = category.Trim().ToLowerInvariant();
			EvbeDex.ZallaLio.Remoting.ContactData[] allContacts = fullAB.GetContacts();

			foreach (EvbeDex.ZallaLio.Remoting.ContactData contact in allContacts)
			{ 
				if (contact.categories.Length > 0 && this.ContactMatchesCategory(contact, lowerCaseCategory))
				{ 
					newAB.AddContact(contact);
				}
			}

			return newAB;
		}

		private bool ContactMatchesCategory(EvbeDex.ZallaLio.Remoting.ContactData contact, string category)
		{ 
			foreach (string cat in contact.categories)
			{ 
				if (cat.Trim().ToLowerInvariant() == category)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Looks through the user's share connectors for an address-book share whose trimmed
		/// friendly name matches case-insensitively, then loads that owner's book, forming the
		/// owner address with the current user's domain. Any exception is swallowed, and when
		/// nothing was loaded the user's own book is returned instead.
		/// </summary>
		private AddressBook GetSharedContactList(string friendlyName)
		{ 
			AddressBook contacts = null;

			try
			{ 
				string lowerCaseFriendlyName = friendlyName.Trim().ToLowerInvariant();

				EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] shares = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				foreach (EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData share in shares)
				{ 
					if (share.ShareType == EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.AddressBook && share.FriendlyName.Trim().ToLowerInvariant() == lowerCaseFriendlyName)
					{ 
						// found the folder to load
						string folderOwner = share.OwnerUsername + "@" + Global.CurrentUser.domain;
						contacts = AddressBook.LoadUserAB(folderOwner);

						break;
					}
				}
			}
			catch
			{ }

			if (contacts == null)
			{ 
				contacts = Global.GetUserAddressBook();
			}

			return contacts;
		}

		/// <summary>
		/// Copies each global address list user not flagged HideFromLdap into a new in-memory book,
		/// keeping only the display name and email.
		/// </summary>
		private AddressBook GetGlobalContactList()
		{ 
			AddressBook contacts = new AddressBook(Global.CurrentUser.userName, true);

			EvbeDex.ZallaLio.Remoting.DataClasses.GALCache cache = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);

			foreach (EvbeDex.ZallaLio.Remoting.DataClasses.GALUser user in cache.RawUserList)
			{ 
				if (!user.HideFromLdap)
				{ 
					// add the user to the contact list
					EvbeDex.ZallaLio.Remoting.ContactData contact = new EvbeDex.ZallaLio.Remoting.ContactData();
					contact.DisplayAs = user.DisplayAs;
					contact.email = user.email;
					contacts.AddContact(contact);
				}
			}

			return contacts;
		}

		#endregion

		#region Sidebar which handles some UI

		public frmPopupContactsListInner()
		{
            this.SkinPart = "Plain";
		}

		public void SetLinks()
		{
			// Column 0's header becomes a select-all checkbox that calls the client-side
			// SetChecked; columns 1 and 2 hold name and email.
			this.btnSubmit.Text = ResourceManager.GetGlobalResourceString("@OK");

			// set the table gridheaders		
			this.HoverGridResults.Columns[0].HeaderText = "<input type=\"checkbox\" id=\"allbox\" name=\"allbox\" onclick=\"SetChecked(this.checked, allbox)\">";
			this.HoverGridResults.Columns[1].HeaderText = GlobalString("@DisplayName");
			this.HoverGridResults.Columns[2].HeaderText = GlobalString("@EmailAddress");
		}

		private void GetAndBindData()
		{ 
			DataTable data = this.GetInfo();
			int maxRows = data.Rows.Count;
			DataView dv = data.DefaultView;
			dv.Sort = this.SortString;
			this.HoverGridResults.DataSource = dv;
			// The footer shows the total row count through the @RowCounter format string, and
			// sorting does not change it.
			this.HoverGridResults.Columns[1].FooterText = string.Format(ResourceManager.GetGlobalResourceString("@RowCounter"), maxRows);
		
			this.HoverGridResults.DataBind();
		}

		/// <summary>
		/// Each contact becomes a row with fullName and email columns, and these are the columns
		/// that SortString values name.
		/// </summary>
		private DataTable GetInfo()
		{ 
			EvbeDex.ZallaLio.Remoting.ContactData[] contacts = ContactList.GetContacts();

			DataTable data = new DataTable("data");

			data.Columns.Add("fullName");
			data.Columns.Add("email");
			
			foreach (EvbeDex.ZallaLio.Remoting.ContactData contact in contacts)
			{ 
				DataRow row = data.NewRow();

				row["fullName"] = contact.DisplayAs;
				row["email"] = contact.email;

				data.Rows.Add(row);
			}

			return data;
		}

		#endregion

		#region Middle: HoverGridResults events

		private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			this.SortString = e.SortExpression;
			GetAndBindData();
		}
		#endregion
		/// <summary>
		/// Kept in ViewState so the sort survives postbacks, with "fullname" as the default.
		/// Setting the current column again appends " desc", otherwise the new column sorts
		/// ascending. From "fullname", setting "fullName" gives "fullname desc", and setting it
		/// once more gives "fullname", because "fullname desc" no longer equals it.
		/// </summary>
		private string SortString
		{
			get
			{
				object sortString = this.ViewState["___sortstring"];
				if (sortString != null)
					return (string)sortString;

				return "fullname";
			}
			set
			{
				if (this.SortString.ToLowerInvariant() == value.ToLowerInvariant())
					this.ViewState["___sortstring"] = value.ToLowerInvariant() + " desc";
				else
					this.ViewState["___sortstring"] = value.ToLowerInvariant();
			}
		}

		#region Bottom: Submit, Clear events
		// Private
		private void btnSubmit_Click(object sender, System.EventArgs e)
		{ 
			// Local Declarations
			string script = "<script language=javascript>top.opener.UpdateContactPopupTarget('{0}'); window.parent.close();</script>";
			StringBuilder sb = new StringBuilder();
			bool valid = false;

			foreach (DataGridItem item in this.HoverGridResults.Items)
			{
				if (((System.Web.UI.WebControls.CheckBox)(item.Cells[0].Controls[0])).Checked)
				{ 
					valid = true;

					if (sb.Length > 0)
					{ 
						sb.Append("; ");
					}
					sb.AppendFormat("{0}", item.Cells[2].Text);
				}
			}
			
			if (valid)
			{ 
				// The joined list is escaped before it is placed inside the single-quoted script
				// argument.
				Response.Write(script.Replace("{0}", EncodeJsString(sb.ToString())));
			}
			else
			{
				Response.Write("<script language=javascript>window.parent.close();</script>");
			}
		}

		#endregion

		#region Helper Functions

		private static string EncodeJsString(string value)
		{
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == '@' || c == '.' || c == '-' || c == '_' || c == ';' || c == ',')
					sb.Append(c);
				else
					sb.AppendFormat("\\u{0:x4}", (int)c);
			}
			return sb.ToString();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{ 
				SetLinks();
				GetAndBindData();
			}
			else
			{ 
				// A postback carrying doit=true runs the submit path directly; other postbacks
				// leave the work to the sort or button events.
				if (Request["doit"] == "true")
				{ 
					this.btnSubmit_Click(this, System.EventArgs.Empty);
				}
			}
		}
		#endregion
	}
}
