/*
 * Authentication kinds as integers; members without values count on from 1, so Plain is 3.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum AuthenticationType
    {
        SmarterMail = 0,
        MicrosoftActiveDirectory = 1,
        POPBeforeSMTPRestricted,
        Plain,
        SMTPAuth,
        SMTPAuthentication,
        /// <summary>
        /// Shares value 1 with the member it names, so the two compare equal.
        /// </summary>
        WindowsDomain = MicrosoftActiveDirectory
    }
}
