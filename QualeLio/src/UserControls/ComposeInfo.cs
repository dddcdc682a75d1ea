using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio.UserControls
{
	/// <summary>
	/// Encapsulates the state required to return meaninful information to the calling user control
	/// </summary>
	public class ComposeInfo
	{
		/// <summary>
		/// The recipient fields are stored exactly as passed, with no parsing or checking.
		/// </summary>
		public ComposeInfo(string to, string cc, string bcc)
		{
			this.to = to;
			this.cc = cc;
			this.bcc = bcc;
		}

		public string to;
		public string cc;
		public string bcc;
	}
}
