namespace TcpServerLib.SMTP
{
	/// <summary>
	/// One parameter of an SMTP command line, such as FROM:&lt;a@b&gt; or SIZE=100
	/// </summary>
	public class Parameter
	{
		private string name;
		private string valueStr;

		public Parameter(string name, string valueStr)
		{
			this.name = name;
			this.valueStr = valueStr;
		}

		public string Name
		{
			get { return name; }
		}

		public string ValueStr
		{
			get { return valueStr; }
		}
	}
}
