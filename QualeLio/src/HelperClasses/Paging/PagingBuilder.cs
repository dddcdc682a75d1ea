/*
 * Builds the HTML pager shown above a paged list and, in one variant, slices the items for the
 * shown page out of a sorted array. Both full builders read the requested page from the query
 * string unless told to start at page 1, clamp it to the valid range, then append links in a fixed
 * order: first page, previous group, previous page, the page numbers of the current group, next
 * page, next group and last page. Each link goes through BuildAnchor, which asks BuildPageUrl to
 * set the page query-string value on the given URL.
 */
using System;
using System.Collections;

namespace QualeLio.HelperClasses.Paging
{
	internal class PagingBuilder
	{
		private PagingBuilder()
		{
		}

		/// <summary>
		/// Uses the global labels from Constants and always renders parts that do not apply, as
		/// plain text.
		/// </summary>
		public static string BuildPagingGridHtml(object[] sortedObjects, out object[] objectsToDisplay, int maxItemsOnPage, int maxPagesInGroup, string url, bool returnFirstPage)
		{
			return BuildPagingGridHtml(
				sortedObjects, 
				out objectsToDisplay, 
				maxItemsOnPage, 
				maxPagesInGroup, 
				url, 
				Constants.GlobalPaging_FirstPageLabel,
				Constants.GlobalPaging_LastPageLabel,
				Constants.GlobalPaging_PreviousPageGroup,
				Constants.GlobalPaging_NextPageGroup,
				true,
				returnFirstPage
				);
		}

		public static string BuildPagingGridHtml(
			object[] sortedObjects, out object[] objectsToDisplay, 
			int maxItemsOnPage, 
			int maxPagesInGroup, 
			string url, 
			string labelFirstPage, 
			string labelLastPage,
			string labelPreviousPageGroup, 
			string labelNextPageGroup, 
			bool showNonApplicableParts, 
			bool returnFirstPage)
		{
			// maxItemsOnPage and maxPagesInGroup must be positive, because the divisions below
			// throw on zero. maxPage is a ceiling division: 23 items at 10 per page give 2 + 1 = 3
			// pages, and an empty array still yields one page.
			int pageNumber = returnFirstPage ? 1 : GetCurrentPageNumber();
			int maxPage = (sortedObjects.Length / maxItemsOnPage) + ((sortedObjects.Length % maxItemsOnPage) > 0 ? 1 : 0);
			if (maxPage == 0) maxPage = 1;

			// Clamping keeps pageNumber between 1 and maxPage, so a request for page 9 when there
			// are only 3 pages shows page 3.
			if (pageNumber < 1) pageNumber = 1;
			if (pageNumber > maxPage) pageNumber = maxPage;


			System.Text.StringBuilder sb= new System.Text.StringBuilder();

			// first page
			if (pageNumber > 1)
				sb.AppendFormat(BuildAnchor(true, url, 1, labelFirstPage, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, 1, labelFirstPage, false));
			sb.Append(" ");

			// Pages are split into groups of maxPagesInGroup, numbered from 1. With 12 pages,
			// groups of 5 and page 7, this gives maxPageGroup = 3, pageGroup = 2, activeGroup = 1
			// and nextGroup = 3.
			int maxPageGroup = ((maxPage % maxPagesInGroup) == 0) ? (maxPage / maxPagesInGroup) : (maxPage / maxPagesInGroup) + 1;
			int pageGroup = ((pageNumber % maxPagesInGroup) == 0) ? (pageNumber / maxPagesInGroup) : (pageNumber / maxPagesInGroup) + 1;
			int activeGroup = pageGroup - 1;
			if (activeGroup == 0) activeGroup = 1;
			int nextGroup = pageGroup + 1;

			// go back bunch
			int newPage = ((activeGroup * maxPagesInGroup) - maxPagesInGroup) + 1;
			// newPage is the first page of the group before the current one, or page 1 when on
			// group 1 or 2. The link is live only once pageNumber is past the first group: page 7
			// in groups of 5 links to page 1, and page 12 links to page 6.
			if (pageNumber > maxPagesInGroup)
				sb.AppendFormat(BuildAnchor(true, url, newPage, labelPreviousPageGroup, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, newPage, labelPreviousPageGroup, false));
			sb.Append(" ");

			// previous page
			newPage = (newPage <= 0) ? 0 : pageNumber - 1;
			// Because the previous-group target is never below 1, newPage was just set to
			// pageNumber - 1: 6 for page 7, 0 for page 1. This link is always rendered clickable.
			sb.AppendFormat(BuildAnchor(true, url, newPage, "<", false));
			sb.Append(" ");

			// The number links cover only the current group, trimmed at maxPage. Page 7 in groups
			// of 5 with 12 pages lists 6 to 10, and page 12 lists 11 and 12. The current page is
			// rendered as text without a link.
			int startPage = (pageGroup * maxPagesInGroup) - maxPagesInGroup + 1;
			int endPage = (pageGroup * maxPagesInGroup);
			if (endPage > maxPage) endPage = maxPage;
		    for (int x = startPage; x <= endPage; x++)
			{
				if (pageNumber == x)
					sb.AppendFormat(BuildAnchor(false, url, x, x.ToString(), (pageNumber == x)));
				else
					sb.AppendFormat(BuildAnchor(true, url, x, x.ToString(), (pageNumber == x)));
				sb.Append(" ");
			}


			// get page limits for results
			int start = ((pageNumber - 1) * maxItemsOnPage);
			// start is the zero-based index of the page's first item, and end is clipped to the
			// last index. With 23 items, 10 per page and page 3, start = 20 and end = 29 is
			// clipped to 22, giving 3 items. An empty array gives end = -1, so nothing is copied.
			int end = start + maxItemsOnPage - 1;
			if (end >= sortedObjects.Length) end = sortedObjects.Length - 1;
			
			ArrayList list = new ArrayList();
			for (int x = start; x <= end; x++)
				list.Add(sortedObjects[x]);

			// objectsToDisplay is always assigned, even when empty, as the out parameter requires.
			objectsToDisplay = list.ToArray(typeof(object)) as object[];
			
			// The next-page target starts from the previous-page value. If pageNumber - 1 has
			// reached endPage, the target stays at endPage; otherwise it is pageNumber + 1, so
			// page 7 links to 8.
			newPage = (newPage >= endPage) ? endPage : pageNumber + 1;
			sb.AppendFormat(BuildAnchor(true, url, newPage, ">", false));
			sb.Append(" ");

			// next group
			newPage = (nextGroup * maxPagesInGroup) - maxPagesInGroup + 1;
			// The next-group link is live while pageNumber lies before the last group, which with
			// 12 pages in groups of 5 means pages 1 to 10. Its target is the first page of the
			// following group: 11 for page 7.
			if (pageNumber <= (maxPagesInGroup*(maxPageGroup-1)))
				sb.AppendFormat(BuildAnchor(true, url, newPage, labelNextPageGroup, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, newPage, labelNextPageGroup, false));

			// last page
			if (pageNumber < maxPage)
				sb.AppendFormat(BuildAnchor(true, url, maxPage, labelLastPage, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, maxPage, labelLastPage, false));
			return sb.ToString();
		}

