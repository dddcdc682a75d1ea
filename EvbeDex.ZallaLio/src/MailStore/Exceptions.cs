/*
 * Declares two exceptions that take no arguments and whose Message property always returns fixed
 * text: one for a name that is already taken and one for a name the mail server reserves.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
    public class NameInUseException : System.Exception
    {
        public override string Message
        {
            get
            {
                return "The name is already in use";
            }
        }

        public NameInUseException()
        {
        }
    }

    public class NameReservedException : System.Exception
    {
        public override string Message
        {
            get
            {
                return "The name is reserved in SmarterMail";
            }
        }

        public NameReservedException()
        {
        }
    }
}
