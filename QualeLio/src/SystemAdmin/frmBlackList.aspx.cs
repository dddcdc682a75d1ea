namespace QualeLio.SystemAdmin
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Data;
	using EvbeDex.HyperControls;
	using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;

	/// <summary>
	///  Lists the IP addresses and ranges that are blacklisted for the mail services.
	/// </summary>
	public class frmBlackList : QualeLio.HelperClasses.CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon AddBlackIPImageButton;
		protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

		/// <summary>
		/// Wires up the event handlers.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// The handler is attached before base.OnInit, so it is in place before postback events
			// are raised.
			btnDelete.Click += new EventHandler(btnDelete_Click);
			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			base.Title = GlobalString("@Blacklist");
			// The context menu is rebuilt on every load, postbacks included, while the grid is
			// filled only on the first load.
			HyperContextMenu1.CreateMenu(HyperGrid1, (Telerik.WebControls.RadMenuEventHandler)null, new object[] { btnEdit, btnDelete });
			if (!IsPostBack)
				FillGrid();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			// Each checked row's uid is the address. It is removed from the blacklists of SMTP,
			// POP and IMAP only; greylist entries are left.
			foreach (string item in HyperGrid1.CheckedRows)
			{
				RemoveBlacklist(item, ServerType.Smtp);
				RemoveBlacklist(item, ServerType.Pop);
				RemoveBlacklist(item, ServerType.IMAP);
			}
			FillGrid();
		}

		/// <summary>
		/// Removes an entry of the given type from the IP access list of a service.
		/// </summary>
		/// <param name="itemval">The address of the entry</param>
		/// <param name="st">The service whose list is changed</param>
		/// <param name="dt">The type of entry to remove</param>
		private void RemoveBlackWhitelistItem(string itemval, ServerType st, IPAccessDataType dt)
		{
			IPAccessData[] entries = RemoteWrapper.GetIpAccess(Global.CurrentUser, st);
			ArrayList kept = new ArrayList(entries.Length);
			foreach (IPAccessData entry in entries)
			{
				// Only entries matching both the address (exactly, with case) and the type are
				// dropped, so a whitelist entry for the same address stays.
				if (entry.address != itemval || entry.type != dt)
					kept.Add(entry);
			}

			// only save if something was removed
			if (kept.Count != entries.Length)
			{
				entries = (IPAccessData[])kept.ToArray(typeof(IPAccessData));
				RemoteWrapper.SetIpAccess(Global.CurrentUser, entries, st);
			}
		}

		private void RemoveBlacklist(string itemval, ServerType st)
		{
			RemoveBlackWhitelistItem(itemval, st, IPAccessDataType.BlackList);
		}

		/// <summary>
		/// Gets the list item for an address, adding a new one if there is none yet.
		/// </summary>
		private static BlacklistItem GetListItem(Hashtable items, IPAccessData data)
		{
			BlacklistItem item = (BlacklistItem)items[data.address.Trim()];
			if (item == null)
			{
				item = new BlacklistItem();
				if (data.address.IndexOf('-') != -1)
					item.ItemType = BlacklistItem.ItemTypes.IPRange;
				else
					item.ItemType = BlacklistItem.ItemTypes.IP;
				item.Item = data.address;
				item.Description = data.description;
				items[data.address.Trim()] = item;
			}
			return item;
		}

		/// <summary>
		/// Combines the current entry type with a new entry; a whitelist entry always wins.
		/// </summary>
		private static BlacklistItem.EntryType MergeEntryType(BlacklistItem.EntryType current, IPAccessDataType type)
		{
			if (type == IPAccessDataType.BlackList)
			{
				if (current == BlacklistItem.EntryType.Whitelist)
					return BlacklistItem.EntryType.Whitelist;
				return BlacklistItem.EntryType.Blacklist;
			}
			return BlacklistItem.EntryType.Whitelist;
		}

		/// <summary>
		/// Loads the IP access lists of all services and binds the blacklisted entries to the grid.
		/// </summary>
		public void FillGrid()
		{
			// Greylist is read first, so greylist entries can fix an item's text before the other
			// services.
			Hashtable items = CollectionsUtil.CreateCaseInsensitiveHashtable();
			BlacklistItem item;

			foreach (IPAccessData data in RemoteWrapper.GetIpAccess(Global.CurrentUser, ServerType.GreyList))
			{
				item = GetListItem(items, data);
				item.GreyList = MergeEntryType(item.GreyList, data.type);
			}

			foreach (IPAccessData data in RemoteWrapper.GetIpAccess(Global.CurrentUser, ServerType.Smtp))
			{
				item = GetListItem(items, data);
				item.SMTP = MergeEntryType(item.SMTP, data.type);
			}

			foreach (IPAccessData data in RemoteWrapper.GetIpAccess(Global.CurrentUser, ServerType.Pop))
			{
				item = GetListItem(items, data);
				item.POP = MergeEntryType(item.POP, data.type);
			}

			foreach (IPAccessData data in RemoteWrapper.GetIpAccess(Global.CurrentUser, ServerType.IMAP))
			{
				item = GetListItem(items, data);
				item.IMAP = MergeEntryType(item.IMAP, data.type);
			}

			DataTable table = new DataTable();
			table.Columns.Add("img");
			table.Columns.Add("ItemType");
			table.Columns.Add("Item");
			table.Columns.Add("Description");
			table.Columns.Add("uid");
			table.Columns.Add("SMTP");
			table.Columns.Add("POP");
			table.Columns.Add("IMAP");
			table.Columns.Add("GreyList");
			table.Columns.Add("BypassSMTP");
			table.Columns.Add("editURL");
			table.Columns.Add("deleteURL");
			table.Columns.Add("deleteLink");

			HyperGrid1.Columns.Clear();
			HGUrlColumn editColumn = new HGUrlColumn("editURL");
			HyperGrid1.Columns.Add(editColumn);
			HyperGrid1.Columns.Add(new HGCheckBoxColumn("uid"));
			HyperGrid1.Columns.Add(new HGDataColumn("Item", GlobalString("@IPs")));
			HGDataColumn column = new HGDataColumn("SMTP", GlobalString("@SMTP"));
			column.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
			HyperGrid1.Columns.Add(column);
			column = new HGDataColumn("POP", GlobalString("@POP"));
			column.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
			HyperGrid1.Columns.Add(column);
			column = new HGDataColumn("IMAP", GlobalString("@IMAP"));
			column.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
			HyperGrid1.Columns.Add(column);
			HyperGrid1.Columns.Add(new HGDataColumn("Description", GlobalString("@Description")));
			HyperGrid1.Columns.Add(new HGUrlColumn("editURL"));
			HyperGrid1.DoubleClickUrlColumn = editColumn;
			HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

			// Addresses are sorted by string value, so "10.x" comes before "9.x".
			ArrayList keys = new ArrayList(items.Keys);
			keys.Sort();
			foreach (string key in keys)
			{
				item = (BlacklistItem)items[key];
				DataRow row = table.NewRow();
				row["uid"] = item.Item;
				if (item.ItemType == BlacklistItem.ItemTypes.IP)
					row["img"] = SkinImages + "Misc/IP.gif";
				else if (item.ItemType == BlacklistItem.ItemTypes.IPRange)
					row["img"] = SkinImages + "Misc/IPRange.gif";
				else if (item.ItemType == BlacklistItem.ItemTypes.Sender)
					row["img"] = SkinImages + "Misc/UserGreen.gif";
				row["ItemType"] = item.ItemType.ToString();
				// Spaces are added around '-' for display only; uid and the URLs keep the raw
				// address, which is what the delete step matches on.
				row["Item"] = item.Item.Replace("-", " - ");
				row["Description"] = item.Description;
				row["SMTP"] = item.SMTP == BlacklistItem.EntryType.Blacklist ? "Yes" : "No";
				row["POP"] = item.POP == BlacklistItem.EntryType.Blacklist ? "Yes" : "No";
				row["IMAP"] = item.IMAP == BlacklistItem.EntryType.Blacklist ? "Yes" : "No";
				row["BypassSMTP"] = item.BypassSMTPAuth ? "Bypass" : "-";
				row["editURL"] = "frmBlackListAdd.aspx?edit=blacklist&item=" + System.Web.HttpUtility.UrlEncode(item.Item);
				row["deleteURL"] = "frmBlackListAdd.aspx?del=blacklist&item=" + System.Web.HttpUtility.UrlEncode(item.Item);
				row["deleteLink"] = string.Format("<a href='frmBlackList.aspx?del=blacklist&item={0}'>{1}</a>", System.Web.HttpUtility.UrlEncode(item.Item), GlobalString("@Delete"));

				// only show entries that are blacklisted for at least one service
				if (item.SMTP == BlacklistItem.EntryType.Blacklist
					|| item.POP == BlacklistItem.EntryType.Blacklist
					|| item.IMAP == BlacklistItem.EntryType.Blacklist)
				{
					table.Rows.Add(row);
				}
			}

			HyperGrid1.DataSource = table;
			HyperGrid1.DataBind();
		}

		/// <summary>
		/// An address with its access state for each service.
		/// </summary>
		protected class BlacklistItem
		{
			public ItemTypes ItemType;
			public bool BypassSMTPAuth;
			public string Item = "";
			public string Description = "";
			public EntryType SMTP = EntryType.Normal;
			public EntryType POP = EntryType.Normal;
			public EntryType IMAP = EntryType.Normal;
			public EntryType GreyList = EntryType.Normal;

			/// <summary>
			/// Gets the display text for an entry type.
			/// </summary>
			public string GetEntryTypeString(EntryType t)
			{
				switch (t)
				{
					case EntryType.Blacklist:
						return "DENY";
					case EntryType.Whitelist:
						return "PERMIT";
					default:
						return "-";
				}
			}

			/// <summary>The state of an address for a service</summary>
			public enum EntryType
			{
				/// <summary>Denied</summary>
				Blacklist = 0,
				/// <summary>Permitted</summary>
				Whitelist = 1,
				/// <summary>Not listed</summary>
				Normal = 2
			}

			/// <summary>The kind of address</summary>
			public enum ItemTypes
			{
				/// <summary>A single IP address</summary>
				IP = 0,
				/// <summary>A range of IP addresses</summary>
				IPRange = 1,
				/// <summary>A sender</summary>
				Sender = 2
			}
		}
	}
}
