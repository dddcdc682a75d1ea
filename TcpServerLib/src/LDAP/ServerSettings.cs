/*
 * Configures the LDAP server on top of TcpServerSettings. It holds the listening endpoints,
 * command and session timeouts in seconds, and an optional Log with its flush settings.
 * ExtraSessionSettings is a separate holder for two timeout integers.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP
{
    public sealed class ServerSettings : TcpServerSettings
    {
        private int _commandTimeout;
        private int _sessionTimeout;
        private Log _logger;
        private bool _maintainOwnLogFlushing;
        /// <summary>
        /// An sbyte, so the interval can hold at most 127 seconds.
        /// </summary>
        private sbyte _logFlushIntervalInSeconds;
        private ArrayList _endPoints;

        public ServerSettings()
        {
            // Defaults are a 10-second command timeout, a 60-second session timeout, a 15-second
            // flush interval and no logger.
            _commandTimeout = 10;
            _sessionTimeout = 60;
            _logger = null;
            _endPoints = new ArrayList();
            _maintainOwnLogFlushing = false;
            _logFlushIntervalInSeconds = 15;
        }

        public void AddIpAddress(string ip, ushort port)
        {
            // IPAddress.Parse throws FormatException on text that isn't an IP address.
            _endPoints.Add(new IPEndPoint(IPAddress.Parse(ip), port));
        }

        public void AddIpAddress(IPAddress ip, ushort port)
        {
            _endPoints.Add(new IPEndPoint(ip, port));
        }

        public void AddHost(string host, ushort port)
        {
            // Every address the DNS lookup returns gets an endpoint on the same port, so a host
            // with both an IPv4 and an IPv6 address adds two.
            IPAddress[] hostAddresses = Dns.GetHostEntry(host).AddressList;
            foreach (IPAddress ip in hostAddresses)
            {
                AddIpAddress(ip, port);
            }
        }

        public IPEndPoint[] EndPoints
        {
            // Builds a new array on each call, so changing the returned array doesn't change the
            // stored endpoints.
            get { return _endPoints.ToArray(typeof(IPEndPoint)) as IPEndPoint[]; }
        }

        public int CommandTimeoutInSeconds
        {
            get { return _commandTimeout; }
            set { _commandTimeout = value; }
        }

        public int SessionTimeoutInSeconds
        {
            get { return _sessionTimeout; }
            set { _sessionTimeout = value; }
        }

        /// <summary>
        /// Enabling creates a new Log from the path and the level cast to int. Disabling drops the
        /// logger and the own-flushing flag but keeps the last flush interval.
        /// </summary>
        public void SetLogging(bool enable, LogLevels level, string path, bool maintainOwnLogFlushing, sbyte logFlushIntervalInSeconds)
        {
            if (enable)
            {
                _logger = new Log(path, (int)level);
                _maintainOwnLogFlushing = maintainOwnLogFlushing;
                _logFlushIntervalInSeconds = logFlushIntervalInSeconds;
            }
            else
            {
                _logger = null;
                _maintainOwnLogFlushing = false;
            }
        }

        public bool MaintainsOwnLogFlushing
        {
            get { return _maintainOwnLogFlushing; }
        }

        public sbyte LogFlushInterval
        {
            get { return _logFlushIntervalInSeconds; }
        }

        public Log Logger
        {
            get { return _logger; }
        }
    }

    /// <summary>
    /// Both values start at 0 because the constructor sets nothing, and nothing here converts them
    /// from ServerSettings' second-based timeouts.
    /// </summary>
    internal class ExtraSessionSettings
    {
        private int _commandTimeout;
        private int _sessionTimeout;
        
        public ExtraSessionSettings()
        {
        }
        
        public int msCommandTimeout
        {
            get { return _commandTimeout; }
            set { _commandTimeout = value; }
        }

        public int msSessionTimeout
        {
            get { return _sessionTimeout; }
            set { _sessionTimeout = value; }
        }
    }
}
