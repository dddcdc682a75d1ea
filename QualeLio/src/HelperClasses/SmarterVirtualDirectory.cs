/*
 * Serves a theme folder as a virtual directory. The constructor maps the virtual path to a
 * physical folder once. Children and Files list that folder's files, without subfolders, as
 * SmarterVirtualFile objects. Each object's virtual path is rebuilt from its physical path.
 * Directories is always empty, and Name returns the physical path, not a virtual name.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Collections.Generic;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Creates a virtual directory of files for the themes
    /// </summary>
    public class SmarterVirtualDirectory : VirtualDirectory
    {
        /// <summary>
        /// This is the physical folder resolved at construction. It needs a current HttpContext to
        /// exist when the object is created.
        /// </summary>
        string _fullPath;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="virtualPath"></param>
        public SmarterVirtualDirectory(string virtualPath) : base(virtualPath)
        {
            _fullPath = HttpContext.Current.Server.MapPath(VirtualPath);
        }

        /// <summary>
        /// This is a case-insensitive replace of every occurrence of pattern. The pattern must be
        /// non-empty, since its length is used as a divisor.
        /// </summary>
        private string ReplaceEx(string original, string pattern, string replacement)
        {
            int count, position0, position1;
            count = position0 = position1 = 0;
            string upperString = original.ToUpperInvariant();
            string upperPattern = pattern.ToUpperInvariant();
            // The buffer grows by the most matches that could fit times the per-match growth. For
            // a 20-character original, a 10-character pattern and a 2-character replacement: 2 ×
            // (2 − 10) = −16, which Math.Max turns into 0, leaving a buffer of 20.
            int inc = (original.Length / pattern.Length) *
                      (replacement.Length - pattern.Length);
            char[] chars = new char[original.Length + Math.Max(0, inc)];
            while ((position1 = upperString.IndexOf(upperPattern,
                                              position0)) != -1)
            {
                for (int i = position0; i < position1; ++i)
                    chars[count++] = original[i];
                for (int i = 0; i < replacement.Length; ++i)
                    chars[count++] = replacement[i];
                position0 = position1 + pattern.Length;
            }
            // If there is no match, position0 is still 0 and the original string is returned
            // unchanged.
            if (position0 == 0) return original;
            for (int i = position0; i < original.Length; ++i)
                chars[count++] = original[i];
            return new string(chars, 0, count);
        }

        /// <summary>
        /// Converts a physical path to a virtual path
        /// </summary>
        /// <param name="Phys"></param>
        /// <returns></returns>
        public string PhysToVirtual(string Phys)
        {
            // The application root's physical path becomes "~/" and backslashes become slashes.
            // For example, root "D:\App\" and file "D:\App\App_Themes\Blue\a.css" give
            // "~/App_Themes/Blue/a.css".
            return (ReplaceEx(Phys, HttpContext.Current.Server.MapPath("~/"), "~/").Replace("\\", "/"));
        }

        /// <summary>
        /// Children files
        /// </summary>
        public override System.Collections.IEnumerable Children
        {
            get
            {
                ArrayList files = new ArrayList();
                
                // The folder is read on each access, so files added or removed show up the next
                // time.
                foreach (string file in Directory.GetFiles(_fullPath))
                {
                    files.Add(new SmarterVirtualFile(PhysToVirtual(file)));
                }
                
                return files;
            }
        }

        /// <summary>
        /// Child directories (none)
        /// </summary>
        public override System.Collections.IEnumerable Directories
        {
            get
            {
                ArrayList directories = new ArrayList();
                return directories;
            }
        }

        /// <summary>
        /// Denotes whether or not the file exists
        /// </summary>
        public bool Exists
        {
            get { return Directory.Exists(_fullPath); }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public override string Name
        {
            get { return _fullPath; }
        }

        /// <summary>
        /// Gets a collection of all files in the directory
        /// </summary>
        public override System.Collections.IEnumerable Files
        {
            get
            {
                ArrayList files = new ArrayList();
                
                foreach (string file in Directory.GetFiles(_fullPath))
                {
                    files.Add(new SmarterVirtualFile(PhysToVirtual(file)));
                }
                
                return files;
            }
        }
    }
}
