/*
 * Holds the redirect and exp modifier values read from one SPF record.
 */
namespace EvbeDex.ZallaLio.SPF
{

    public class Modifier
    {

        #region Data Members

        public string redirect = "";
        public string exp = "";

        #endregion

    }

}
