namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Used in custom rules.
    /// </summary>
    public class CustomVariable
    {
        /// <summary>
        /// Variable name.
        /// </summary>
        public string name = "";
        /// <summary>
        /// Variable value.
        /// </summary>
        public string val = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomVariable(string name, string val)
        {
            this.name = name;
            this.val = val;
        }
    }
}
