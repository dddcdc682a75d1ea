using System;

namespace EvbeDex.ZallaLio.Remoting.Sharing
{
    /// <summary>
    /// The different types of rights that a user can give to their folders
    /// </summary>
    [Serializable]
    public enum SharingPermission : int
    {
        /// <summary>
        /// No rights to a folder
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Read rights to a folder
        /// </summary>
        Read = 0x00000002,

        /// <summary>
        /// Availability to a calendar folder
        /// </summary>
        CalendarAvailability = 0x00000004,

        /// <summary>
        /// Full rights (read and write) to a folder
        /// </summary>
        Full = 0x00000008
    }

    /// <summary>
    /// The different type of rights that you can ask for as a sharee
    /// </summary>
    [Serializable]
    public enum ShareAccess : int
    {
        /// <summary>
        /// No access
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Checks if the share has availability rights
        /// </summary>
        Availability = 0x00000002,

        /// <summary>
        /// Checks if the share has read rights
        /// </summary>
        Read = 0x00000004,

        /// <summary>
        /// Checks if the share has read/write rights
        /// </summary>
        Full = 0x00000008,
        ReadWrite = 0x00000006,

        /// <summary>
        /// Full rights, deleting included
        /// </summary>
        Delete = Full,
        Edit = 0x00000010,
        Survey = 0x00000020,
        Write = 0x00000040
    }

    /// <summary>
    /// The different types of shareable objects in webmail
    /// </summary>
    [Serializable]
    public enum SharingItem
    {
        /// <summary>
        /// An undefined item
        /// </summary>
        Undefined,

        /// <summary>
        /// A folder type item
        /// </summary>
        Folder,

        /// <summary>
        /// A contact type item
        /// </summary>
        AddressBook,

        /// <summary>
        /// A calendar type item
        /// </summary>
        Calendar,

        /// <summary>
        /// A task type item
        /// </summary>
        Tasks,

        /// <summary>
        /// A note type item
        /// </summary>
        Notes,
        CalendarEvents,
        Contact,
        DocumentFolder,
        MailFolder,
        Task,
        Unknown,
        Settings,
        Note = Notes,
        Mail = MailFolder,
        // the service names a user's mail folder share Mailbox, the web interface Folder
        Mailbox = Folder
    }
}