		public static string BuildPaging(int total, int maxItemsOnPage, int maxPagesInGroup, string url, bool returnFirstPage)
		{
			return BuildPaging(
				total, 
				maxItemsOnPage, 
				maxPagesInGroup, 
				url, 
				Constants.GlobalPaging_FirstPageLabel,
				Constants.GlobalPaging_LastPageLabel,
				Constants.GlobalPaging_PreviousPageGroup,
				Constants.GlobalPaging_NextPageGroup,
				true,
				returnFirstPage
				);
		}

		/// <summary>
		/// Renders the same pager as BuildPagingGridHtml from an item count alone and leaves the
		/// slicing of items to the caller. The page arithmetic and the link order match the array
		/// variant step for step.
		/// </summary>
		public static string BuildPaging(
			int total, 
			int maxItemsOnPage, 
			int maxPagesInGroup, 
			string url, 
			string labelFirstPage, 
			string labelLastPage,
			string labelPreviousPageGroup, 
			string labelNextPageGroup, 
			bool showNonApplicableParts, 
			bool returnFirstPage)
		{
			int pageNumber = returnFirstPage ? 1 : GetCurrentPageNumber();
			int maxPage = (total / maxItemsOnPage) + ((total % maxItemsOnPage) > 0 ? 1 : 0);
			if (maxPage == 0) maxPage = 1;

			if (pageNumber < 1) pageNumber = 1;
			if (pageNumber > maxPage) pageNumber = maxPage;


			System.Text.StringBuilder sb= new System.Text.StringBuilder();

			// first page
			if (pageNumber > 1)
				sb.AppendFormat(BuildAnchor(true, url, 1, labelFirstPage, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, 1, labelFirstPage, false));
			sb.Append(" ");

			int maxPageGroup = ((maxPage % maxPagesInGroup) == 0) ? (maxPage / maxPagesInGroup) : (maxPage / maxPagesInGroup) + 1;
			int pageGroup = ((pageNumber % maxPagesInGroup) == 0) ? (pageNumber / maxPagesInGroup) : (pageNumber / maxPagesInGroup) + 1;
			int activeGroup = pageGroup - 1;
			if (activeGroup == 0) activeGroup = 1;
			int nextGroup = pageGroup + 1;

			// go back bunch
			int newPage = ((activeGroup * maxPagesInGroup) - maxPagesInGroup) + 1;
			if (pageNumber > maxPagesInGroup)
				sb.AppendFormat(BuildAnchor(true, url, newPage, labelPreviousPageGroup, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, newPage, labelPreviousPageGroup, false));
			sb.Append(" ");

			// previous page
			newPage = (newPage <= 0) ? 0 : pageNumber - 1;
			sb.AppendFormat(BuildAnchor(true, url, newPage, "<", false));
			sb.Append(" ");

			int startPage = (pageGroup * maxPagesInGroup) - maxPagesInGroup + 1;
			int endPage = (pageGroup * maxPagesInGroup);
			if (endPage > maxPage) endPage = maxPage;
			for (int x = startPage; x <= endPage; x++)
			{
				if (pageNumber == x)
					sb.AppendFormat(BuildAnchor(false, url, x, x.ToString(), (pageNumber == x)));
				else
					sb.AppendFormat(BuildAnchor(true, url, x, x.ToString(), (pageNumber == x)));
				sb.Append(" ");
			}

			newPage = (newPage >= endPage) ? endPage : pageNumber + 1;
			sb.AppendFormat(BuildAnchor(true, url, newPage, ">", false));
			sb.Append(" ");

			// next group
			newPage = (nextGroup * maxPagesInGroup) - maxPagesInGroup + 1;
			if (pageNumber <= (maxPagesInGroup*(maxPageGroup-1)))
				sb.AppendFormat(BuildAnchor(true, url, newPage, labelNextPageGroup, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, newPage, labelNextPageGroup, false));

			// last page
			if (pageNumber < maxPage)
				sb.AppendFormat(BuildAnchor(true, url, maxPage, labelLastPage, false));
			else if (showNonApplicableParts)
				sb.AppendFormat(BuildAnchor(false, url, maxPage, labelLastPage, false));
			return sb.ToString();

		}
		

