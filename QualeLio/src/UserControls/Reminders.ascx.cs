/*
 * Declares the Reminders class, which holds a literal, a dismiss-all button and an event UID text
 * box, but has no base class and no methods.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using EvbeDex.HyperControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.UserControls
{
    public class Reminders
    {
        protected Literal Literal1;
        protected SkinTextImageButton DismissAllButton;
        protected TextBox EvtUID;
    }
}
