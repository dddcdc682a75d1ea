/*
 * Sets up the remoting server in its static constructor. It loads remoting settings from the
 * application's config file and registers the Servers, Mail and Spool single-call services. It
 * then opens a TCP channel and an IPC channel that share one binary formatter sink. Start and Stop
 * have empty bodies, so calling Start only makes sure the static constructor has run, once, on
 * first use of the class.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Ipc;
using System.Collections;
using System.Threading;

namespace EvbeDex.ZallaLio.Remoting
{
    public class RemoteManager
    {
        static TcpServerChannel TCPchannel;
        static IpcServerChannel IPCchannel;

        static RemoteManager()
        {
            try
            {
                // Any error while reading the config file is swallowed, so the registrations below
                // still happen when the file has no usable remoting section.
                RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
            }
            catch
            {
            }

            //Register the three services served by the remoting server
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Servers), "Servers", WellKnownObjectMode.SingleCall);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Mail), "Mail", WellKnownObjectMode.SingleCall);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteSpool), "Spool", WellKnownObjectMode.SingleCall);

            Hashtable channelProperties = new Hashtable();
            // Low is the .NET remoting type filter level, which limits the types the binary
            // formatter deserializes from clients.
            channelProperties["typeFilterLevel"] = "Low";
            BinaryServerFormatterSinkProvider sinkProvider = new BinaryServerFormatterSinkProvider(channelProperties, null);

            // Tries up to 20 times, 500 ms apart (about 10 seconds at most). If every attempt
            // fails, TCPchannel stays null, nothing is registered for TCP, and the IPC channel is
            // still attempted.
            for (int i = 0; i < 20; i++)
            {
                try
                {
                    TCPchannel = new TcpServerChannel("ZallaLio", 17001, sinkProvider);
                }
                catch
                {
                    Thread.Sleep(500);
                    continue;
                }

                break;
            }

            if (TCPchannel != null)
                ChannelServices.RegisterChannel(TCPchannel, false);

            channelProperties = new Hashtable();
            channelProperties["exclusiveAddressUse"] = "false";
            channelProperties["portName"] = "ZallaLio";
            channelProperties["authorizedGroup"] = LocalizedGroupNames.GetUserName("S-1-1-0");
            // Under Mono no IPC server channel can be made once the TCP channel is registered (its
            // constructor fails with NotSupportedException inside a TargetInvocationException); there
            // the service is served over TCP only.
            try
            {
                IPCchannel = new IpcServerChannel(channelProperties, sinkProvider);

                ChannelServices.RegisterChannel(IPCchannel, false);
            }
            catch (System.Reflection.TargetInvocationException)
            {
            }
        }

        public static void Start()
        {

        }

        public static void Stop()
        {

        }


    }//Class

}//Namespace
