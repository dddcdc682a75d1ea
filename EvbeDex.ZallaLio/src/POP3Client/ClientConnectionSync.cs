using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Net.Security;
using System.Threading;

namespace EvbeDex.ZallaLio.POP3Client
{
    /// <summary>
    /// Generic class to handle connecting to a server and sending data.
    /// </summary>
    public class ClientConnectionSync
    {
        private IPAddress localIP;
        private IPAddress remoteIP;
        private int remotePort;

        private Socket socket;
        private SslStream sslStream;

        private int connectionId;

        public bool useSSL = false;

        /// <summary>
        /// Socket.Connected reflects the last socket operation, so a peer that has closed may still
        /// read as connected until the next send or receive.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (socket != null && socket.Connected)
                {
                    return true;
                }

                return false;
            }
        }

        public bool Available
        {
            get
            {
                if (socket != null && socket.Connected)
                {
                    return socket.Available > 0;
                }

                return false;
            }
        }

        public string hostName = "";

        /// <summary>
        /// Constructor.  Takes the remote IP address and port to connect to.
        /// </summary>
        public ClientConnectionSync(string remoteIpStr, int remotePort)
        {
            remoteIP = IPAddress.Parse(remoteIpStr);

            this.remotePort = remotePort;
        }

        /// <summary>
        /// Constructor.  Takes the local and remote IP and remote port to connect to.
        /// </summary>
        public ClientConnectionSync(string localIpStr, string remoteIpStr, int remotePort)
        {
            localIP = IPAddress.Parse(localIpStr);
            remoteIP = IPAddress.Parse(remoteIpStr);

            this.remotePort = remotePort;
        }


        /// <summary>
        /// Connect to the remote server
        /// </summary>
        public bool Connect(int connectionId)
        {

            this.connectionId = connectionId;

            try
            {
                IPEndPoint remoteEndPoint = new IPEndPoint(remoteIP, remotePort);

                // IPv4 only, so an IPv6 address parsed in the constructor fails to connect.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                if (localIP != null)
                {
                    IPEndPoint localEndPoint = new IPEndPoint(localIP, 0);
                    socket.Bind(localEndPoint);
                }

                socket.Connect(remoteEndPoint);

                if (useSSL)
                {
                    sslStream = new SslStream(new NetworkStream(socket));
                    // SslStream with no validation callback rejects certificates that do not
                    // validate for hostName, and Connect then returns false.
                    sslStream.AuthenticateAsClient(hostName);
                }
            }
            catch(Exception)
            {
                if (useSSL && socket != null)
                {
                    socket.Close();
                    return false;
                }
            }

            if (socket == null)
            {
                return false;
            }

            // In SSL mode a failed handshake closes the socket, so a connected result means
            // sslStream was authenticated.
            return socket.Connected;
        }

        /// <summary>
        /// Sends text string through the pipe.  Used to send CRLF terminated lines only.
        /// </summary>
        public void Send(string sendText)
        {
            this.SendLine(sendText);
        }

        public void SendLine(string line)
        {
            // Encoding.Default is the system code page, so non-ASCII characters in a user name or
            // password depend on the machine.
            byte[] bytes = Encoding.Default.GetBytes(line);

            if(useSSL)
            {
                sslStream.Write(bytes);
            }
            else
            {
                socket.Send(bytes);
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Close()
        {
            if (socket != null && socket.Connected)
            {
                socket.Close();
            }
        }
        
        /// <summary>
        /// Blocks for commandTimeOut milliseconds or until data is available to be processed by the caller.
        /// </summary>
        /// <param name="commandTimeOut"></param>
        public int Receive(byte[] buffer, int commandTimeOut)
        {
            int startTickCount = Environment.TickCount;

            if (useSSL)
            {
                sslStream.ReadTimeout = commandTimeOut;
                // The SSL path relies on the stream's own ReadTimeout. A timeout raises an
                // IOException instead of returning -1.
                return sslStream.Read(buffer, 0, buffer.Length);
            }
            else
            {
                while (true)
                {
                    if (socket.Available > 0)
                    {
                        return socket.Receive(buffer);
                    }

                    // Polls every 30 ms until the deadline. TickCount is in milliseconds, so
                    // commandTimeOut is in milliseconds too.
                    if (Environment.TickCount > startTickCount + commandTimeOut)
                    {
                        break;
                    }

                    Thread.Sleep(30);
                }
            }
            
            return -1; //Timeout expired.
        }
        
        /// <summary>
        /// Reads a string from the socket.  Returns to the caller when it finds a cr-lf or when the socket times out (period given
        /// by the commandTimeOut parameter)
        ///
        /// </summary>
        public bool ReadLineFromSocket(int commandTimeOut, out string line)
        {

            MemoryStream ms = null;

            byte[] buffer = null;
            byte[] testString = new byte[2];

            string testText;

            int startTickCount, bytesRead;
            bool success = false;

            line = null;
            ms = new MemoryStream();

            startTickCount = Environment.TickCount;
            while (true)
            {
                // In SSL mode Available counts encrypted bytes waiting on the socket, not
                // decrypted data, so the SSL path reads with the stream's own timeout.
                if (useSSL || socket.Available > 0)
                {
                    if (useSSL)
                    {
                        buffer = new byte[8192];
                        sslStream.ReadTimeout = commandTimeOut;
                        try
                        {
                            bytesRead = sslStream.Read(buffer, 0, 8192);
                        }
                        catch (IOException)
                        {
                            break;
                        }
                        if (bytesRead <= 0)
                            break;
                    }
                    else
                    {
                        buffer = new byte[socket.Available];
                        bytesRead = socket.Receive(buffer);
                    }

                    ms.Seek(0, SeekOrigin.End);
                    ms.Write(buffer, 0, bytesRead);

                    if(ms.Length >= 2)
                    {
                        ms.Position = ms.Length - 2;
                        ms.Read(testString, 0, 2);
                        testText = Encoding.Default.GetString(testString);
                        // Returns only when the buffered data ends in CRLF and nothing else is
                        // waiting, so one call may return several lines.
                        if (socket.Available == 0 && testText.IndexOf("\r\n") != -1)
                        {
                            success = true;
                            break;
                        }
                    }

                    // Each arrival restarts the timer, so commandTimeOut limits idle time rather
                    // than the total time.
                    startTickCount = Environment.TickCount;
                }
                else
                {
                    if (Environment.TickCount > startTickCount + commandTimeOut)
                        break;

                    Thread.Sleep(30);	// 30 msec when nothing is available
                }
            }

            line = Encoding.Default.GetString(ms.ToArray());
            return success;
        }

        private void SendData(byte[] bytes)
        {
            if(useSSL)
            {
                sslStream.Write(bytes);
            }
            else
            {
                socket.Send(bytes);
            }
        }
    }
}
