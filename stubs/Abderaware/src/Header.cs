// Stand-in for Abderaware.Net.Mime: one header line (name and value).
namespace Abderaware.Net.Mime
{
	public class Header
	{
		public Header()
		{
		}

		public Header(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public string Value { get; set; }

		public override string ToString()
		{
			return Name + ": " + Value;
		}
	}
}
