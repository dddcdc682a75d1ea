namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The different types of users groups
    /// </summary>
    public enum UserGroupType
    {
        /// <summary>
        /// The default user group for the domain
        /// </summary>
        Everyone,

        /// <summary>
        /// The administrator user group
        /// </summary>
        Administrator,

        /// <summary>
        /// A custom made user group
        /// </summary>
        Custom,
        Admin
    }
}
