using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// A header field: its name and its unfolded value.
	/// </summary>
	public class RFC2822HeaderField
	{
		private string name;
		private string value;

		public RFC2822HeaderField(string name, string value)
		{
			this.name = name.Trim();
			this.value = value.Trim();
		}

		public string Name
		{
			get { return name; }
		}

		public string Value
		{
			get { return value; }
		}
	}
}
