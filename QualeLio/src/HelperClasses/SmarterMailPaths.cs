/*
 * Works out where the MailProcessing folder lives on disk and under the web root, starting from
 * the application root. Each path is cached in a static field on first read. The class also
 * provides fixed page names and a link to the user's inbox.
 */
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
	public class SmarterMailPaths
	{
		public SmarterMailPaths()
		{
		}

		#region Paths
		static public string MailListPageName			= "frmLists.aspx";
		static protected string _MailProcessingPath			= "";
		static protected string _MailProcessingWebPath		= "";
		static public string IMPageName = "frmIMAdministration.aspx";

		public static string MailProcessingPath
		{
			get
			{
				// This path is built once per process and then reused. The separator added at the
				// end is the character that the NS variant strips off.
				if (_MailProcessingPath == "")
					_MailProcessingPath = WebPath.PhysicalAppPath + "MailProcessing" + System.IO.Path.DirectorySeparatorChar;
				return _MailProcessingPath;
			}
		}

		public static string MailProcessingPathNS
		{
			get
			{
				// This drops the last character, so a path ending in "MailProcessing\" becomes one
				// ending in "MailProcessing".
				return MailProcessingPath.Substring(0, MailProcessingPath.Length-1);
			}
		}

		public static string MailProcessingWebPath
		{
			get
			{
				if (_MailProcessingWebPath == "")
					_MailProcessingWebPath = WebPath.VirtualAppPath + "MailProcessing/";
				return _MailProcessingWebPath;
			}
		}

		public static string MailProcessingWebPathNS
		{
			get
			{
				return MailProcessingWebPath.Substring(0, MailProcessingWebPath.Length-1);
			}
		}

		public static string UserDefaultPage
		{
			get
			{
				return UserInformation.UsersMailPage + "?folder=inbox";
			}
		}
		#endregion
	}
}
