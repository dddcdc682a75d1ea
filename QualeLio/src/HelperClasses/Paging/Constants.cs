namespace QualeLio.HelperClasses.Paging
{
	/// <summary>
	/// Page sizes and labels of the paged lists
	/// </summary>
	internal class Constants
	{
		public const int User_MaxItemsOnPage = 25;
		public const int Admin_MaxItemsOnPage = 25;
		public const int FolderList_MaxItemsOnPage = 25;
		public const int FolderList_MaxPagesInGroup = 10;
		public const string GlobalPaging_FirstPageLabel = "&laquo;";
		public const string GlobalPaging_LastPageLabel = "&raquo;";
		public const string GlobalPaging_PreviousPageGroup = "...";
		public const string GlobalPaging_NextPageGroup = "...";
	}
}
