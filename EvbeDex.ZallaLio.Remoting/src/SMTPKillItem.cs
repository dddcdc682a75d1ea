using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A kill-list pattern. It round-trips through CreateHash and FromHash, and sorts by its
	/// display text.
	/// </summary>
	[Serializable()]
	public class SmtpKillItem : IComparable
	{

		private KillListCompareType compareType = KillListCompareType.Equals;
		private string _Description = string.Empty;
		private string _SearchString = string.Empty;

		public SmtpKillItem( string searchString, string description, KillListCompareType compareType )
		{
			_SearchString = searchString;
			_Description = description;
			this.compareType = compareType;
		} // end constructor

		public SmtpKillItem()
		{
		} // end constructor

		public KillListCompareType CompareType
		{
			get
			{
				return compareType;
			} // end get
			set
			{
				compareType = value;
			} // end set
		} // end property

		public string Description
		{
			get
			{
				return _Description;
			} // end get
			set
			{
				_Description = value;
			} // end set
		} // end property

		public string SearchString
		{
			get
			{
				return _SearchString;
			} // end get
			set
			{
				_SearchString = value;
			} // end set
		} // end property

		/// <summary>
		/// Parses the "compareType|searchString" form that CreateHash writes. Example: "2|foo|bar"
		/// gives compare type 2 and the search string "foo|bar".
		/// </summary>
		public static SmtpKillItem FromHash(string hash)
		{
			// The split limit of 2 keeps any '|' inside the search string intact.
			string[] parts = hash.Split(new char[] { '|' }, 2);
			SmtpKillItem res = new SmtpKillItem();

			// A non-numeric prefix throws a FormatException. Input without a '|' throws
			// IndexOutOfRange on parts[1].
			res.CompareType = (KillListCompareType)int.Parse(parts[0]);
			// Description is not part of the hash, so it comes back empty.
			res._SearchString = parts[1];

			return res;
		} // end method

		/// <summary>
		/// Writes the compare type as its integer value so FromHash can parse it back.
		/// </summary>
		public string CreateHash()
		{
			return String.Format("{0}|{1}", (int) CompareType, _SearchString);
		} // end method

		public override string ToString()
		{
			return String.Format("{0} \"{1}\"", ((KillListCompareType)compareType).ToString(), _SearchString);
		} // end method

		/// <summary>
		/// Compares via the string representation.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(Object obj)
		{
			// Ordering follows ToString, so items sort by compare type name first and search
			// string second. A null obj throws.
			return this.ToString().CompareTo(obj.ToString());
		} // end method

	} // end class

}
