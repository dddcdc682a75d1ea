/*
 * Describes one content filter rule and converts it to and from a six-part pipe-separated string.
 * GetHash writes the fields in a fixed order, and FromHash splits that string and feeds each enum
 * part back through SetField, SetType and SetAction, which match keywords in the text. ToString
 * builds a readable sentence through GetFriendlyString.
 */
using System;
using System.Text;
using System.Web;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class ContentFilterRule
	{
		public ContentFilterField Field;

		public ContentFilterType Type;

		public ContentFilterAction Action;

		public string SearchString = "";

		public string ActionArgument = "";

		/// <summary>
		/// -1 indicates the Spam Weight shouldn't be used as a filter condition
		/// </summary>
		public int SpamWeight = -1;


		public string GetHash()
		{
			// The search text and action argument are URL-encoded so that a '|' inside them cannot
			// add parts; the argument is kept only for MoveToFolder and ForwardMessage and is
			// written empty otherwise.
			return HttpUtility.UrlEncode(SearchString) + "|"
							+ Field.ToString() + "|"
							+ Type.ToString() + "|"
							+ Action.ToString() + "|"
							+ ( ( Action == ContentFilterAction.MoveToFolder || Action == ContentFilterAction.ForwardMessage ) ? HttpUtility.UrlEncode(ActionArgument) : "" ) + "|"
							+ SpamWeight.ToString()
							;
		} // end method

		public static ContentFilterRule FromHash(string hash)
		{
			string[] parts = hash.Split('|');
			// Any string whose '|' count is not five is rejected before any field is set.
			if (parts.Length != 6) throw new Exception("Invalid ContentFilterRule Hash: '" + hash + "'");

			ContentFilterRule res = new ContentFilterRule();
			res.SearchString = HttpUtility.UrlDecode(parts[0]);
			res.SetField(parts[1]);
			res.SetType(parts[2]);
			res.SetAction(parts[3]);
			res.ActionArgument = HttpUtility.UrlDecode(parts[4]);
			// Convert.ToInt32 throws on a non-numeric last part, so a malformed string yields no
			// rule.
			res.SpamWeight = Convert.ToInt32(parts[5]);

			return res;
		} // end method

		public void SetField(string val)
		{
			// Lower-cases the text and strips spaces, then tests substrings in order, so enum
			// names such as "BodyText" and labels such as "Body Text" both match; the first
			// keyword found wins.
			string fieldVal = val.ToLowerInvariant().Replace(" ", "");
			if (fieldVal.IndexOf("subject") > -1) this.Field = ContentFilterField.Subject;
			else if (fieldVal.IndexOf("fromaddress") > -1) this.Field = ContentFilterField.FromAddress;
			else if (fieldVal.IndexOf("body") > -1) this.Field = ContentFilterField.BodyText;
			else if (fieldVal.IndexOf("toaddress") > -1) this.Field = ContentFilterField.ToAddress;
			else if (fieldVal.IndexOf("sender") > -1) this.Field = ContentFilterField.Sender;
			else if (fieldVal.IndexOf("header") > -1) this.Field = ContentFilterField.HeaderText;
			else if (fieldVal.IndexOf("sending") > -1 && fieldVal.IndexOf("server") > -1) this.Field = ContentFilterField.SendingServerIP;
			else if (fieldVal.IndexOf("spam") > -1) this.Field = ContentFilterField.SpamWeight;
			else throw new Exception("Invalid Content Filter Field: '" + val + "'");
		} // end method

		public void SetType(string val)
		{
			string fieldVal = val.ToLowerInvariant().Replace(" ", "");
			// "doesntcontain" is tested before "contain" because the shorter keyword also occurs
			// inside the longer one.
			if (fieldVal.IndexOf("equals") > -1) this.Type = ContentFilterType.Equals;
			else if (fieldVal.IndexOf("doesntequal") > -1) this.Type = ContentFilterType.DoesntEqual;
			else if (fieldVal.IndexOf("begin") > -1) this.Type = ContentFilterType.BeginsWith;
			else if (fieldVal.IndexOf("end") > -1) this.Type = ContentFilterType.EndsWith;
			else if (fieldVal.IndexOf("doesntcontain") > -1) this.Type = ContentFilterType.DoesntContain;
			else if (fieldVal.IndexOf("contain") > -1) this.Type = ContentFilterType.Contains;
			else throw new Exception("Invalid Content Filter Field: '" + val + "'");
		} // end method

		public void SetAction(string val)
		{
			string fieldVal = val.ToLowerInvariant().Replace(" ", "");
			if (fieldVal.IndexOf("delete") > -1) this.Action = ContentFilterAction.DeleteMessage;
			else if (fieldVal.IndexOf("forward") > -1) this.Action = ContentFilterAction.ForwardMessage;
			else if (fieldVal.IndexOf("bounce") > -1) this.Action = ContentFilterAction.BounceMessageToSender;
			else if (fieldVal.IndexOf("move") > -1) this.Action = ContentFilterAction.MoveToFolder;
			else throw new Exception("Invalid Content Filter Field: '" + val + "'");
		}  // end method

		public override string ToString()
		{
			// Spam weight rules ignore Type and SearchString and read as a threshold, e.g. "If
			// spam weight is greater than or equal to 30 then delete message".
			if (this.Field == ContentFilterField.SpamWeight)
				return String.Format("If spam weight is greater than or equal to {0} then {1}",
							this.SpamWeight,
							GetFriendlyString(this.Action.ToString(), true));
			else
				return String.Format("If {0} {1} \"{2}\" then {3}",
							GetFriendlyString(this.Field.ToString(), true),
							GetFriendlyString(this.Type.ToString(), true),
							this.SearchString,
							GetFriendlyString(this.Action.ToString(), true));
		} // end method

		protected string GetFriendlyString(string s, bool ToLower)
		{
			string sTest = s.ToLowerInvariant();
			// "DoesntContain" is special-cased to get its apostrophe, which splitting at capitals
			// cannot produce.
			if (sTest.IndexOf("doesnt") > -1 && sTest.IndexOf("contain") > -1)
			{
				sTest = "Doesn't Contain";
				if (ToLower) sTest = sTest.ToLowerInvariant();
				return sTest;
			} // end if

			StringBuilder sb = new StringBuilder(s.Length * 2);
			foreach (char c in s)
			{
				// Inserts a space before each capital after the first, so "BounceMessageToSender"
				// becomes "Bounce Message To Sender".
				if (Char.IsUpper(c) && sb.Length > 0) sb.Append(' ');
				sb.Append(c);
			} // end foreach

			bool ShowActionArgument = false;
			if (sb.ToString().ToLowerInvariant().EndsWith("to folder"))
			{
				// Drops the word "Folder" and appends the argument, so MoveToFolder with the
				// argument Junk reads "move to Junk" when lower-cased.
				sb.Length = sb.Length - 6;
				ShowActionArgument = true;
			}
			else if (sb.ToString().ToLowerInvariant().EndsWith("forward message"))
			{
				sb.Append(" to ");
				ShowActionArgument = true;
			} // end if

			string sResult = sb.ToString();
			if (ToLower) sResult = sResult.ToLowerInvariant();
			// The argument is appended after lower-casing, so its own case is kept; ForwardMessage
			// becomes "forward message to " followed by the address.
			if (ShowActionArgument) sResult = sResult + this.ActionArgument;
			return sResult;
		} // end method

	} // end FilterRule
}
