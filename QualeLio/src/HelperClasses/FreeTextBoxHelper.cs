using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Summary description for FreeTextBoxHelper.
    /// </summary>
    public class FreeTextBoxHelper
    {
        /// <summary>
        /// Has no members beyond an empty constructor.
        /// </summary>
        public FreeTextBoxHelper()
        {
        }
    }
}
