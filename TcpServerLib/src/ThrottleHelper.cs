/*
 * Tracks bounce-based throttling per domain, in enterprise mode only. ReportThrottleValue feeds
 * bounce counts into each domain's watcher. CheckIsThrottled compares the watcher's total with the
 * domain's hourly maximum and, when the maximum is reached, records a violation and a throttled
 * connection. The counters, the cached Mailman and the violation dictionary are static, so every
 * caller shares them.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace TcpServerLib
{
    public partial class ThrottleHelper
    {
        /// <summary>
        /// Keyed by the trimmed, lower-case domain name; ReportThrottleViolation reads the stored
        /// time to decide whether to count a violation.
        /// </summary>
        private static Dictionary<string, DateTime> throttleEventDict = new Dictionary<string, DateTime>();

        private static long throttleViolations_BouncesReceived = 0;
        public static long ThrottleViolations_BouncesReceived
        {
            get { return throttleViolations_BouncesReceived; }
        }

        private static long throttledConnections_BouncesReceived = 0;
        public static long ThrottledConnections_BouncesReceived
        {
            get { return throttledConnections_BouncesReceived; }
        }

        private static Mailman _mailman = null;
        /// <summary>
        /// Fetches the Mailman on first use and caches it in the static field.
        /// </summary>
        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();

                return _mailman;
            }
        }

        private static string _bounceThrottleTypeFriendlyName = "";
        /// <summary>
        /// The resource string is looked up until a non-empty result is cached.
        /// </summary>
        private static string BounceThrottleTypeFriendlyName
        {
            get
            {
                if (_bounceThrottleTypeFriendlyName.Length == 0)
                    _bounceThrottleTypeFriendlyName = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottleEvent_BouncesReceived");

                return _bounceThrottleTypeFriendlyName;
            }
        }
        

        /// <summary>
        /// Returns True when the given domain has passed a defined throttle threshold
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static bool CheckIsThrottled(Domain domain)
        {
            // When not in enterprise mode, or when the domain's limit is disabled, nothing is
            // reported and the result is always false.
            if (!mailman.IsEnterprise || !domain.settings.maxBouncesReceivedPerHourEnabled)
                return false;

            long throttleAmount = domain.throttleWatcher_BouncesIn.Total;
            // Uses >=, so with a maximum of 100 a total of exactly 100 already throttles.
            if (throttleAmount >= domain.settings.maxBouncesReceivedPerHour)
            {
                ReportThrottleViolation(domain);
                ReportConnectionThrottled(domain);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Reports the throttle value so it will be included in the throttle watching
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="value"></param>
        public static void ReportThrottleValue(Domain domain, int value)
        {
            if (!mailman.IsEnterprise)
                return;

            // Outside enterprise mode, values are dropped and never reach the watcher.
            domain.throttleWatcher_BouncesIn.ReportValue(value);
        }

        /// <summary>
        /// Report to the counters that the connection was throttled
        /// </summary>
        /// <param name="domain"></param>
        private static void ReportConnectionThrottled(Domain domain)
        {
            // Interlocked keeps concurrent increments of this shared static counter from being
            // lost.
            System.Threading.Interlocked.Increment(ref throttledConnections_BouncesReceived);
            mailman.AddDomainStat(domain.name, DomainStatType.BounceThrottleConnections, 1);
        }

        private static void ReportThrottleViolation(Domain domain)
        {
            string domainName = domain.name.Trim().ToLowerInvariant();
            // When the domain has an entry, the method returns early if that stored time is
            // earlier than one hour from now, so nothing is counted or fired.
            if (throttleEventDict.ContainsKey(domainName))
            {
                DateTime violationTime = throttleEventDict[domainName];
                if (DateTime.Now.AddHours(1.0) > violationTime)
                    return;
            }

            System.Threading.Interlocked.Increment(ref throttleViolations_BouncesReceived);
            mailman.AddDomainStat(domain.name, DomainStatType.BounceThrottleViolations, 1);

            List<EvbeDex.Events.EventArgument> eventArguments = new List<EvbeDex.Events.EventArgument>();
            eventArguments.Add(new EvbeDex.Events.EventArgumentString("domain", domain.name));
            eventArguments.Add(new EvbeDex.Events.EventArgumentString("throttlelimittype", BounceThrottleTypeFriendlyName));
            // Fires the event with the domain name and the cached friendly name of the throttle
            // type as arguments.
            mailman.eventManager.FireEvent(20009, eventArguments);

        }
    }
}
