/*
 * Reads the stylesheet at Path line by line and wraps it in a style element for inlining into a
 * page. The text accumulates in renderer, which is never cleared here, so a second call returns
 * the earlier output followed by the new one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvbeDex.ReportEngine.FileIO
{
    /// <summary>
    /// Summary description for CssLoad
    /// </summary>
    public class CssLoad
    {
        #region Private Members

        private string path;
        private StringBuilder renderer;
        private StreamReader sr;

        #endregion Private Members

        #region Constructors

        public CssLoad()
        {
            path = "";
            renderer = new StringBuilder();
        }

        #endregion Constructors

        #region Public Methods

        public string GetCssCode()
        {
            try
            {
                renderer.AppendLine("<style type='text/css'>");
                // If opening or reading fails, the catch returns an empty string, but the opening
                // style tag stays in renderer.
                sr = new StreamReader(path);
            
                while (!sr.EndOfStream)
                {
                    renderer.AppendLine(sr.ReadLine());
                }
                sr.Close();
                renderer.Append("</style>");

                return renderer.ToString();
            }
            catch (Exception)
            { return ""; }
        }

        #endregion Public Methods

        #region Properties

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public StringBuilder Renderer
        {
            get { return renderer; }
            set { renderer = value; }
        }
        #endregion Properties
    }
}
