/*
 * Picks a relay gateway for a message priority from the mail settings, cycling through the
 * gateways that serve that priority. GetGateway holds the shared lock, reloads the per-priority
 * lists when none are loaded yet or a minute has passed, and then asks the list for that priority
 * for its next gateway. LoadGateways rebuilds all ten lists in place from the enabled gateways, so
 * each reload restarts every rotation.
 */
using System;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
    public class GatewayManager
    {
        public static GatewayWatcher gatewayWatcher = new GatewayWatcher();

        /// <summary>
        /// Tick count of the last load; Environment.TickCount wraps around, which the unchecked
        /// subtraction in GetGateway tolerates.
        /// </summary>
        private static int lastChangeCheck = Environment.TickCount;
        private static Gateway[] gateways = null;
        private static object gatewayLockObj = new Object();
        private static GatewayRoundRobinList[] gatewayLists = new GatewayRoundRobinList[0];

        public static Gateway GetGateway(int priority)
        {
            lock (gatewayLockObj)
            {
                if (gateways == null || unchecked(Environment.TickCount - lastChangeCheck) > 60000)
                    LoadGateways();

                // Priorities 1 to 10 map to indexes 0 to 9, so priority 3 uses index 2, while 0 or
                // 11 fall outside and yield null.
                int gatewayListIndex = priority - 1;

                // See if it's within the valid range of our GatewayList array
                if (gatewayListIndex >= 0 && gatewayListIndex < gatewayLists.Length)
                {
                    Gateway gateway = gatewayLists[gatewayListIndex].GetGateway();
                    if (gateway != null)
                        return gateway;
                }
            }

            return null;
        }

        private static void LoadGateways()
        {
            // Monitor locks are re-entrant, so taking the lock again when called from GetGateway
            // does not block.
            lock (gatewayLockObj)
            {
                if (gatewayLists.Length != 10)
                {
                    gatewayLists = new GatewayRoundRobinList[10];
                    for (int i = 0; i < gatewayLists.Length; i++)
                        gatewayLists[i] = new GatewayRoundRobinList();
                }

                
                for (int i = 0; i < gatewayLists.Length; i++)
                    gatewayLists[i].Clear();


                Mailman mailman = Mailman.Get();

                Gateway[] tempGateways = mailman.settings.gatewayCollection.Gateways;
                System.Collections.Generic.List<Gateway> tempEnabledGateways = new System.Collections.Generic.List<Gateway>();
                foreach (Gateway gateway in tempGateways)
                {
                    if (gateway.enabled)
                    {
                        tempEnabledGateways.Add(gateway);
                        for (int i = 0; i < gatewayLists.Length; i++)
                        {
                            int pri = i + 1;

                            // Outside enterprise mode priority is ignored, and every enabled
                            // gateway joins all ten lists.
                            if (gateway.HandlesPriority(pri) || !mailman.IsEnterprise)
                                gatewayLists[i].Add(gateway);
                        }
                    }
                }
                gateways = tempEnabledGateways.ToArray();
                lastChangeCheck = Environment.TickCount;
            }
        }
    }
}
