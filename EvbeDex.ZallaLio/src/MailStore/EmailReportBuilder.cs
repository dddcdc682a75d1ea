using System;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Email Settings used with ZallaLio.
	/// </summary>
	public class EmailReportSettings
	{
		/// <summary>
		/// Name of the sender.
		/// </summary>
		public string fromName = "";

		/// <summary>
		/// Email address of the sender.
		/// </summary>
		public string from = "";

		/// <summary>
		/// Email addresses to send to.
		/// </summary>
		public string[] to = new string[0];
		
		/// <summary>
		/// Subject of the email.
		/// </summary>
		public string subject = "";

		/// <summary>
		/// File paths of the images to be used in the email.
		/// </summary>
		public EmailReportBuilderItem[] imageFilePaths = new EmailReportBuilderItem[0];
	}

	/// <summary>
	/// Individual item to be used in an email.
	/// </summary>
	public class EmailReportBuilderItem
	{
		/// <summary>
		/// File path of the image.
		/// </summary>
		public string imageFilePath;
		/// <summary>
		/// Name of the item.
		/// </summary>
		public string name;
		/// <summary>
		/// Start date of the image.
		/// </summary>
		public DateTime startDate;
		/// <summary>
		/// End date of the image.
		/// </summary>
		public DateTime endDate;
	}

	/// <summary>
	/// Summary description for EmailReportBuilder.
	/// </summary>
	public class EmailReportBuilder
	{
		/// <summary>
		/// Builds an email to be used for reporting.
		/// </summary>
		/// <param name="ers">Report settings</param>
		/// <param name="outputFilePath">Output path of the report</param>
		public static void BuildReportEmail(EmailReportSettings ers, string outputFilePath)
		{
			// All failures are swallowed, so an unwritable path or bad settings leave no file or a
			// partial one without any error.
			try
			{
				// Create our split values.  Create symbol of Eqauls followed by
				// dash followed by random hex values [other than '-'].
				string boundary = string.Format ("----={0}", Guid.NewGuid().ToString().Replace("-", "").ToUpperInvariant());

				// CID values are our image names.  The CID value comes 
				// in the following format: image_name + @01C6E4DB.8DCFE2A0
				//  where image_name comes from the HTML part that will
				//  be referring to these images (i.e. img src="cid:image1.gif").
				// Each CID, including separating '@' and 8-byte random hexadecimal,
				// must not be longer than 26 characters.  Can include any
				// character of US-ASCII but it must comply with the IETF rules.
				string[] cidValues = new string[ ers.imageFilePaths.Length ];
				for(int i=0; i<cidValues.Length; i++)
				{
					string ext = System.IO.Path.GetExtension(ers.imageFilePaths[i].imageFilePath).Replace(".", "");
					cidValues[i] = string.Format ("image{0}.{1}@01C6E4DB.8DCFE2A0", i+1, ext);
				}

				// Open file, overwriting existing files
				using(StreamWriter sw = new StreamWriter(outputFilePath, false))
				{
					// Write header section
					WriteHeader (sw, ers, boundary);

					// Write our HTML part with image included
					WriteHTMLPart ( sw, boundary, cidValues, ers );
				
					// Save images
					for(int i=0; i<ers.imageFilePaths.Length; i++)
						WriteImagePart (sw, boundary, ers.imageFilePaths[i].imageFilePath, cidValues[i] );

					// Finish with ending boundary
					sw.WriteLine( string.Format ("--{0}--", boundary) );
					sw.Flush();
				}
			}
			catch {}
		}
		
		private static void WriteHeader(StreamWriter sw, EmailReportSettings ers, string boundary )
		{
			// Setup from line
			string fromLine = string.Format("{0}{2}{1}", ers.fromName.Length > 0 ? "\"" + ers.fromName + "\"" : "", ers.from.Length > 0 ? "<" + ers.from + ">" : "" , (ers.from.Length > 0 && ers.fromName.Length > 0 ? " " : "") );
			sw.WriteLine( string.Format("From: {0}", fromLine) );

			// Setup To line
			for(int i=0; i<ers.to.Length; i++)
			{
				string spaces = "    ";
				string ending = ",";
				// Recipients after the first are indented continuation lines, and every line but
				// the last ends with a comma.
				if(i == 0)
					spaces = "To: ";
				if(i == ers.to.Length-1)
					ending = "";

				sw.WriteLine ( string.Format("{1}<{0}>{2}", ers.to[i], spaces, ending) );
			}

			// Setup message subject
			sw.WriteLine ( string.Format("Subject: {0}", ers.subject) );
			
			// Setup date header
			sw.WriteLine ( "Date: " + GetRFC822Date() );

			// Setup mime ver
			sw.WriteLine( "Mime-Version: 1.0" );
			
			// Setup message ID header per RFC1036
			sw.WriteLine( "Message-ID: <" + Guid.NewGuid().ToString("n") + "@emailReports>" );

			// setup mime boundary and content type
			sw.WriteLine( "Content-Type: multipart/related;" );
			sw.WriteLine( string.Format("        boundary=\"{0}\"", boundary));
			sw.Write("\r\n");
		}

		private static string GetRFC822Date() 
		{		
			// get Timezone offset as string where we can cut off extra minute values :0
			TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// Hours carry the sign, so -5:00 gives "-0500"; a zone such as -0:30 loses its sign
			// because Hours is 0.
			string offXX = string.Format("{0:d2}{1:d2}", offset.Hours, Math.Abs(offset.Minutes));
			//If the string doesnt start with a - (in which case that part is ok) append a +
			if (!offXX.StartsWith("-")) offXX = "+" + offXX;
			return string.Format("{0} {1}", GetEnglishDate(DateTime.Now), offXX);		
		} 
		
		private static string GetEnglishDay(DateTime date) 
		{
			switch(date.DayOfWeek) 
			{
				case DayOfWeek.Monday: 
					return "Mon";
				case DayOfWeek.Tuesday: 
					return "Tue";
				case DayOfWeek.Wednesday: 
					return "Wed";
				case DayOfWeek.Thursday: 
					return "Thu";
				case DayOfWeek.Friday: 
					return "Fri";
				case DayOfWeek.Saturday: 
					return "Sat";
				case DayOfWeek.Sunday: 
					return "Sun"; 
				default: 
					return "Mon";
			}		
		} 

		private static string GetEnglishMonth(DateTime date) 
		{
			switch(date.Month) 
			{
				case 1: 
					return "Jan";
				case 2: 
					return "Feb";
				case 3: 
					return "Mar";
				case 4: 
					return "Apr";
				case 5: 
					return "May";
				case 6: 
					return "Jun";
				case 7: 
					return "Jul";
				case 8: 
					return "Aug";
				case 9: 
					return "Sep";
				case 10: 
					return "Oct";
				case 11: 
					return "Nov";
				case 12: 
					return "Dec"; 
				default: 
					return "Jan";
			}		
		} 

		/// <summary>
		/// Gets the date formatted to english.
		/// </summary>
		/// <param name="date">Date to use.</param>
		/// <returns>Formatted string</returns>
		public static string GetEnglishDate(DateTime date) 
		{
			// Day and month names are hard-coded so the date header stays English whatever the
			// server culture; the year and time use invariant digits.
			return string.Format("{0}, {1} {2} {3}", GetEnglishDay(date), date.Day, GetEnglishMonth(date), date.ToString("yyyy HH\\:mm\\:ss"));		
		}

		private static void WriteHTMLPart(StreamWriter sw, string boundary, string[] cidValues, EmailReportSettings ers )
		{
			// Setup header
			sw.WriteLine( string.Format("--{0}", boundary) );
			sw.WriteLine( "Content-Type: text/html;" );
			sw.WriteLine( "        charset=\"utf-8\"" );
			sw.WriteLine( "Content-Transfer-Encoding: quoted-printable" );
			sw.Write("\r\n");

			// Write the HTML with quoted-printable encoding
			EncodeAndWriteHTML( sw, string.Format("<html><head><title>{0}</title></head>", ers.subject) );
			EncodeAndWriteHTML( sw, string.Format("<body><style>{0}</style>", @"div.Header
{
	font: bold 16pt Arial, Verdana;
	color: #333333;
}
table.SettingsContent
{
	font: 9pt Arial, Verdana;
	color: #666666;
	width: 100%;
	margin-top: 21px;
}
td.SettingsSettingSingle
{
	text-align: left;
	vertical-align: top;
	font: 9pt Arial, Verdana;
	color: #444444;
	padding: 3px 50px 3px 25px;
}
td.SettingsHeader
{
	text-align: left;
	vertical-align: top;
	font: bold 9pt Arial, Verdana;
	color: #497699;
	padding: 15px 3px 3px 25px;
	border-bottom: solid 1px #CCCCCC;
}"));
			// Main heading
			EncodeAndWriteHTML( sw, string.Format("<div class=\"Header\">{0}</div>", ers.subject) );

			for(int i=0; i<cidValues.Length; i++)
			{
				// Table for multi-site
				EncodeAndWriteHTML( sw, "<table class=\"SettingsContent\">" );
			
				// site info
				string row = string.Format("<tr><td class=\"SettingsHeader\">{0}: {1} - {2}</td></tr>", ers.imageFilePaths[i].name, ers.imageFilePaths[i].startDate.ToString("MMM dd"), ers.imageFilePaths[i].endDate.ToString("MMM dd"));
				EncodeAndWriteHTML( sw, row );

				// Setup image
				row = string.Format("<tr><td class=\"SettingsSettingSingle\">\r\n<img src=\"cid:{0}\"></td></tr>", cidValues[i]);
				EncodeAndWriteHTML( sw, row );

				// end table
				EncodeAndWriteHTML( sw, "</table>" );
			}

			// finish HTML.  Need a closing line and then 2 blank spaces.
			EncodeAndWriteHTML( sw, "</body></html>" );
			// The HTML part must end with a blank line before the next boundary.
			sw.Write("\r\n\r\n");
		}
		
		private static void EncodeAndWriteHTML( StreamWriter sw, string htmlLine )
		{
			string quotedPrintable = QuotedPrintableEncoder.Encode (htmlLine);
			sw.Write(quotedPrintable);
		}

		private static void WriteImagePart(StreamWriter sw, string boundary, string imagePath, string cid )
		{
			// Ensure file exists
			if(!File.Exists(imagePath))
				return;

			// setup file name (without cid garbage for IETF compliance)
			int atLoc = cid.LastIndexOf('@');
			string fileName = cid.Substring ( 0, atLoc );
			string ext = Path.GetExtension(imagePath).Replace(".", "");
			
			// setup headers
			sw.WriteLine( string.Format("--{0}", boundary) );
			sw.WriteLine( string.Format("Content-Type: image/{0};", ext) );
			sw.WriteLine( string.Format("        name=\"{0}\"", fileName) );
			sw.WriteLine( "Content-Transfer-Encoding: base64" );
			sw.WriteLine( string.Format("Content-ID: <{0}>", cid) );
			sw.Write( "\r\n" );

			// Read MIME encoding 54 bytes at a time from binary file
			int mimeLen = 54;
			using(BinaryReader br = new BinaryReader(File.OpenRead(imagePath)))
			{
				byte [] base64 = br.ReadBytes(mimeLen);
				while(base64.Length > 0)
				{
					// Convert to base64 and write to file
					string mimeLine = System.Convert.ToBase64String(base64);
					sw.WriteLine(mimeLine);
					base64 = br.ReadBytes(mimeLen);
				}
			}
			sw.Write("\r\n");
		}
	}
}
