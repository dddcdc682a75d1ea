/*
 * Builds one untagged IMAP FETCH response line: the constructor writes the "* n FETCH (" prefix,
 * Add appends space-separated item and value pairs, and ToString closes the list, giving an empty
 * string when no pair was added.
 */
using System.Text;

namespace TcpServerLib.IMAP
{
	public class FetchResponseBuilder
	{
		StringBuilder sb = new StringBuilder();
		bool isFirstDataItem = true;

		public FetchResponseBuilder(int messageNumber)
		{
			sb.AppendFormat("* {0} FETCH (", messageNumber);
		}

		public void Add(string dataItem, string dataValue)
		{
			if (!isFirstDataItem)
			{
				sb.Append(" ");
			}
			else
			{
				isFirstDataItem = false;
			}

			sb.AppendFormat("{0} {1}", dataItem, dataValue);
		}

		public override string ToString()
		{
			// Don't send a empty set of parenthesis
			string result = sb.Append(")").ToString();
			return result.EndsWith("()") ? "" : result;
		}
	}
}