		/// <summary>
		/// When clickable, returns a link styled with the pager class. Otherwise it returns only
		/// the text, because the format string drops the class name held in argument 0. highlight
		/// picks the style used for the current page.
		/// </summary>
		private static string BuildAnchor(bool clickable, string url, int pageNumber, string text, bool highlight)
		{

			string myclass;
			if (highlight) 
				myclass = "DataGridPagerCurrent";
			else
				myclass = "DataGridPager";

			if (clickable)
				return string.Format("<a href=\"{0}\" class=\"{1}\">{2}</a>", BuildPageUrl(url, pageNumber), myclass, text);
			else
				return string.Format("{1}", myclass, text);		
		}


		/// <summary>
		/// Returns url with its page query-string value set to pageNumber through UrlHelper.
		/// </summary>
		public static string BuildPageUrl(string url, int pageNumber)
		{
			return UrlHelper.SetQuerystringValue(url, "page", pageNumber.ToString(), false);
		}

		/// <summary>
		/// Keeps the page that is currently requested, for links back to the same page of a list.
		/// </summary>
		public static string BuildPageUrl(string url)
		{
			return BuildPageUrl(url, GetCurrentPageNumber());
		}

		/// <summary>
		/// Gets the current page number
		/// </summary>
		public static int GetCurrentPageNumber()
		{
			// A missing page value defaults to "1".
			string pageStr = UrlHelper.GetQuerystringValue("page", "1", false);
			int pageNum;
			// Falls back to 1 when the value is not a number or lies outside 0 to 65535, where
			// Convert.ToUInt16 throws. A value of 0 is then mapped to 1, so the result is at least
			// 1.
			try	{ pageNum = Convert.ToUInt16(pageStr); }	catch { pageNum = 1; }
			if (pageNum == 0) pageNum = 1;
			return pageNum;
		}

	}
}
