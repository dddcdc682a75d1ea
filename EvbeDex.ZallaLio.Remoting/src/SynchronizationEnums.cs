using System.Web;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Options of the different spool status
    /// </summary>
    public enum SpoolMessageStatus
    {
        /// <summary>
        /// Still writing to the file
        /// </summary>
        Writing,

        /// <summary>
        /// A delay has been created for the message
        /// </summary>
        Delay,

        /// <summary>
        /// The message is for a spool executable service (js/vbs/etc..)
        /// </summary>
        SpoolExecutable,

        /// <summary>
        /// The message is in the middle of virus/spam scanning
        /// </summary>
        SpamCheck,

        /// <summary>
        /// The message is being delivered locally
        /// </summary>
        LocalDelivery,

        /// <summary>
        /// The message is being delivered remotely
        /// </summary>
        RemoteDelivery,

        /// <summary>
        /// The message is being processed for a remote delivery
        /// </summary>
        RemoteDeliveryProcessing,
        Busy,
        Complete,
        Failed,
        Normal,
        Processing,
        UnDeliv,
        Waiting
    }

    /// <summary>
    /// The state of the recipients
    /// </summary>
    public enum SpoolMessageRecipientStatus
    {
        /// <summary>
        /// All recipients have been completed
        /// </summary>
        Completed,
        /// <summary>
        /// Some recipients are pending
        /// </summary>
        Pending,
        Successful
    }
}
