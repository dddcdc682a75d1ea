/*
 * Converts option values and SMTP authentication bypass entries between the remoting layer's types
 * and the MailStore layer's types for the partial Mail class. Delete options are mapped in both
 * directions, authentication types only from remoting to MailStore, and bypass entries only from
 * MailStore to remoting. Each enum conversion starts from a fallback value, so an input that no
 * case matches still returns a defined member. The methods share no state and can be called in any
 * order.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Remoting.DataClasses;

    /// <summary>
    /// Mail management related to remoting
    /// </summary>
    public partial class Mail : MarshalByRefObject, IMail
    {
        #region remoting conversions
        /// <summary>
        /// Maps a MailStore delete option to the remoting member with the same name; for example,
        /// RetainSeconds becomes the remoting RetainSeconds.
        /// </summary>
        private DeleteOptionType GetDelOptRemotingLevel(EvbeDex.ZallaLio.MailStore.DeleteOptionType deleteOptionType)
        {
            // Fallback for any value outside the four cases below, such as an integer cast to the
            // enum.
            DeleteOptionType remotingDeleteOption = DeleteOptionType.Default;
            switch (deleteOptionType)
            {
                case EvbeDex.ZallaLio.MailStore.DeleteOptionType.RetainSeconds:
                    remotingDeleteOption = DeleteOptionType.RetainSeconds;
                    break;
                case EvbeDex.ZallaLio.MailStore.DeleteOptionType.DeleteSeconds:
                    remotingDeleteOption = DeleteOptionType.DeleteSeconds;
                    break;
                case EvbeDex.ZallaLio.MailStore.DeleteOptionType.EmptyTrash:
                    remotingDeleteOption = DeleteOptionType.EmptyTrash;
                    break;
                case EvbeDex.ZallaLio.MailStore.DeleteOptionType.Default:
                    remotingDeleteOption = DeleteOptionType.Default;
                    break;
            }

            return remotingDeleteOption;
        }


        #endregion
        #region MailStore conversions
        /// <summary>
        /// Only SMTPAuth and Plain are matched, so any other remoting value becomes the MailStore
        /// Plain.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.AuthenticationType GetDfltAuthMailStoreLevel(AuthenticationType authenticationType)
        {
            EvbeDex.ZallaLio.MailStore.AuthenticationType mailStoreAuthenticationType = EvbeDex.ZallaLio.MailStore.AuthenticationType.Plain;
            switch (authenticationType)
            {
                case AuthenticationType.SMTPAuth:
                    mailStoreAuthenticationType = EvbeDex.ZallaLio.MailStore.AuthenticationType.SMTPAuth;
                    break;
                case AuthenticationType.Plain:
                    mailStoreAuthenticationType = EvbeDex.ZallaLio.MailStore.AuthenticationType.Plain;
                    break;
            }
            return mailStoreAuthenticationType;
        }

        /// <summary>
        /// This is the inverse of GetDelOptRemotingLevel, so a round trip through both returns the
        /// same member for the four named options.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.DeleteOptionType GetDelOptMailStoreLevel(DeleteOptionType deleteOptionType)
        {
            EvbeDex.ZallaLio.MailStore.DeleteOptionType mailStoreDeleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptionType.Default;
            switch (deleteOptionType)
            {
                case DeleteOptionType.RetainSeconds:
                    mailStoreDeleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptionType.RetainSeconds;
                    break;
                case DeleteOptionType.DeleteSeconds:
                    mailStoreDeleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptionType.DeleteSeconds;
                    break;
                case DeleteOptionType.EmptyTrash:
                    mailStoreDeleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptionType.EmptyTrash;
                    break;
                case DeleteOptionType.Default:
                    mailStoreDeleteOption = EvbeDex.ZallaLio.MailStore.DeleteOptionType.Default;
                    break;
            }

            return mailStoreDeleteOption;
        }

        /// <summary>
        /// A null array throws at the foreach, a null element throws when its address is read, and
        /// an empty array yields an empty result.
        /// </summary>
        private DataClasses.SMTPAuthBypass[] ConvertToRemote(EvbeDex.ZallaLio.MailStore.SMTPAuthBypassMS[] items)
        {
            List<string> addresses = new List<string>();
            List<string> descriptions= new List<string>();

            // The two lists are filled in parallel, so index i in each refers to items[i]; the
            // second loop relies on this.
            foreach (EvbeDex.ZallaLio.MailStore.SMTPAuthBypassMS item in items)
            {
                addresses.Add(item.address);
                descriptions.Add(item.description);
            }

            // Capacity is preset to items.Length, which equals the number of entries in both
            // lists.
            List<EvbeDex.ZallaLio.Remoting.DataClasses.SMTPAuthBypass> tmpSMTPAuthBypass = new List<EvbeDex.ZallaLio.Remoting.DataClasses.SMTPAuthBypass>(items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                EvbeDex.ZallaLio.Remoting.DataClasses.SMTPAuthBypass t = new Remoting.DataClasses.SMTPAuthBypass();
                t.address = addresses[i];
                t.description = descriptions[i];
                tmpSMTPAuthBypass.Add(t);
            }

            // The result keeps the input order, one remoting object per MailStore entry.
            return tmpSMTPAuthBypass.ToArray();
        }
        #endregion
    }
}
