namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Update targets with explicit values; UserSettings = 0 is the default and Both is 2.
    /// </summary>
    public enum GlobalUserUpdateType
    {
        UserSettings = 0,
        UserDefaults = 1,
        Both = 2
    }
}
