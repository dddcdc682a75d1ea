// Stand-in for Abderaware.Net.Mime: the parameters of a Content-Type (charset, boundary, method ...), in order.
using System;
using System.Collections.Generic;
using System.Text;

namespace Abderaware.Net.Mime
{
	public class ParameterCollection
	{
		private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

		public int Count { get { return parameters.Count; } }

		public string this[string name]
		{
			get
			{
				int i = IndexOf(name);
				return i < 0 ? null : parameters[i].Value;
			}
		}

		/// <summary>Adds the parameter (replacing one of the same name).</summary>
		public void Add(string name, string value)
		{
			int i = IndexOf(name);
			KeyValuePair<string, string> p = new KeyValuePair<string, string>(name, value);
			if (i >= 0)
				parameters[i] = p;
			else
				parameters.Add(p);
		}

		public void Remove(string name)
		{
			int i = IndexOf(name);
			if (i >= 0)
				parameters.RemoveAt(i);
		}

		private int IndexOf(string name)
		{
			return parameters.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The parameters as written after the content type: "; name=value" each (quoted when needed).</summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> p in parameters)
			{
				string value = p.Value ?? "";
				bool quote = value.Length == 0 || value.IndexOfAny(" ()<>@,;:\\\"/[]?=".ToCharArray()) >= 0;
				text.Append("; ").Append(p.Key).Append('=').Append(quote ? "\"" + value.Replace("\"", "\\\"") + "\"" : value);
			}
			return text.ToString();
		}
	}
}
