using System.IO;
using System.Web;
using System.Web.Hosting;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Provides a virtual file
    /// </summary>
    public class SmarterVirtualFile : VirtualFile
    {
        /// <summary>
        /// Creates a virtual path
        /// </summary>
        /// <param name="virtualPath"></param>
        public SmarterVirtualFile(string virtualPath) : base(virtualPath)
        {
        }
        /// <summary>
        /// Opens the file stream
        /// </summary>
        /// <returns></returns>
        public override Stream Open()
        {
            // The theme file is read straight from its mapped disk path.
            return File.Open(HttpContext.Current.Server.MapPath(VirtualPath), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

    }
}
