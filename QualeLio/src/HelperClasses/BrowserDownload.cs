using System.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Used to prepare a download of content to the browser.
	/// </summary>
	internal class BrowserDownload
	{
		/// <summary>
		/// The response that all Browser* methods write to and then close.
		/// </summary>
		private HttpContext m_context;

		/// <summary>
		/// Initialize an instance of the BrowserDownload class
		/// </summary>
		/// <param name="context">The context in which the download is taking place</param>
		public BrowserDownload(HttpContext context)
		{
			m_context = context;
		}

		/// <summary>
		/// Prepares the output steams for text transmissions
		/// </summary>
		/// <param name="suggestedFilename">The file name to suggest for saving</param>
		private void PrepareResponseObject(string suggestedFilename)
		{
			// With buffering off, content goes to the client as it is written. Clearing headers
			// first drops any set earlier in the request before type and disposition are set.
			m_context.Response.BufferOutput = false;
			m_context.Response.Clear();
			m_context.Response.ClearContent();
			m_context.Response.ClearHeaders();
			m_context.Response.ContentType = "application/octet-stream";
			// The suggested name goes inside the quotes exactly as given.
			m_context.Response.AddHeader("content-disposition", string.Format("attachment; filename=\"{0}\"", suggestedFilename));
		}

		/// <summary>
		/// Closes the transmissions to the browser
		/// </summary>
		private void CloseResponse()
		{
			// Flush and then Close ends the response, so nothing more can be written in this
			// request.
			m_context.Response.Flush();
			m_context.Response.Close();
		}

		/// <summary>
		/// Submits the specified contact as vCard to the browser
		/// </summary>
		/// <param name="contact">The contact being submitted</param>
		public void BrowserSaveAsVcf(ContactData contact)
		{
			// A null contact leaves the response untouched and sends nothing.
			if (contact == null)
				return;

			PrepareResponseObject(contact.DisplayAs + ".vcf");
			m_context.Response.Write(contact.ToVCard().ToString());

			CloseResponse();
		}

		/// <summary>
		/// Submits the specified text content to the browser
		/// </summary>
		/// <param name="fileContent">The file content being submitted</param>
		/// <param name="suggestedFilename">The name to suggest for saving</param>
		public void BrowserSave(string fileContent, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
			m_context.Response.Write(fileContent);

			CloseResponse();
		}

		/// <summary>
		/// Sumbits the specified file content to the browser
		/// </summary>
		/// <param name="fileContent">The file content being submitted</param>
		/// <param name="suggestedFilename">The name to suggest for saving</param>
		public void BrowserSave(char[] fileContent, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
			// fileContent must not be null, since its Length is read.
			m_context.Response.Write(fileContent, 0, fileContent.Length);

			CloseResponse();
		}

		/// <summary>
		/// Submits a file to the browser
		/// </summary>
		/// <param name="filename">The actual file name</param>
		/// <param name="suggestedFilename">The name to suggest for saving</param>
		public void BrowserSaveFile(string filename, string suggestedFilename)
		{
			PrepareResponseObject(suggestedFilename);
			// filename is a path on the server. Its contents are sent under the suggested name.
			m_context.Response.WriteFile(filename);

			CloseResponse();
		}
	}
}
