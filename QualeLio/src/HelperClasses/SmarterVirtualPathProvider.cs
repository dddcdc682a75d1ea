using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Provide virtual directories and files for custom themes
    /// </summary>
    public class SmarterVirtualPathProvider : VirtualPathProvider
    {
        /// <summary>
        /// Get the virtual file
        /// </summary>
        /// <param name="virtualPath"></param>
        /// <returns></returns>
        public override VirtualFile GetFile(string virtualPath)
        {
            return base.GetFile(virtualPath);
        }
        /// <summary>
        /// Gets the directory for verification/caching
        /// </summary>
        /// <param name="virtualDir"></param>
        /// <returns></returns>
        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            // Any path containing "/App_Themes/" is listed straight from disk, so theme folders
            // added after startup are found.
            if (virtualDir.Contains("/App_Themes/"))
            {
                return new SmarterVirtualDirectory(virtualDir);
            }
            return base.GetDirectory(virtualDir);
        }
        /// <summary>
        /// Gets the physical path for the directory
        /// </summary>
        /// <param name="virtualDir"></param>
        /// <returns></returns>
        public string GetPhysicalName(string virtualDir)
        {
            // Maps a virtual path to its physical path with Windows separators. For example,
            // "/App_Themes/Blue" becomes "<app root>\App_Themes\Blue".
            return Path.Combine(HostingEnvironment.ApplicationPhysicalPath, virtualDir.TrimStart('/').Replace('/', '\\'));
        }
    }
}
