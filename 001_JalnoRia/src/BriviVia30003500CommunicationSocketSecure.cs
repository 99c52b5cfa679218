using System;
using System.Text;

namespace JalnoRia
{
    class BriviVia30003500CommunicationSocketSecure
    {
        /// <summary>
        /// One shared Chilkat socket for the whole process, so only one secure connection exists at
        /// a time.
        /// </summary>
        static Chilkat.Socket m_socket = new Chilkat.Socket();

        /// <summary>
        /// Hide the default constructor from the client
        /// </summary>
        private BriviVia30003500CommunicationSocketSecure()
        {
        }
  
        /// <summary>
        /// Start a SSL client server connection
        /// </summary>
        /// <param name="host">Host IP Address or DNS hostname</param>
        /// <param name="port">Port Number from 0 to 65,535</param>
        /// <param name="connectAsync">True for async else False for synchronous</param>
        public static void StartClient(string host, int port, bool connectAsync)
        {
         
            // Every failure is rethrown as a plain Exception with the message wrapped, so the
            // original exception type is lost.
            try
            {
                // Normal timeout is 20 sec
                int iTimeoutMS = 20000;

                /// OR machine SSL connection
                bool ssl = true;

                /// Setup socket unlock component
                if (!m_socket.UnlockComponent("CHILKAT_UNLOCK_CODE"))
                {
                    // UnlockComponent has to succeed before Connect; a failed unlock stops the
                    // connection here.
                    throw (new Exception("Failed to unlock secure socket component'" + m_socket.LastErrorText + "'"));
                }

                /// Connect to the host address and port
                if (!m_socket.Connect(host, port, ssl, iTimeoutMS ))
                {
                    // The 20000 ms value serves both as the connect timeout and, once connected,
                    // as the read and send idle limits.
                    throw (new Exception("Failed to connect to Connect on ssl. '" + m_socket.LastErrorText + "'"));
                }

                // Setup socket timeouts
                m_socket.MaxReadIdleMs = iTimeoutMS; // normal timeout is 20sec
                m_socket.MaxSendIdleMs = iTimeoutMS; // normal timeout is 20sec
            }
            catch (Exception e)
            {
                throw (new Exception("StartClient ssl failed with '" + e.Message + "'"));
            }
        }

        /// <summary>
        /// End a SSL client server connection
        /// </summary>
        public static void EndClient()
        {
            /// Close the socket connection
            try
            {
                // Waits up to 4000 ms for the close to finish.
                m_socket.Close(4000);
            }
            catch (Exception e)
            {
                throw (new Exception("Failed to close ssl socket. '" + e.Message + "'"));
            }
        }

        /// <summary>
        /// Ping the ssl socket to see if it is alive
        /// </summary>
        /// <returns></returns>
        public static bool PingClient()
        {
            try
            {
                // Any result other than 1 counts as dead, including timeouts and errors.
                if (m_socket.CheckWriteable(2000) != 1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw (new Exception("Failed to Ping the Client. '" + e.Message + "'"));
            }

        }

        /// <summary>
        /// Send a synchronous message over the SSL connection
        /// </summary>
        /// <param name="data">String message to be sent</param>
        public static void Send(String data)
        {
            byte[] byteData = Encoding.ASCII.GetBytes(data);
            Send(byteData);
        }

        /// <summary>
        /// Send a binary byte array synchronously
        /// </summary>
        /// <param name="byteData">Binary byte array</param>
        public static void Send(byte[] byteData)
        {
            // Chilkat reports failure through its return value instead of throwing, so the check
            // is needed to raise an error.
            if (!m_socket.SendByteData(byteData))
            {
                throw (new Exception("Failed to send data on ssl. '" + m_socket.LastErrorText + "'"));
            }
        }

        /// <summary>
        /// Receive bytes from the stream
        /// </summary>
        /// <param name="buffer">Buffer to place the data in</param>
        /// <param name="bytesToReceive">Number of bytes to receive</param>
        /// <returns></returns>
        public static int Receive(ref byte[] buffer, UInt32 bytesToReceive)
        {
            try
            {
                // Blocks until exactly bytesToReceive bytes arrive or the 20 s read idle limit
                // passes; the caller's buffer is replaced by the returned array.
                buffer = m_socket.ReceiveBytesN(bytesToReceive);
                return (buffer.Length);
            }
            catch
            {
                // If ReceiveBytesN returns null, buffer.Length throws and the failure is reported
                // with LastErrorText.
                throw (new Exception("Receive bytes via ssl failed.  '" + m_socket.LastErrorText + "'"));
            }

        }
    }
}
