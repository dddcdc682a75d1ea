/*
 * Logging entry points: the shorter overloads fill in the INFORMATION level or a null file and
 * forward to the four-argument LogEvent. That overload writes only the message text to the
 * console, so neither level nor file changes the output.
 */
using System;

namespace EvbeDex.ZallaLio.DomainKeys
{
    public class Logger
    {
        public const string DomainKeysLogFile = @"c:\syslog\DomainKeys.log";

        public enum LogLevel
        {
            ERROR = 0,
            WARNING = 1,
            INFORMATION = 2
        }

        /* since .net 1.0 is invalid to use default parameters */
        public static void LogEvent(string strError)
        {
            LogEvent(LogLevel.INFORMATION, null, strError);
        }

        public static void LogEvent(string file, string strError)
        {
            LogEvent(LogLevel.INFORMATION, file, strError);
        }

        public static void LogEvent(LogLevel level, string strError)
        {
            LogEvent(level, null, strError);
        }

        public static void LogEvent(LogLevel level, string file, string strError)
        {
            Console.WriteLine(strError);
        }
    } // class
} // namespace
