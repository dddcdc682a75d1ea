// Stand-in for Abderaware.Net.Mime: the headers of a part, in order; a name finds the first of that name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Abderaware.Net.Mime
{
	public class HeaderCollection : IEnumerable<Header>
	{
		private readonly List<Header> headers = new List<Header>();

		/// <summary>The first header of that name (case-insensitive); setting replaces it, or adds one. Null removes.</summary>
		public Header this[string name]
		{
			get { return headers.Find(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)); }
			set
			{
				int i = headers.FindIndex(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
				if (value == null)
				{
					if (i >= 0)
						headers.RemoveAt(i);
				}
				else if (i >= 0)
					headers[i] = value;
				else
					headers.Add(value);
			}
		}

		public int Count { get { return headers.Count; } }

		public void Add(Header header)
		{
			headers.Add(header);
		}

		public void Remove(string name)
		{
			headers.RemoveAll(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator<Header> GetEnumerator()
		{
			return headers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
