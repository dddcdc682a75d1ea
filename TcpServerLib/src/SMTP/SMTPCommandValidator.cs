namespace TcpServerLib.SMTP
{
	/// <summary>
	/// Tracks which SMTP commands have succeeded, so a command out of sequence can be refused
	/// </summary>
	public class SMTPCommandValidator
	{
		public bool HeloOK;
		public bool MailFromOK;
		public bool RcptToOK;

		/// <summary>
		/// MAIL needs a greeting and no sender yet
		/// </summary>
		public bool MayHandleMAIL
		{
			get { return HeloOK && !MailFromOK; }
		}

		public bool MayHandleRCPT
		{
			get { return HeloOK && MailFromOK; }
		}

		public bool MayHandleDATA
		{
			get { return HeloOK && MailFromOK && RcptToOK; }
		}

		public void Reset()
		{
			HeloOK = false;
			MailFromOK = false;
			RcptToOK = false;
		}
	}
}
