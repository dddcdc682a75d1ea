/*
 * Names each user setting that an update can target, every member pinned to an explicit value so
 * the numbers stay fixed however the list is ordered; the values run from 0 to 52 with no gaps or
 * duplicates, written in a mix of decimal and hexadecimal.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum GlobalUserUpdateFieldType
    {
        TimeZoneIndex = 0,
        MailboxSize = 1,
        WindowsDomainName = 2,
        LockPassword = 3,
        HideFromLdap = 4,
        ForwardingAddress = 5,
        DeleteMailOnForward = 6,
        PreviewAutoPreview = 7,
        PreviewUsePreview = 8,
        PreviewOnRight = 9,
        AutoPopupReminders = 10,
        DisableReminders = 11,
        EnableSounds = 12,
        SyncPanels = 13,
        PlusAddressingEnable = 14,
        PlusAddressingFolder = 15,
        /// <summary>
        /// Values switch to hexadecimal here; 0x10 is 16, right after PlusAddressingFolder = 15, so
        /// the run stays gapless.
        /// </summary>
        SortBy = 0x10,
        SortDescending = 0x11,
        MessagesPerPage = 0x12,
        UpcomingEventsDuration = 0x13,
        /// <summary>
        /// Decimal 20 sits between 0x13 (19) and 0x15 (21), so mixing bases does not break the
        /// sequence.
        /// </summary>
        MessageRefreshRateInSeconds = 20,
        ViewMessagesAs = 0x15,
        DeleteOption = 0x16,
        StartupPage = 0x17,
        OpenMessageInWindow = 0x18,
        PopupCalendars = 0x19,
        PopupContacts = 0x1a,
        PopupNotes = 0x1b,
        PopupTasks = 0x1c,
        ScrollMenu = 0x1d,
        DictionaryLanguage = 30,
        ComposeMethod = 0x1f,
        TextEncoding = 0x20,
        ForwardAs = 0x21,
        AutoSaveDraftTime = 0x22,
        HeaderDisplay = 0x23,
        ComposeFont = 0x24,
        ComposeFontSize = 0x25,
        ReplyMessageIndicator = 0x26,
        EmbedReplies = 0x27,
        PopupNewMessage = 40,
        CloseMessage = 0x29,
        SaveCopyAsSent = 0x2a,
        RequestReceipts = 0x2b,
        EnableDomainKeySigning = 0x2c,
        DisableGreylisting = 0x2d,
        UserEnablePopRetrieval = 0x2e,
        AuthType = 0x2f,
        MaxMessagesSentPerHour = 0x30,
        MaxMessagesSentPerHourEnabled = 0x31,
        MaxSmtpOutBandwidthPerHour = 50,
        MaxSmtpOutBandwidthPerHourEnabled = 0x33,
        /// <summary>
        /// 0x34 is 52, the highest value; a new member needs an unused value such as 0x35 (53) to
        /// stay unique.
        /// </summary>
        BlockImages = 0x34
    }
}
