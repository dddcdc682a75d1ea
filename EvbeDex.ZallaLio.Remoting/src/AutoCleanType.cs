/*
 * Serializable cleanup kinds numbered implicitly from 0, so Mailbox is 3.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;

    [Serializable]
    public enum AutoCleanType
    {
        Size,
        Date,
        FolderSize,
        Mailbox
    }
}
