using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace QualeLio.Main
{
	/// <summary>
	/// Fetches a site's favicon.ico and keeps it as a PNG file (the icons of the RSS feeds)
	/// </summary>
	public class FavIcon
	{
		public FavIcon(string siteUrl, string filePath)
		{
			using (WebClient client = new WebClient())
			using (MemoryStream ms = new MemoryStream(client.DownloadData(siteUrl + "favicon.ico")))
			using (Image img = Image.FromStream(ms))
				img.Save(filePath, ImageFormat.Png);
		}
	}
}
