/*
 * Hands out gateways in turn from a list that Add fills and Clear empties, with Clear also
 * restarting the rotation.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
    public class GatewayRoundRobinList
    {
        private List<Gateway> gatewayList = new List<Gateway>();
        private int index = 0;

        public void Clear()
        {
            gatewayList.Clear();
            index = 0;
        }

        public void Add(Gateway gateway)
        {
            gatewayList.Add(gateway);
        }

        public Gateway GetGateway()
        {
            if (gatewayList.Count == 0)
                return null;

            // With three gateways, calls return items 0, 1, 2 and then 0 again, and an empty list
            // returns null.
            if (index >= gatewayList.Count)
                index = 0;

            Gateway result = gatewayList[index];
            index++;

            return result;
        }
    }
}
