/*
 * Delete behaviors; the zero default is MoveToDeletedFolder, not the member named Default.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum DeleteOptionType
    {
        MoveToDeletedFolder = 0,
        AutoPurge = 1,
        MarkDeleted = 2,
        MarkDeletedAndHide = 3,
        /// <summary>
        /// Counts on from 3, so Default is 4, None is 11 and SoftDelete is 14.
        /// </summary>
        Default,
        DeleteSeconds,
        DeleteToFolder,
        EmptyTrash,
        HardDelete,
        MoveToFolder,
        MoveToTrash,
        None,
        RetainSeconds,
        ShiftDelete,
        SoftDelete
    }
}
