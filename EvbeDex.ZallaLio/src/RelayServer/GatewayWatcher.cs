/*
 * Polls each enabled gateway flagged as a ZallaLio server for its spool message count on a
 * background thread, about once a minute. Each pass builds fresh GatewayWatchItem objects from the
 * current settings, queries each server's admin web service, and then swaps the whole list in, so
 * readers of GatewayWatchItems get a copy of the last pass. Start launches the thread, and Stop
 * only clears the flag the loop checks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Spool count result for one gateway. A failed query leaves spoolCount at 0 with the success
    /// flag false, so callers can tell a failure from an empty spool.
    /// </summary>
    public class GatewayWatchItem
    {
        public Gateway gateway;
        public int spoolCount;
        public bool successfullyRetrievedSpoolCount;
    }

    public class GatewayWatcher
    {
        private bool isRunning = false;
        private Thread runThread = null;
        private Mailman _mailman = null;

        private List<GatewayWatchItem> watchItemList = new List<GatewayWatchItem>();

        private Mailman mailman { get {
            if (_mailman == null)
                _mailman = Mailman.Get();

            return _mailman; } }



        public GatewayWatchItem[] GatewayWatchItems
        {
            get { return watchItemList.ToArray(); }
        }



        public void Start()
        {
            if (!isRunning)
            {
                runThread = new Thread(new ThreadStart(Run));
                runThread.Start();
            }
        }

        /// <summary>
        /// The thread notices within about a second while sleeping, or once the web service call in
        /// progress returns.
        /// </summary>
        public void Stop()
        {
            isRunning = false;
        }

        private void Run()
        {
            isRunning = true;

            try
            {
                while (isRunning)
                {
                    List<GatewayWatchItem> tempWatchItems = new List<GatewayWatchItem>();
                    Gateway[] gateways = mailman.settings.gatewayCollection.Gateways;
                    foreach (Gateway gateway in gateways)
                    {
                        if (gateway.enabled && gateway.isZallaLioServer)
                        {
                            GatewayWatchItem gatewayWatchItem = new GatewayWatchItem();
                            gatewayWatchItem.gateway = gateway;
                            tempWatchItems.Add(gatewayWatchItem);
                        }
                    }

                    foreach (GatewayWatchItem watchItem in tempWatchItems)
                    {
                        if (!isRunning)
                            break;
                        UpdateWatchItem(watchItem);
                    }

                    // If Stop broke the loop early, the list is still swapped in, with the
                    // unqueried items left at 0 and marked not successful.
                    watchItemList = tempWatchItems;

                    // Loop instead of thread sleeping so when we stop, we don't hang around waiting for the thread
                    for (int i = 0; i < 60 && isRunning; i++)
                        Thread.Sleep(1000);
                }
            }
            catch { }
            finally
            {
                // Any exception ends the thread and leaves isRunning false, so Start can launch a
                // new one.
                isRunning = false;
            }
        }

        private void UpdateWatchItem(GatewayWatchItem gatewayWatchItem)
        {
            try
            {
                svcServerAdmin server = new svcServerAdmin();
                server.Url = GetServerAdminWebServiceUrl(gatewayWatchItem.gateway.smUrl);
                MessageCountResult result = server.GetSpoolMessageCount(gatewayWatchItem.gateway.smUserName, gatewayWatchItem.gateway.smPassword);
                gatewayWatchItem.spoolCount = result.messageCount;
                gatewayWatchItem.successfullyRetrievedSpoolCount = true;
            }
            catch 
            {
                gatewayWatchItem.spoolCount = 0;
                gatewayWatchItem.successfullyRetrievedSpoolCount = false;
            }
        }

        private string GetServerAdminWebServiceUrl(string gatewayAddress)
        {
            string urlAddress = gatewayAddress.Trim();
            string lowerAddress = gatewayAddress.Trim().ToLowerInvariant();
            if (!lowerAddress.StartsWith("http://") && !lowerAddress.StartsWith("https://"))
                urlAddress = "http://" + urlAddress;

            urlAddress += "/Services/svcServerAdmin.asmx";
            urlAddress = urlAddress.Replace("//Services", "/Services");

            return urlAddress;
        }
    }
}
