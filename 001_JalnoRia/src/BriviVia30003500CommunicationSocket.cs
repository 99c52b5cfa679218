using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace JalnoRia
{
 
    /// <summary>
    /// Holds per-receive state for the async path; the buffer is refilled on every read and sb
    /// collects the decoded text.
    /// </summary>
    public class StateObject
    {
        public const int BufferSize = 256;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
        public System.Net.Sockets.Socket workSocket = null;
    }

    /// <summary>
    /// All state is static, so only one connection per process can be open at a time; a second
    /// CreateClient replaces the socket.
    /// </summary>
    class BriviVia30003500CommunicationSocket
    {
        // Manual reset event thread control
        public static System.Threading.ManualResetEvent connectDone = new System.Threading.ManualResetEvent(false);
        public static System.Threading.ManualResetEvent sendDone = new System.Threading.ManualResetEvent(false);
        public static System.Threading.ManualResetEvent receiveDone = new System.Threading.ManualResetEvent(false);
        static String response = String.Empty;
        public static System.Net.Sockets.Socket client = null;
        /// <summary>
        /// Set by CreateClient and read by Send and Receive to choose between the async and
        /// blocking calls.
        /// </summary>
        private static bool m_bConnectAsync = false;

        // Only valid formatted IP Addresses allowed to setup the client
        static Regex regIP = new Regex(@"^(?<First>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Second>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Third>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Fourth>2[0-4]\d|25[0-5]|[01]?\d\d?)$",
        RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="connectAsync"></param>
        public static void StartClient(string host, int port, bool connectAsync)
        {
        }


        /// <summary>
        /// Sets up and starts the OR machine client
        /// </summary>
        /// <param name="host">Hostname or IP address</param>
        /// <param name="port">Port number of the OR machine on the host</param>
        /// <param name="connectAsync">Asynchronous or synchronous call back</param>
        public static void CreateClient(string host, int port, bool connectAsync)
        {
            // Must be stored before any Send or Receive, because those calls branch on it.
            m_bConnectAsync = connectAsync;

            System.Net.IPAddress ipAddress = null;

            // The regex is anchored, so only a host that is a dotted quad is handed to
            // IPAddress.Parse; any other name is resolved through DNS.
            if (IsValidIP(host))
            {
                ipAddress = System.Net.IPAddress.Parse(host);
            }
            else
            {
                System.Net.IPHostEntry ipHostInfo = System.Net.Dns.GetHostEntry(host);
                // The loop keeps the last IPv4 address, so with several addresses the final one
                // wins. If there is none, ipAddress stays null and creating the endpoint throws.
                for (int i = 0; i <= ipHostInfo.AddressList.Length - 1; i++)
                {
                    // Skip IPv6 addresses (the socket below is IPv4 only), link-local or not
                    if (!(ipHostInfo.AddressList[i].IsIPv6LinkLocal) && ipHostInfo.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipAddress = ipHostInfo.AddressList[i];
                    }
                }	
            }
           
            // The socket is always InterNetwork, which is why only IPv4 addresses are picked from
            // DNS.
            System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(ipAddress, port);

            /// Setup a network client socket; a socket left by an earlier call is closed first
            EndClient();
            client = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

            // connectDone is reset before each async connect, so WaitOne waits for this one.
            if (connectAsync == true)
            {
                connectDone.Reset();
                /// Start the async connection to  the server
                client.BeginConnect(remoteEP, new AsyncCallback(BriviVia30003500CommunicationSocket.ConnectCallback), client);
                /// Wait for the connection to connect
                connectDone.WaitOne();
                // ConnectCallback signals a failed connect too; the socket is then not connected.
                if (client.Connected == false)
                {
                    EndClient();
                    throw new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.NotConnected);
                }
            }
            else
            {
                // The 1000 ms receive timeout is set only on the synchronous path; async receives
                // have no timeout.
                client.ReceiveTimeout = 1000;
                try { client.Connect(remoteEP); }
                catch { EndClient(); throw; }
            }
        }

        /// <summary>
        /// Shuts down and closes the client interface
        /// </summary>
        public static void EndClient()
        {
            // Safe to call twice, because client is cleared after closing.
            if (client != null)
            {
                // Shutdown throws on a socket that is not connected, so it is called only when
                // connected; Close still runs either way.
                if (client.Connected == true)
                    client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                client.Close();
                client.Dispose();
                client = null;
            }
        }
       
        /// <summary>
        /// Client callback handler for connection messages
        /// </summary>
        /// <param name="ar">Type of message to execute</param>
        public static void ConnectCallback(IAsyncResult ar)
        {
            // Retrieve the socket from the state object
            System.Net.Sockets.Socket client = (System.Net.Sockets.Socket)ar.AsyncState;

            // Runs on a thread pool thread, so a failed connect is caught here and connectDone is
            // still set; CreateClient then finds the socket not connected.
            try
            {
                // Complete the connection
                client.EndConnect(ar);
                Console.WriteLine("Socket connected to {0}", client.RemoteEndPoint.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Socket connect failed: " + e.Message);
            }

            //Signal that the connect is complete
            connectDone.Set();
        }

        /// <summary>
        /// Setup a socket to receive content asynchronously.
        /// </summary>
        public static void Receive()
        {
            // Setup the state for receiving
            StateObject state = new StateObject();
             // Uses the shared static client, so CreateClient must have run first, otherwise this
             // throws.
             state.workSocket = client;

             if (m_bConnectAsync == true)
             {
                 // Reset so that receiveDone signals this receive, not an earlier one.
                 receiveDone.Reset();
                 // Receive messages asynchronously
                 client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                     new AsyncCallback(BriviVia30003500CommunicationSocket.ReceiveCallback), state);
             }
             else
             {
                 // The synchronous read fills the state buffer, and what it read becomes the
                 // response.
                 response = Encoding.ASCII.GetString(state.buffer, 0, client.Receive(state.buffer));
             }

        }

        /// <summary>
        /// Handles receiving asynchronous calls from the OR machine server
        /// </summary>
        /// <param name="ar">Type of message to execute</param>
        public static void ReceiveCallback(IAsyncResult ar)
        {
            // Retrieve the socket from the state object
            StateObject state = (StateObject)ar.AsyncState;
            System.Net.Sockets.Socket client = state.workSocket;

            // Read from socket and see if there is more data. Runs on a thread pool thread, so a
            // failed read (e.g. the peer reset the connection) is caught and still signalled.
            int bytesRead;
            try { bytesRead = client.EndReceive(ar); }
            catch (Exception e)
            {
                Console.WriteLine("Socket receive failed: " + e.Message);
                receiveDone.Set();
                return;
            }
            // Zero bytes means the peer closed the connection; the collected text is copied to
            // response then, and when a read ends short of a full buffer.
            if (bytesRead > 0)
            {
                state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));

                // A full 256-byte read (StateObject.BufferSize) may have more behind it.
                if (bytesRead == StateObject.BufferSize)
                {
                    // Get the rest of the data.
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // All read
                    response = state.sb.ToString();
                    // Signal that all bytes have been received.
                    receiveDone.Set();
                }
            }
            else
            {
                // An empty reply is not copied to response.
                if (state.sb.Length > 0)
                {
                    // Get Server response.
                    response = state.sb.ToString();
                }
                // Signal that all bytes have been received.
                receiveDone.Set();

            }
        }

        /// <summary>
        /// Used to Send and OR command string to the OR machine as asynchronous packets
        /// </summary>
        /// <param name="data">Command string to be sent</param>
        public static void Send(String data)
        {
            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] byteData = Encoding.ASCII.GetBytes(data);
            Send(byteData);
         }

        
        /// <summary>
        /// Sends a command string in the byte array to the OR Machine
        /// </summary>
        /// <param name="byteData">Command string to be sent as a byte array</param>
        public static void Send(byte[] byteData)
        {
           
            // Async sends are not awaited here; sendDone is reset before each send and set by
            // SendCallback.
            if (m_bConnectAsync == true)
            {
                sendDone.Reset();
                // Begin sending the data to the remote device.
                client.BeginSend(byteData, 0, byteData.Length, 0,
                    new AsyncCallback(BriviVia30003500CommunicationSocket.SendCallback), client);
            }
            else
            {
                client.Send(byteData);
            }
        }

        /// <summary>
        /// Handler for send callbacks
        /// </summary>
        /// <param name="ar">Type of callback to execute</param>
        public static void SendCallback(IAsyncResult ar)
        {
            // Retrieve the socket from the state object
            System.Net.Sockets.Socket client = (System.Net.Sockets.Socket)ar.AsyncState;

            // Complete sending the data to the remote device.
            int bytesSent = client.EndSend(ar);
            Console.WriteLine("Sent {0} bytes to server.", bytesSent);

            /// Signal that the callback is complete
            sendDone.Set();
        }


        /// <summary>
        /// Valid IP Address
        /// </summary>
        /// <param name="strIPAddressField"></param>
        /// <returns></returns>
        private static bool IsValidIP(string strIPAddressField)
        {
            if (regIP.IsMatch(strIPAddressField))
                return true;
            return false;
        }

        /// <summary>
        /// Sends a broadcast ping and collects the replies of the servers, each tagged
        /// with the server's IP address.
        /// </summary>
        /// <returns>List of server reply strings, each with the server's IP address appended</returns>
        public static List<string> SendRecvBroadcast()
        {
            // Storage to hold the server clients
            List<string> messages = new List<string>();

            // Set up the end point to listen on any IP address port number 51106
            System.Net.IPEndPoint groupEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 51106);

            // Setup the destination end point
            System.Net.IPEndPoint destEP = new System.Net.IPEndPoint(System.Net.IPAddress.Broadcast, 22377);

            // Open port for sending
            System.Net.Sockets.UdpClient socket = new System.Net.Sockets.UdpClient(groupEP);

            // Setup the socket to post a broadcast message
            socket.EnableBroadcast = true;

            // Create the ping message
            byte[] packet = new byte[4];
            // Four-byte discovery ping; the byte values are fixed by the printer protocol.
            packet[0] = (byte)JalnoRiaEnums.TCP_CMD.Get_Modeler_Type_Info;
            packet[1] = 0x00;
            packet[2] = 0x00;
            packet[3] = 0x00;

            // Send the ping message across the LAN via UDP to port 22377, and close the port for
            // sending even when the send fails
            try { socket.Send(packet, packet.Length, destEP); }
            finally { socket.Close(); }

            // Open port to listen on for broadcast back messages
            socket = new System.Net.Sockets.UdpClient(groupEP);

            // Setup a buffer that has enough data to hold the hello message
            byte[] data = new byte[1024];

            // Make sure there is client response time
            System.Threading.Thread.Sleep(250);

            // Only replies already queued after the 250 ms sleep are read; slower printers are
            // missed and the list may be empty.
            while (socket.Available > 0)
            {
                // Receive data and place into the buffer
                data = socket.Receive(ref groupEP);

                // Convert data array to string data
                String strData = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);

                // Append the IP address to the end of the buffer so we have it
                strData = strData + "IPAddress=" + groupEP.Address.ToString() + "\n";

                // Add the data client data message to the List in string format
                messages.Add(strData);
            }

            // Close socket
            socket.Close();

            // Return the List of data msgs to the calling client
            return messages;
        }
    }
}
