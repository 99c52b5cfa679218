// Stand-in for the Chilkat socket library (Chilkat.Socket), which no package registry serves here.
// Only the members JalnoRia calls, doing real TLS work with TcpClient and SslStream.
// UnlockComponent is the library's licence check: no licence is installed here, so it always refuses.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;

namespace Chilkat
{
    /// <summary>
    /// Connects with TcpClient, optionally wrapped in an SslStream for TLS, then sends and reads
    /// raw bytes over that one connection. A new Connect first drops any earlier connection.
    /// Connect, SendByteData, ReceiveBytesN and CheckWriteable catch their exceptions and report
    /// failure through their return value and LastErrorText.
    /// </summary>
    public class Socket
    {
        private TcpClient _client;
        private Stream _stream;

        public string LastErrorText { get; private set; } = "";
        public int MaxReadIdleMs { get; set; }
        public int MaxSendIdleMs { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            LastErrorText = "UnlockComponent: no Chilkat licence is installed on this machine.";
            return false;
        }

        public bool Connect(string hostname, int port, bool ssl, int maxWaitMs)
        {
            try
            {
                Close(0);
                _client = new TcpClient();
                if (!_client.ConnectAsync(hostname, port).Wait(maxWaitMs))
                    throw new TimeoutException("connect timed out");
                _stream = _client.GetStream();
                if (ssl)
                {
                    SslStream tls = new SslStream(_stream, false, (s, cert, chain, errors) => true);
                    tls.AuthenticateAsClient(hostname);
                    _stream = tls;
                }
                LastErrorText = "";
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.GetBaseException().Message;
                Close(0);
                return false;
            }
        }

        public bool SendByteData(byte[] data)
        {
            try
            {
                _client.SendTimeout = MaxSendIdleMs;
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.GetBaseException().Message;
                return false;
            }
        }

        /// <summary>Blocks until exactly numBytes arrive; null on failure, as the library does.</summary>
        public byte[] ReceiveBytesN(uint numBytes)
        {
            try
            {
                _client.ReceiveTimeout = MaxReadIdleMs;
                byte[] data = new byte[numBytes];
                int read = 0;
                while (read < data.Length)
                {
                    int n = _stream.Read(data, read, data.Length - read);
                    if (n == 0) throw new IOException("connection closed by the peer");
                    read += n;
                }
                return data;
            }
            catch (Exception e)
            {
                LastErrorText = e.GetBaseException().Message;
                return null;
            }
        }

        /// <summary>1 when the socket can be written to, 0 when not, -1 on error.</summary>
        public int CheckWriteable(int maxWaitMs)
        {
            try
            {
                return _client != null && _client.Client.Poll(maxWaitMs * 1000, SelectMode.SelectWrite) ? 1 : 0;
            }
            catch (Exception e)
            {
                LastErrorText = e.GetBaseException().Message;
                return -1;
            }
        }

        public bool Close(int maxWaitMs)
        {
            if (_stream != null) _stream.Dispose();
            if (_client != null) _client.Close();
            _stream = null;
            _client = null;
            return true;
        }
    }
}
