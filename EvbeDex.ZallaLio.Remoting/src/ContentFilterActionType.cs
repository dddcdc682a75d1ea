namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Filter action kinds with explicit values; None = 0 is also the default value.
    /// </summary>
    public enum ContentFilterActionType
    {
        None = 0,
        Delete = 1,
        Forward = 2,
        Bounce = 3,
        MoveToFolder = 4,
        AddHeader = 5,
        PrefixSubject = 6,
        CopyToAddress = 7
    }
}
