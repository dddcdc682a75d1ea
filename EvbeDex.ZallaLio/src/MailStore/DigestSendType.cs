using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The form a list digest is sent in.
	/// </summary>
	public enum DigestSendType
	{
		Both,
		HTML,
		PlainText,
		ForwardOnly,
		Download,
		DownloadAndForward,
		OriginalsOnly,
		ResponsesOnly,
		SendPartsDigest,
		SendMimeDigest
	}
}
