/*
 * Names the four mail folders: inbox, deleted, junk and sent.
 */
namespace QualeLio.HelperClasses
{
    public enum SmarterMailFolderName
    {
        Inbox,
        Deleted,
        Junk,
        Sent
    }
}
