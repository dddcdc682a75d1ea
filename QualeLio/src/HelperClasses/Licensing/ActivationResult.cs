/*
 * Holds the outcome of a license activation attempt: a result code, a message and the license
 * data. The parameterless constructor leaves the code at NoLicenseKey, the message empty and
 * LicenseData null, and the other constructors set only the code, or the code and message.
 */
using EvbeDex.Licensing;

namespace QualeLio.HelperClasses.Licensing
{
    public class ActivationResult
    {
        public ResultCodes ResultCode = ResultCodes.NoLicenseKey;
        public string ResultMessage = "";
        public License LicenseData = null;

        public ActivationResult()
        { }

        public ActivationResult(ResultCodes code)
        {
            ResultCode = code;
        }

        public ActivationResult(ResultCodes code, string message)
        {
            ResultCode = code;
            ResultMessage = message;
        }
        
        /// <summary>
        /// The OK member comes first, so it is the enum's default value of zero.
        /// </summary>
        public enum ResultCodes
        {
            OK,
            NoLicenseKey,
            LicenseKeyInvalid,
            EmailAddressInvalid,
            PasswordInvalid,
            NoMoreActivations,
            LicenseKeyDisabled,
            LicenseKeyExpired,
            LicenseKeyWrongVersion,
            CommunicationProblem,
            OverServerLimit,
            OverSiteLimit,
            OverUserLimit,
            WrongVersion,
            WrongProduct,
            Other
        }
    }
}
