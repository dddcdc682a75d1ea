/*
 * Pairs an SPF result type, None by default, with explanation text.
 */
namespace EvbeDex.ZallaLio.SPF
{

    public class SPFCheckResult
    {

        #region Constructors

        public SPFCheckResult()
        {
        }

        #endregion

        #region Data Members

        public SPFCheckResultType type = SPFCheckResultType.None;
        public string explanation = "";

        #endregion

    }

}
