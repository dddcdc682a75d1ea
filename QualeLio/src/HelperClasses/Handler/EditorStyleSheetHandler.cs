namespace QualeLio.HelperClasses.Handler
{
    using System.Web ;
    using System.Web.SessionState ;
    using System.Text;
    using System.Web.UI ;
    using Telerik.WebControls;
    using Telerik.WebControls.RadEditorUtils;    
	using EvbeDex.Web.HttpHandlers;
    using EvbeDex.ZallaLio.Remoting;

    /// <summary>
    /// StyleSheetHandler is used to create a css stylesheet based on the user's mail rendering settings.
    /// </summary>
    public class EditorStyleSheetHandler : HttpHandlerBase, IReadOnlySessionState, IRequiresSessionState
    {
        /// <summary>
        /// Read fresh on each use, so one stylesheet request reads the settings twice, once for the
        /// font face and once for the size.
        /// </summary>
        private static UserMailSettingsData UsersSettings 
        { 
            get
            {
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); 
            }
        }

        /// <summary>
        /// Shared by the response content type and ContentMimeType so both always agree.
        /// </summary>
        string _mimeText = "text/css";   

        /// <summary>
        /// Handle the request
        /// </summary>
        public override void HandleRequest(HttpContext context)
        {                       
            context.Response.ContentType = _mimeText;
            context.Response.Output.WriteLine(GetCss("body"));         
        }

        /// <summary>
        /// returns an RadEditor CSS file with a body reference
        /// </summary>
        /// <param name="classname">class to attach the font classname to - generally this will be body</param>
        /// <returns>string version of Css file</returns>
        public static string GetCss(string classname)
        {
            StringBuilder sb = new StringBuilder();
            //the following is a fix for the way wrong word highlighting is currently done
            sb.AppendFormat(".RadEWrongWord {{ background-color: yellow; }}\r\n{0} {{ padding: 10px; font-family: {1}; font-size: {2}; }}",classname, GetFontFace(), GetFontSize());
            return sb.ToString();
        }

        /// <summary>
        /// Gets a properly formed font-face
        /// </summary>
        /// <returns>Font Family</returns>
        private static string GetFontFace()
        {
            // Error catching in case something went wrong with the settings load
            string fontFamily = "Tahoma, Geneva, sans-serif";
            // Any failure while loading the settings, such as no current user when the handler is
            // called without a login, leaves the default font family.
            try
            {
                fontFamily = UsersSettings.composeFont;
            }
            catch
            {
                //errors on the font => defaults
            }   
            return fontFamily;
        }
        
        /// <summary>
        /// Gets a properly formed font-size
        /// </summary>
        /// <returns>font-size</returns>
        private static string GetFontSize()
        {
            // Error catching in case something went wrong with the settings load
            string fontSize = "10pt";
            try
            {
                // Same fallback as the font face: the default "10pt" stays when the settings
                // cannot be read.
                fontSize = UsersSettings.composeFontSize;
            }
            catch
            {
                //errors on the size => defaults
            }   
            return fontSize;
        }

        /// <summary>
        /// Gets a properly formed front-end string with the sent variable desginated in it.
        /// </summary>
        /// <returns>opening font tag with font-family and font-size inside.</returns>
        public static string GetDivBlock()
        {
            StringBuilder sb = new StringBuilder();
            // The values are inserted into the style attribute without encoding, so the tag is
            // only as well formed as the stored settings.
            sb.AppendFormat("<font style=\"font-family: {0}; font-size: {1}\">", GetFontFace(), GetFontSize());
            return sb.ToString();
        }


        /// <summary>
        /// Validates the required parameters
        /// </summary>
        public override bool ValidateParameters(HttpContext context) 
        {
            return true;
        }

        /// <summary>
        /// The css file does not currently require a user be logged in - this is for use with popups etc.
        /// </summary>
        public override bool RequiresAuthentication
        {
            get { return false; }
        }

        /// <summary>
        /// The content type is text.
        /// </summary>
        public override string ContentMimeType
        {
            get { return _mimeText; }
        }

        /// <summary>
        /// Set the cache policy
        /// </summary>
        public override void SetResponseCachePolicy(HttpCachePolicy cache)
        {
            // Not cached, so a change to the user's font settings shows up on the next editor
            // load.
            cache.SetCacheability(HttpCacheability.NoCache);
        }
    }
}
