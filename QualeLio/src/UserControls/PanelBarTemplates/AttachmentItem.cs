/*
 * Holds one attachment's file path, file name, size, content ID and link as public fields, and
 * renders them as newline-separated text.
 */
namespace QualeLio.UserControls.PanelBarTemplates
{
    public class AttachmentItem
    {
        #region Variables
        public int     size        = 0;
        public string  filePath    = string.Empty;
        public string  fileName    = string.Empty;
        public string  link        = string.Empty;
        public string  contentID   = string.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AttachmentItem class.
        /// </summary>
        public AttachmentItem(string filePath, string fileName, int size, string contentID, string link)
        {
            this.fileName = fileName;
            this.filePath = filePath;
            this.size = size;
            this.contentID = contentID;
            this.link = link;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Each field, including the last, ends with a newline, in the order name, path, size,
            // content ID, link.
            return string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n", fileName, filePath, size, contentID, link);
        }
        #endregion
    }
}
