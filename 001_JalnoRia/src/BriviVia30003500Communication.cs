/*
 * Client side of a binary request/reply protocol with a modeler: each public method sends one
 * request and reads its reply before it returns. A request starts with a 4-byte header (command
 * byte, tag, then a two-byte length of what follows), built either by marshalling a struct through
 * StructToBytes or by writing a byte array by hand, and is handed to SendStuff. ReceiveAck then
 * reads the 4-byte reply header and returns the payload length. Methods that expect data pass that
 * length straight to ReceiveString, ReceiveInts or ReceiveBytes, so the next ReceiveAck starts at
 * a header. Connect must run first to open the secure client, which every SendStuff caller here
 * uses by passing secure as true. Lock and UnLock offer a named system mutex that callers can hold
 * around a sequence of requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace JalnoRia
{
    /// <summary>
    /// An instance holds only a host name and a mutex handle. The connection itself is reached
    /// through static calls on the two socket classes and is not a member of the instance.
    /// </summary>
    public class BriviVia30003500Communication : JalnoRiaEnums
    {
        /// <summary>
        /// Host given to the constructor; Connect passes it to the secure client's StartClient.
        /// </summary>
        private string m_host;
        /// <summary>
        /// Handle to the named mutex "COM_MUTEX", opened or created lazily by Lock or UnLock and
        /// kept for later calls; it stays null until one of them runs.
        /// </summary>
        private Mutex _comMutex;

        //
        // Constructor & destructor
        //
        public BriviVia30003500Communication(string host)
        {
            // Only stores the host; nothing is opened until Connect is called.
            m_host = host;
        }

        //
        // helper functions
        //
        public void Connect(bool secure = true)
        {

            // Starts the secure client to m_host on a fixed port, passing false as the third
            // argument. Any exception is written to the console and not rethrown, so the caller
            // gets no exception from this method even when the connection was not made.
            try
            {
                BriviVia30003500CommunicationSocketSecure.StartClient(m_host, 29743, false);
            }
            catch (Exception e)
            {
                Console.WriteLine("Connection to client failed: " + e.ToString());
            }
        }

        public void Close(bool secure = true)
        {
            // Ends the secure client; as in Connect, an exception is printed and swallowed.
            try
            {
                BriviVia30003500CommunicationSocketSecure.EndClient();
            }
            catch (Exception e)
            {
                Console.WriteLine("Close Connection to client failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Uses the plain socket class's broadcast call rather than SendStuff and the secure
        /// client. Each response string becomes one MachineBroadcastData, even when it holds none
        /// of the three known keys.
        /// </summary>
        public List<MachineBroadcastData> SendRecvMachineBroadcast()
        {
            List<MachineBroadcastData> broadcastData = new List<MachineBroadcastData>();

            List<String> response = BriviVia30003500CommunicationSocket.SendRecvBroadcast();
            MachineBroadcastData machineBroadcastData;
            string[] splitString;
            Dictionary<string, string> keyValuePairs;
            foreach (string broadcast in response)
            {
                machineBroadcastData = new MachineBroadcastData();
                // Splitting on both '=' and '\n' gives alternating key and value tokens. Example:
                // "Name=A\nVersion=2\n" splits into Name, A, Version, 2 and "" (5 tokens); 5 / 2 =
                // 2 pairs, so the trailing empty token is dropped. A value that itself contains
                // '=' shifts every later pair by one token.
                splitString = broadcast.Split(new char[] { '=', '\n' });
                keyValuePairs = new Dictionary<string, string>();
                // A key that appears twice in one response makes Dictionary.Add throw
                // ArgumentException, which leaves this method.
                for (int i = 0; i < splitString.Length / 2; i++)
                { keyValuePairs.Add(splitString[i * 2], splitString[i * 2 + 1]); }
                // Keys other than Name, Version and IPAddress are ignored; a missing key leaves
                // that field at its default.
                if (keyValuePairs.ContainsKey("Name"))
                    machineBroadcastData.name = keyValuePairs["Name"];
                if (keyValuePairs.ContainsKey("Version"))
                    machineBroadcastData.version = keyValuePairs["Version"];
                if (keyValuePairs.ContainsKey("IPAddress"))
                    machineBroadcastData.ip = keyValuePairs["IPAddress"];
                broadcastData.Add(machineBroadcastData);
            }
            return broadcastData;
        }

        /// <summary>
        /// Sends a button event: the button's enum value travels in Database_id and the key is 0.
        /// The ack is read but not any payload it announces, and the method returns 0 whatever the
        /// ack says.
        /// </summary>
        public int SendCommand(JalnoRiaButtonEnums.BUTTON btn)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Send_Button_Event;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            // The length counts the bytes after the header: the struct's marshalled size minus
            // CMD_HEADER_LENGTH.
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)btn;
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);

            return 0;
        }

        /// <summary>
        /// Asks for type information with a fixed length of 8 (two 4-byte ints, id and key). A
        /// string reply is read only so the next ack lines up in the stream, then discarded; the
        /// method always returns 0.
        /// </summary>
        public int SendTestCommand()
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Modeler_Type_Info;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 8;
            packet.Database_id = 0;
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = ReceiveAck(secure);
            if (ackCode > 0)
                this.ReceiveString(ackCode, secure);
            
            return 0;
        }

        /// <summary>
        /// Reads one secure integer; param goes in Database_id and the key is 0. The reply must
        /// carry exactly 4 bytes, one big-endian int converted by ReceiveInts. An error status
        /// makes ReceiveAck return 0, so it also ends in the exception below rather than a value.
        /// </summary>
        public int GetModelerParameter(SECURE_INT_PARAMETER param)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Secure_Int;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)param;
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = ReceiveAck(secure);
            int[] resultData = { -1 };
            if (ackCode == 4)
            {
                resultData = this.ReceiveInts(ackCode, secure);
            }
            else
            {
                throw new Exception("GetModelerParamter(SECURE_INT_PARAMETER) - Invalid Response Length");
            }

            return resultData[0];
        }

        /// <summary>
        /// Returns the reply text, or "" when the ack has no payload, which is also what an error
        /// status yields. The text comes from ReceiveString and keeps a trailing '\0' if the
        /// modeler sends a terminator.
        /// </summary>
        public String GetModelerParameter(SECURE_STRING_PARAMETER param)
        {
            bool secure = true;
            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Secure_String;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)param;
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = this.ReceiveAck(secure);
            String resultData = "";
            if (ackCode > 0)
            {
                resultData = this.ReceiveString(ackCode, secure);
            }
            return resultData;
        }

        /// <summary>
        /// Reads from the common string table: the table id goes in Database_id and the parameter
        /// in Database_key, the same addressing the matching SetModelerParameter overload uses.
        /// </summary>
        public String GetModelerParameter(STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS param)
        {
            bool secure = true;
            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Database_String;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)TABLE_ID.COMMON_STRING_TABLE;
            packet.Database_key = (int)param;

            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = this.ReceiveAck(secure);
            String resultData = "";
            if (ackCode > 0)
            {
                resultData = this.ReceiveString(ackCode, secure);
            }
            return resultData;
        }

        /// <summary>
        /// Writes value into the modeler-interface table at key param; database_cmd_struct carries
        /// Key_value besides id and key, and its length again follows from the struct size.
        /// GetModelerParameter(MOD_INTERFACE) reads the same table and key. The ack's payload
        /// length is not acted on.
        /// </summary>
        public void SetModelerParameter(MOD_INTERFACE param, int value)
        {
            bool secure = true;

            database_cmd_struct packet = new database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Set_Database_Value;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)TABLE_ID.MODELER_INTERFACE;
            packet.Database_key = (int)param;
            packet.Key_value = value;
            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);
        }

        /// <summary>
        /// Same write as the overload above, aimed at the common integer table that
        /// GetModelerParameter(COMMUNICATION_INTS) reads back.
        /// </summary>
        public void SetModelerParameter(COMMUNICATION_INTS param, int value)
        {
            bool secure = true;

            database_cmd_struct packet = new database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Set_Database_Value;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)TABLE_ID.COMMON_INT_TABLE;
            packet.Database_key = (int)param;
            packet.Key_value = value;
            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);
        }

        /// <summary>
        /// Secure integer write: Database_id is 0, the parameter goes in Database_key and the value
        /// in Key_value.
        /// </summary>
        public void SetModelerParameter(SECURE_INT_PARAMETER param, int value)
        {
            bool secure = true;

            database_cmd_struct packet = new database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Set_Secure_Int;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = 0;
            packet.Database_key = (int)param;
            packet.Key_value = value;
            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);
        }
        
        /// <summary>
        /// Builds the packet by hand. Bytes 0-3 are the header, bytes 4-7 a big-endian key whose
        /// low byte is param, and the ASCII text with its terminator starts at byte 8. Example:
        /// "abc" becomes "abc\0", 4 bytes, so buffer[3] is 4 + 4 = 8 and the text fills bytes 8-11.
        /// The whole 255-byte array goes to SendStuff, trailing zeros included.
        /// </summary>
        public void SetModelerParameter(SECURE_STRING_PARAMETER param, String value)
        {
            bool secure = true;
            // The terminator is added before encoding, so it is counted in the length and copied.
            // ASCII encoding turns non-ASCII characters into '?'. Text plus terminator must fit in
            // the 247 bytes after offset 8, or BlockCopy throws.
            value += '\0';
            Byte[] buffer = new Byte[255];
            buffer[0] = (byte)TCP_CMD.Set_Secure_String;
            buffer[1] = 0;
            buffer[2] = 0;
            buffer[3] = (byte)(4 + (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            buffer[4] = 0;
            buffer[5] = 0;
            buffer[6] = 0;
            buffer[7] = (byte)param;
            System.Buffer.BlockCopy(ASCIIEncoding.ASCII.GetBytes(value), 0, buffer, 8, (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            this.SendStuff(buffer, secure);
            this.ReceiveAck(secure);
        }

        /// <summary>
        /// Unlike the secure string setter, this one marshals database_cmd_string_struct, so the
        /// text goes through the struct's own text field rather than a hand-copied buffer.
        /// </summary>
        public void SetModelerParameter(STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS param, String value)
        {
            bool secure = true;

            database_cmd_string_struct packet = new database_cmd_string_struct();
            packet.cmd = (byte)TCP_CMD.Set_Database_String;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            // The length counts the table id, the key and the fixed-size text field.
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            // These fields are kept in host order, so they are swapped here. The table and key
            // are those that GetModelerParameter reads the same parameter from.
            packet.database_id = IPAddress.HostToNetworkOrder((int)TABLE_ID.COMMON_STRING_TABLE);
            packet.database_key = IPAddress.HostToNetworkOrder((int)param);
            packet.key_value = value;
            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);
        }

        //
        // General db request functions
        //
        public int GetModelerParameter(MOD_INTERFACE param)
        {
            // Reads one int from the modeler-interface table at key param. Any reply other than a
            // 4-byte payload, an error status included, throws instead of returning a value.
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Database_Value;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)TABLE_ID.MODELER_INTERFACE;
            packet.Database_key = (int)param;
            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = this.ReceiveAck(secure);
            int[] resultData = {-1};
            if (ackCode == 4)
            {
                resultData = this.ReceiveInts(ackCode, secure);
            }
            else
            {
                throw new Exception("GetModelerParamter(MOD_INTERFACE) - Invalid Response Length");
            }

            return resultData[0];
        }

        /// <summary>
        /// Same request shape as the MOD_INTERFACE read, aimed at the common integer table, but
        /// read failures are swallowed. A short ack, an error status (length 0) or a payload of the
        /// wrong size all leave resultData at {-1}, so the caller gets -1 instead of an exception.
        /// </summary>
        public int GetModelerParameter(COMMUNICATION_INTS param)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Database_Value;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = (int)TABLE_ID.COMMON_INT_TABLE;
            packet.Database_key = (int)param;
            // SendStuff runs outside the try, so a send failure still reaches the caller.
            this.SendStuff(StructToBytes(packet), secure);
            int ackCode;
            int[] resultData = { -1 };
            try
            {
                ackCode = this.ReceiveAck(secure);
                if (ackCode == 4)
                {
                    resultData = this.ReceiveInts(ackCode, secure);
                }
                else
                {
                    throw new Exception("GetModelerParamter(COMMUNICATION_INTS) - Invalid Response Length");
                }
            }
            catch(Exception)
            {
                //keep resultData on Exception
            }

            return resultData[0];
        }

        //
        // Job queue functions
        //
        public String GetModelerJobQueue(PRINT_QUEUE_TYPES queue)
        {
            // Sends a header-only command (length 0) picked by queue and reads the reply as ints.
            // As the loop reads it, [0] is the entry count, [1] is not read, and each job is a
            // pair from index 2: ID at 2+2i, timestamp at 3+2i. Example: ack length 24 gives 6
            // ints {2, x, 11, 500, 12, 600}, producing two lines, for IDs 11 and 12.
            bool secure = true;
            String holder = "";
            cmd_struct cmd = new cmd_struct();
            switch (queue)
            { 
                case PRINT_QUEUE_TYPES.PENDING:
                    cmd.cmd = (byte)TCP_CMD.Get_Pending_Job_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.SUPPORT_GEN:
                    cmd.cmd = (byte)TCP_CMD.Get_Support_Generation_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILDING:
                    cmd.cmd = (byte)TCP_CMD.Get_Building_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILD_LOG:
                    cmd.cmd = (byte)TCP_CMD.Get_Build_Log_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILD_LAST:
                    cmd.cmd = (byte)TCP_CMD.Get_Last_Build_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.MOVED:
                    cmd.cmd = (byte)TCP_CMD.Get_Moved_Queue_Status;
                    break;
                // A queue value not listed above falls back to the pending queue.
                default:
                    cmd.cmd = (byte)TCP_CMD.Get_Pending_Job_Queue_Status;
                    break;

            }
            cmd.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            cmd.msb_packet_length = 0;
            cmd.lsb_packet_length = 0;

            this.SendStuff(StructToBytes(cmd), secure);
            int ackCode = this.ReceiveAck(secure);
            // This array is replaced by ReceiveInts whenever there is a payload. A zero length,
            // which includes an error status, returns "". A length that is not a multiple of 4
            // makes ReceiveInts throw.
            int[] resultData = new int[ackCode / 4];

            if (ackCode > 0)
            {
                resultData = this.ReceiveInts(ackCode, secure);
                // [0] represents max number of entries
                //  if ackCode is greater than 4, then there was at least 1 specified queue. 
                for (int i = 0; i < resultData[0] && 3 + 2 * i < resultData.Length; i++)
                {
                    // The loop stops at whichever comes first: the count in [0] or the last
                    // complete ID and timestamp pair in the array.
                    holder = holder + "Job1 ID: " + resultData[2 + 2 * i].ToString() + " ";
                    holder = holder + "Job1 Timetamp: " + resultData[3 + 2 * i].ToString();
                    holder = holder + "\n";
                }
            }
            return holder;
        }
        /// <summary>
        /// Same request and reply layout as GetModelerJobQueue, collecting only the IDs. Its bound
        /// needs just the ID slot 2+2i to exist, so a final ID without a timestamp is still
        /// returned. An empty or error reply gives an empty list.
        /// </summary>
        public List<int> GetModelerJobIDs(PRINT_QUEUE_TYPES queue)
        {
            bool secure = true;
            List<int> holder = new List<int>();
            cmd_struct cmd = new cmd_struct();
            switch (queue)
            { 
                case PRINT_QUEUE_TYPES.PENDING:
                    cmd.cmd = (byte)TCP_CMD.Get_Pending_Job_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.SUPPORT_GEN:
                    cmd.cmd = (byte)TCP_CMD.Get_Support_Generation_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILDING:
                    cmd.cmd = (byte)TCP_CMD.Get_Building_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILD_LOG:
                    cmd.cmd = (byte)TCP_CMD.Get_Build_Log_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.BUILD_LAST:
                    cmd.cmd = (byte)TCP_CMD.Get_Last_Build_Queue_Status;
                    break;
                case PRINT_QUEUE_TYPES.MOVED:
                    cmd.cmd = (byte)TCP_CMD.Get_Moved_Queue_Status;
                    break;
                default:
                    cmd.cmd = (byte)TCP_CMD.Get_Pending_Job_Queue_Status;
                    break;

            }
            cmd.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            cmd.msb_packet_length = 0;
            cmd.lsb_packet_length = 0;

            this.SendStuff(StructToBytes(cmd), secure);
            int ackCode = this.ReceiveAck(secure);
            int[] resultData = new int[ackCode / 4];

            if (ackCode > 0)
            {
                resultData = this.ReceiveInts(ackCode, secure);
                // [0] represents max number of entries
                //  if ackCode is greater than 4, then there was at least 1 specified queue. 
                for (int i = 0; i < resultData[0] && 2 + 2 * i < resultData.Length; i++)
                {
                    holder.Add(resultData[2 + 2 * i]);
                }
            }
            return holder;
        }
        /// <summary>
        /// Two-stage exchange. First the pending queue is read, then one Get_Job_Status request is
        /// sent per listed ID and each reply string is appended with a newline. ReceiveInts takes
        /// the whole queue payload before the first job request goes out, so each job ack is read
        /// from a stream with nothing left over from the queue reply. Only the pending queue is
        /// covered.
        /// </summary>
        public String GetModelerJobStatusDataForAllJobs() 
        {
            bool secure = true;
            String holder = "";

            cmd_struct cmd = new cmd_struct();
                cmd.cmd = (byte)TCP_CMD.Get_Pending_Job_Queue_Status;
            cmd.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            cmd.msb_packet_length = 0;
            cmd.lsb_packet_length = 0;

            this.SendStuff(StructToBytes(cmd), secure);
            int ackCode = this.ReceiveAck(secure);
            int[] resultData = new int[ackCode / 4];

            if (ackCode > 0)
            {
                resultData = this.ReceiveInts(ackCode, secure);
                JobCmdStruct JobCmd = new JobCmdStruct();
                JobCmd.cmd = (byte)TCP_CMD.Get_Job_Status;
                JobCmd.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
                JobCmd.msb_packet_length = 0;
                // Length is KEY_SIZE, the bytes of the job key after the header. The same JobCmd
                // is reused for every job; only Key changes.
                JobCmd.lsb_packet_length = KEY_SIZE;
                // [0] represents max number of entries
                //  if ackCode is greater than 4, then there was at least 1 specified queue. 
                for (int i = 0; i < resultData[0] && 2 + 2 * i < resultData.Length; i++)
                {
                    JobCmd.Key = resultData[2 + 2 * i];

                    this.SendStuff(StructToBytes(JobCmd), secure);
                    int ackCode2 = this.ReceiveAck(secure);
                    // A job whose ack has no payload, an error status included, adds nothing to
                    // the result, not even a newline.
                    if (ackCode2 > 0)
                    {
                        holder += this.ReceiveString(ackCode2, secure);
                        holder += "\n";
                    }
                }
            }
            return holder;
        }
        /// <summary>
        /// Fetches one job's status string and hands it to BriviViaJobInformation to parse. A
        /// zero-length ack, which is also what an error status yields, throws, and the message
        /// treats that as an invalid job ID.
        /// </summary>
        public BriviViaJobInformation GetJobInformation(int jobID)
        {
            bool secure = true;

            JobCmdStruct packet = new JobCmdStruct();
            packet.cmd = (byte)TCP_CMD.Get_Job_Status;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);          //Pk#, Command, db key
            packet.Key = jobID;

            this.SendStuff(StructToBytes(packet), secure);

            string JobInfoString;

            int ackCode = this.ReceiveAck(secure);
            if (ackCode > 0)
            {
                JobInfoString = this.ReceiveString(ackCode, secure);
            }
            else
            {
                throw new Exception("GetJobInformation Error - invalid jobID");
            }

            return new BriviViaJobInformation(JobInfoString);
        }
        /// <summary>
        /// The caller supplies the command byte, so one method serves several job commands that
        /// take only a job ID. An empty reply returns 0. A payload is read, discarded and returns
        /// -1. ReceiveAck turns an error status into length 0, so such a reply also returns 0 here.
        /// </summary>
        public int JobFirstLastDelete(byte JobCommand, int JobID)
        {
            bool secure = true;

            JobCmdStruct packet = new JobCmdStruct();
            packet.cmd = JobCommand;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);          //Pk#, Command, db key
            packet.Key = JobID;

            this.SendStuff(StructToBytes(packet), secure);

            int ackCode = this.ReceiveAck(secure);
            if (ackCode > 0)
            {
                this.ReceiveString(ackCode, secure);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Reuses get_database_cmd_struct's two ints: Database_id is the job to move and
        /// Database_key the job it should come before. Return values follow JobFirstLastDelete: 0
        /// for an empty reply, -1 after reading a payload.
        /// </summary>
        public int JobMove(int JobId, int JobIdToPrecede)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Move_Job;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 8;          //Pk#, Command, db key
            packet.Database_id = JobId;
            packet.Database_key = JobIdToPrecede;

            this.SendStuff(StructToBytes(packet), secure);

            int ackCode = this.ReceiveAck(secure);
            if (ackCode > 0)
            {
                this.ReceiveString(ackCode, secure);
                return -1;
            }
            return 0;
        }

        //
        // Misc functions
        //
        public BriviViaMaterialInformation GetModelerMaterialInformation(int cubbyID)
        {
                    // Asks for one material slot's status, with cubbyID in Key.
                    // BriviViaMaterialInformation is built from the reply text, or from "" when
                    // the ack has no payload.
                    bool secure = true;

            JobCmdStruct packet = new JobCmdStruct();
            packet.cmd = (byte)TCP_CMD.Get_Material_Status;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);          //Pk#, Command, db key
            packet.Key = cubbyID;


            this.SendStuff(StructToBytes(packet), secure);

            int ackCode = this.ReceiveAck(secure);


            String resultData = "";
            if (ackCode > 0)
            {
                resultData = this.ReceiveString(ackCode, secure);
            }
            return new BriviViaMaterialInformation(resultData);


        }
        /// <summary>
        /// The statistics come back as one string, or "" when the ack has no payload.
        /// </summary>
        public String GetModelerStatistics()
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Modeler_Statistics;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);
            packet.Database_id = 0;
            packet.Database_key = 0;                                   // no key for data requests

            this.SendStuff(StructToBytes(packet), secure);

            int ackCode = this.ReceiveAck(secure);
            String resultData = "";
            if (ackCode > 0)
            {
                resultData = this.ReceiveString(ackCode, secure);
            }
            return resultData;
        }
        /// <summary>
        /// The request is the 4-byte header, then the ASCII file name, then one zero byte. The
        /// length byte counts the name plus that terminator. The name's character count is used as
        /// its byte count, which matches the encoded size only for ASCII names.
        /// </summary>
        public Boolean GetFile(string fileNameToGetFromModeler, string pathToSaveAcquiredFileAs)
        {
            bool secure = true;

            cmd_struct packet = new cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_File;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(fileNameToGetFromModeler.Length + 1);

            // Databuffer is zero-filled, so the byte after the copied name stays 0 and serves as
            // the terminator.
            byte[] Databuffer = Enumerable.Repeat((byte)0x00, 4 + fileNameToGetFromModeler.Length + 1).ToArray();

            // Only the first 4 bytes of the marshalled cmd_struct, the header, are copied; the
            // name follows at offset 4.
            Buffer.BlockCopy(StructToBytes(packet), 0, Databuffer, 0, 4);
            Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(fileNameToGetFromModeler), 0, Databuffer, 4, fileNameToGetFromModeler.Length);

            this.SendStuff(Databuffer, secure);

            BriviVia30003500ErrorCodeEnums.CMD_ACK responseType = BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_OK;
            // This overload also reports the status, which decides below whether more chunks
            // follow and what the method returns.
            int ackLength = ReceiveAck(secure, ref responseType);
            // FileMode.Create truncates any existing file, even if the modeler then returns no
            // data. The using block closes the file also when receiving throws.
            using (System.IO.FileStream File = new FileStream(pathToSaveAcquiredFileAs, FileMode.Create, FileAccess.Write))
            {
                // Each pass writes one chunk. A CMD_MORE_DATA status makes the loop ask for the
                // next chunk with Get_More_Data and the same name; CMD_OK ends the loop after
                // writing. Example: first ack MORE_DATA with 1000 bytes, second OK with 200 bytes:
                // 1200 bytes are written and the method returns true. An error status yields
                // length 0 and stops the loop.
                while (ackLength > 0)
                {
                    File.Write(this.ReceiveBytes(ackLength, secure), 0, ackLength);
                    if (BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_MORE_DATA == responseType)
                    {
                        packet.cmd = (byte)TCP_CMD.Get_More_Data;
                        packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
                        packet.msb_packet_length = 0;
                        packet.lsb_packet_length = (byte)(fileNameToGetFromModeler.Length + 1);

                        byte[] continue_Databuffer = Enumerable.Repeat((byte)0x00, 4 + fileNameToGetFromModeler.Length + 1).ToArray();

                        Buffer.BlockCopy(StructToBytes(packet), 0, continue_Databuffer, 0, 4);
                        Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(fileNameToGetFromModeler), 0, continue_Databuffer, 4, fileNameToGetFromModeler.Length);

                        this.SendStuff(continue_Databuffer, secure);
                        responseType = BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_OK;
                        ackLength = ReceiveAck(secure, ref responseType);

                    }
                    else { ackLength = 0; }
                }
                File.Close();
            }
            // True only when the last header was CMD_OK. ReceiveAck stores an error status in
            // responseType, so an error reply returns false.
            return (BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_OK == responseType);
        }
        /// <summary>
        /// The on/off flag travels in Database_id as 1 or 0. The fixed length 8 covers id and key.
        /// Returns 0 whatever the ack reports.
        /// </summary>
        public int SetChamberLight(Boolean on)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Set_Shark_Chamber_Light;
            packet.tag = 0;
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 8;
            if (on == true)
            {
                packet.Database_id = 0x01;
            }
            else
            {
                packet.Database_id = 0x00;
            }
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);

            return 0;
        }
        /// <summary>
        /// Returns the first int of the reply, or 0 when the ack has no payload, so an error status
        /// also reads as 0. A payload that is not a multiple of 4 makes ReceiveInts throw.
        /// </summary>
        public int GetChamberLight()
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Shark_Chamber_Light;
            packet.tag = 0;                //not used
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 8;
            packet.Database_id = 0;
            packet.Database_key = 0;

            this.SendStuff(StructToBytes(packet), secure);
            int ackCode = this.ReceiveAck(secure);
            int resultData = 0;
            if (ackCode > 0)
            {
                int[] resultDatas = this.ReceiveInts(ackCode, secure);
                resultData = resultDatas[0];
            }
            return resultData;
        }

        /// <summary>
        /// Database_key is never assigned here, so it goes out as 0 from the struct's default
        /// value. Returns 0 whatever the ack reports.
        /// </summary>
        public int SetBuildStyle(BUILD_STYLE style)
        {
            bool secure = true;

            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Set_Build_Style;

            packet.tag = 0;                                   // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 0x08;                  // low order 8 bits of length
            packet.Database_id = (int)style;

            this.SendStuff(StructToBytes(packet), secure);
            this.ReceiveAck(secure);

            return 0;
        }
        /// <summary>
        /// Built by hand like the string setters, but with no key field: the terminated ASCII text
        /// starts right after the header at byte 4. The whole 255-byte array is sent.
        /// </summary>
        public int SetNetworkParams(string value)
        {
            bool secure = true;
            value += '\0';

            byte[] buffer = new byte[255];
            buffer[0] = (byte)TCP_CMD.Set_Network_Params;
            buffer[1] = 0;
            buffer[2] = 0;
            buffer[3] = (byte)(4 + (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            System.Buffer.BlockCopy(ASCIIEncoding.ASCII.GetBytes(value), 0, buffer, 4, (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            this.SendStuff(buffer, secure);
            this.ReceiveAck(secure);

            return 0;
        }

        /// <summary>
        /// Same layout as the secure string setter: bytes 4-7 are a zero key and the terminated
        /// ASCII text starts at byte 8.
        /// </summary>
        public int SetDNSParams(string value)
        {
            bool secure = true;
            value += '\0';

            byte[] buffer = new byte[255];
            buffer[0] = (byte)TCP_CMD.Set_Network_DNS;
            buffer[1] = 0;
            buffer[2] = 0;
            buffer[3] = (byte)(4 + (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            buffer[4] = 0;
            buffer[5] = 0;
            buffer[6] = 0;
            buffer[7] = 0;
            System.Buffer.BlockCopy(ASCIIEncoding.ASCII.GetBytes(value), 0, buffer, 8, (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            this.SendStuff(buffer, secure);
            this.ReceiveAck(secure);

            return 0;
        }

        /// <summary>
        /// Same layout as SetNetworkParams: the header, then the terminated text from byte 4.
        /// </summary>
        public int SetHostName(string value)
        {
            bool secure = true;

            value += '\0';

            byte[] buffer = new byte[255];
            buffer[0] = (byte)TCP_CMD.Set_Computer_Name;
            buffer[1] = 0;
            buffer[2] = 0;
            buffer[3] = (byte)(4 + (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            System.Buffer.BlockCopy(ASCIIEncoding.ASCII.GetBytes(value), 0, buffer, 4, (ASCIIEncoding.ASCII.GetBytes(value)).Count());
            this.SendStuff(buffer, secure);
            this.ReceiveAck(secure);

            return 0;

        }

        /// <summary>
        /// Layout matches the secure string setter, with param as the low byte of a big-endian key
        /// at bytes 4-7 and text from byte 8. No terminator is appended, so the length is 4 plus
        /// the text bytes alone. The command byte is a numeric literal here rather than a TCP_CMD
        /// member.
        /// </summary>
        public void SetModelerUgradeCode(UPGRADE_FEATURES param, String value) 
        { 
            bool secure = true; 
            string value2 = value;
            Byte[] buffer = new Byte[255]; 
            buffer[0] = 97; 
            buffer[1] = 0; 
            buffer[2] = 0;     
            buffer[3] = (byte)(4 + (ASCIIEncoding.ASCII.GetBytes(value2)).Count()); 
            buffer[4] = 0; 
            buffer[5] = 0; 
            buffer[6] = 0; 
            buffer[7] = (byte)param; 
            System.Buffer.BlockCopy(ASCIIEncoding.ASCII.GetBytes(value2), 0, buffer, 8, (ASCIIEncoding.ASCII.GetBytes(value2)).Count()); 
            this.SendStuff(buffer, secure); 
            int ackCode = this.ReceiveAck(secure); 
        }

        /// <summary>
        /// Header-only command. Returns the first int of any reply, or 0 when the ack has no
        /// payload.
        /// </summary>
        public int SendTestEmail()
        {
            bool secure = true;

            cmd_struct packet = new cmd_struct();
            packet.cmd = (byte)TCP_CMD.Send_Test_Email;
            packet.tag = 0;                                             // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = (byte)(Marshal.SizeOf(packet) - CMD_HEADER_LENGTH);

            this.SendStuff(StructToBytes(packet), secure);

            int ackCode = this.ReceiveAck(secure);
            int resultData = 0;
            if (ackCode > 0)
            {
                int[] resultDatas = this.ReceiveInts(ackCode, secure);
                resultData = resultDatas[0];
            }
            return resultData;
        }

        //
        // Private helper functions
        //
        private Byte[] StructToBytes(get_database_cmd_struct Cmd)
        {
            // Copies the struct through unmanaged memory, so the bytes follow its marshalled
            // layout: the struct's field order and packing define what goes on the wire. The
            // overloads for the other command structs below work the same way.
            int dataSize = Marshal.SizeOf(Cmd);
            byte[] dataAsBytes = new byte[dataSize];
            IntPtr ptr = Marshal.AllocHGlobal(dataSize);
            Marshal.StructureToPtr(Cmd, ptr, true);
            Marshal.Copy(ptr, dataAsBytes, 0, dataSize);
            Marshal.FreeHGlobal(ptr);
            return dataAsBytes;
        }
        private Byte[] StructToBytes(database_cmd_struct Cmd)
        {
            int dataSize = Marshal.SizeOf(Cmd);
            byte[] dataAsBytes = new byte[dataSize];
            IntPtr ptr = Marshal.AllocHGlobal(dataSize);
            Marshal.StructureToPtr(Cmd, ptr, true);
            Marshal.Copy(ptr, dataAsBytes, 0, dataSize);
            Marshal.FreeHGlobal(ptr);
            return dataAsBytes;
        }
        private Byte[] StructToBytes(database_cmd_string_struct Cmd)
        {
            int dataSize = Marshal.SizeOf(Cmd);
            byte[] dataAsBytes = new byte[dataSize];
            IntPtr ptr = Marshal.AllocHGlobal(dataSize);
            // The marshaller writes the text only up to its terminator, so the buffer is zeroed
            // first and the rest of the text field goes out as zeros.
            Marshal.Copy(dataAsBytes, 0, ptr, dataSize);
            Marshal.StructureToPtr(Cmd, ptr, true);
            Marshal.Copy(ptr, dataAsBytes, 0, dataSize);
            Marshal.FreeHGlobal(ptr);
            return dataAsBytes;
        }
        private Byte[] StructToBytes(cmd_struct Cmd)
        {
            int dataSize = Marshal.SizeOf(Cmd);
            byte[] dataAsBytes = new byte[dataSize];
            IntPtr ptr = Marshal.AllocHGlobal(dataSize);
            Marshal.StructureToPtr(Cmd, ptr, true);
            Marshal.Copy(ptr, dataAsBytes, 0, dataSize);
            Marshal.FreeHGlobal(ptr);
            return dataAsBytes;
        }

        private Byte[] StructToBytes(JobCmdStruct Cmd)
        {
            int dataSize = Marshal.SizeOf(Cmd);
            byte[] dataAsBytes = new byte[dataSize];
            IntPtr ptr = Marshal.AllocHGlobal(dataSize);
            Marshal.StructureToPtr(Cmd, ptr, true);
            Marshal.Copy(ptr, dataAsBytes, 0, dataSize);
            Marshal.FreeHGlobal(ptr);
            return dataAsBytes;
        }
        
        /// <summary>
        /// Every request in this class reaches the network here. The flag picks the secure socket
        /// class or the plain one.
        /// </summary>
        private void SendStuff(Byte[] data, bool secure)
        {
            if (secure) BriviVia30003500CommunicationSocketSecure.Send(data);
            else BriviVia30003500CommunicationSocket.Send(data);
        }
        /// <summary>
        /// Reads the 4-byte reply header. Byte 0 is the status, byte 1 is not read, and bytes 2-3
        /// are the payload length, high byte first. The status goes to ackResponse in both
        /// branches, so the caller's initial value is overwritten unless the short-read exception
        /// is thrown first.
        /// </summary>
        private int ReceiveAck(bool secure, ref BriviVia30003500ErrorCodeEnums.CMD_ACK ackResponse)
        {
            byte[] receivedAckBytes = new byte[4];
            int recvlen = 0;
            if (secure) recvlen = BriviVia30003500CommunicationSocketSecure.Receive(ref receivedAckBytes, 4);
            else recvlen = BriviVia30003500CommunicationSocket.client.Receive(receivedAckBytes, 4, SocketFlags.None);
            if (recvlen < 4)
                throw new Exception("Ack packet length was not correct. Expected " + 4 + " but received " + recvlen);

            // Any status other than CMD_OK or CMD_MORE_DATA is stored in ackResponse and returns
            // 0, so callers see "no payload" rather than an exception. The payload for such a
            // reply, if any, is never read from the stream.
            if ((BriviVia30003500ErrorCodeEnums.CMD_ACK)receivedAckBytes[0] != BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_OK && BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_MORE_DATA != (BriviVia30003500ErrorCodeEnums.CMD_ACK)receivedAckBytes[0])
            {
                ackResponse = (BriviVia30003500ErrorCodeEnums.CMD_ACK)receivedAckBytes[0];
                return 0;
            }
            else
            {
                ackResponse = (BriviVia30003500ErrorCodeEnums.CMD_ACK)receivedAckBytes[0];
            }
            // Example: bytes {CMD_OK, 0, 0x01, 0x04} give 0x01 << 8 = 256, plus 4 = 260, so the
            // caller must read 260 bytes next.
            Int16 length = 0;
            length = (Int16)(receivedAckBytes[2] << 8);
            length += (Int16)receivedAckBytes[3];
            return length;

        }
        /// <summary>
        /// For callers that need only the length. The status is dropped, so an error reply looks
        /// the same as an empty payload.
        /// </summary>
        private int ReceiveAck(bool secure)
        {
            BriviVia30003500ErrorCodeEnums.CMD_ACK ackCode = BriviVia30003500ErrorCodeEnums.CMD_ACK.CMD_OK;
            return ReceiveAck(secure, ref ackCode);
        }
        /// <summary>
        /// Asks the socket for exactly stringlength bytes and decodes them as UTF-8.
        /// </summary>
        private String ReceiveString(int stringlength, bool secure)
        {
            byte[] receivedData = new Byte[stringlength];
            if (secure) BriviVia30003500CommunicationSocketSecure.Receive(ref receivedData, (UInt32)stringlength);
            else BriviVia30003500CommunicationSocket.client.Receive(receivedData, stringlength, SocketFlags.None);

            // Sized to the byte count, which is always enough because UTF-8 never yields more
            // characters than bytes. Slots left unfilled stay '\0' and end up in the string, as
            // does any zero terminator the modeler sends.
            char[] chars = new char[receivedData.Length];

            Decoder utf8Decoder = Encoding.UTF8.GetDecoder();
            utf8Decoder.GetChars(receivedData, 0, receivedData.Length, chars, 0);

            String PacketData = new String(chars);
            return PacketData;
        }
        /// <summary>
        /// The length must be a multiple of 4, or it throws before anything is read from the
        /// socket.
        /// </summary>
        private int[] ReceiveInts(int byteArrayLength, bool secure)
        {
            if ((byteArrayLength % 4) != 0)
                throw new Exception("ReceiveInts Error - byteArrayLength is not a multiple of 4");

            Byte[] receivedData = new Byte[byteArrayLength];
            if (secure) BriviVia30003500CommunicationSocketSecure.Receive(ref receivedData, (UInt32)byteArrayLength);
            else BriviVia30003500CommunicationSocket.client.Receive(receivedData, byteArrayLength, SocketFlags.None);

            int[] results = new int[byteArrayLength / 4];
            // BlockCopy moves the raw bytes into the ints in machine order. NetworkToHostOrder
            // then turns each big-endian value into a host int; for example, bytes 00 00 00 05
            // become 5.
            System.Buffer.BlockCopy(receivedData, 0, results, 0, byteArrayLength);
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = IPAddress.NetworkToHostOrder(results[i]);
            }
            return results;
        }
        /// <summary>
        /// Raw bytes with no decoding; GetFile writes them straight to the output file.
        /// </summary>
        private Byte[] ReceiveBytes(int byteArrayLength, bool secure)
        {
            Byte[] receivedData = new Byte[byteArrayLength];
            if (secure) BriviVia30003500CommunicationSocketSecure.Receive(ref receivedData, (UInt32)byteArrayLength);
            else BriviVia30003500CommunicationSocket.client.Receive(receivedData, byteArrayLength, SocketFlags.None);

            return receivedData;
        }
        /// <summary>
        /// Works apart from the shared client: it opens its own plain TCP socket to a fixed
        /// endpoint and sends a marshalled request for the user-security string table. Whatever one
        /// Receive returns, up to 1024 bytes, is decoded as UTF-8 and returned. The using block
        /// disposes the socket when the method returns.
        /// </summary>
        public String FirstTestMethod()
        {


            /***** Message Structure *****/
            get_database_cmd_struct packet = new get_database_cmd_struct();
            packet.cmd = (byte)TCP_CMD.Get_Database_String;

            packet.tag = 0;                                   // MSB*256 + LSB for packet number if desired, otherwise 0
            packet.msb_packet_length = 0;
            packet.lsb_packet_length = 0x08;                  // low order 8 bits of length
            packet.Database_id = (int)TABLE_ID.USER_SECURITY; 
            packet.Database_key = 0;

            /***** TCP Stuff *****/
            int port = 22378;
            IPAddress ipAddress = IPAddress.Parse("10.11.3.141");

            IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);      // port must match server program

            using (Socket sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                sendSocket.Connect(remoteEP);

                int size = Marshal.SizeOf(packet);
                byte[] arr = new byte[size];

                IntPtr ptr = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(packet, ptr, true);
                Marshal.Copy(ptr, arr, 0, size);
                Marshal.FreeHGlobal(ptr);

                sendSocket.Send(arr);

                byte[] MessageBytes = new byte[1024];
                int num = sendSocket.Receive(MessageBytes);

                // Sized to the bytes actually received, not to the 1024-byte buffer.
                char[] chars = new char[num];

                Decoder utf8Decoder = Encoding.UTF8.GetDecoder();
                utf8Decoder.GetChars(MessageBytes, 0, num, chars, 0);

                String message = new String(chars);
                return message;
            }

        }

        public String secondTestMethod()
        {
            // Always throws, whatever state the connection is in.
            throw new Exception("secondTestMethod has been deprecated with the migration to ssl");
        }
        #region  Mutex Stuff

        /// <summary>
        /// Locks the communications by opening the comm mutex
        /// </summary>
        public void Lock()
        {
            // Reuse the existing communications mutex
            // Otherwise create a mutex
            try
            {
                // OpenExisting throws when no mutex of that name exists yet, which sends control
                // to the general catch below that creates one. Once obtained, the handle stays in
                // _comMutex. The mutex is owned by the calling thread and is recursive: the same
                // thread may lock again, but then needs one UnLock per Lock.
                if (_comMutex == null) _comMutex = Mutex.OpenExisting("COM_MUTEX");
                // WaitOne has no timeout, so this blocks until the current owner releases the
                // mutex or ends.
                _comMutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The wait still took ownership; the previous owner ended without releasing it.
            }
            catch
            {
                // The mutex is created already owned (true). If another process created it at
                // the same moment, this call opens it unowned and waits for it instead.
                bool createdNew;
                _comMutex = new Mutex(true, "COM_MUTEX", out createdNew);
                // When this call created the mutex it already owns it, so waiting is needed only
                // for a mutex it merely opened.
                if (!createdNew) _comMutex.WaitOne();
            }
        }

        /// <summary>
        /// Unlocks the communications by releasing the comm mutex
        /// </summary>
        public void UnLock()
        {
            // Error checking for existing communication mutex

            try
            {
                // The handle opened by Lock is reused, so repeated calls open no new handles.
                if (_comMutex == null) _comMutex = Mutex.OpenExisting("COM_MUTEX");
            }
            catch
            {
                // If no mutex of that name exists, one is created already owned by this thread, so
                // the ReleaseMutex below has something to release. ReleaseMutex throws when the
                // calling thread does not own the mutex, for example when UnLock runs on a
                // different thread from Lock, and that exception is swallowed too.
                _comMutex = new Mutex(true, "COM_MUTEX");
            }

            //release the mutex, ignore any errors;
            //if unlocking is prematurely called multiple times.
            //it is because it has already been unlocked.

            try { _comMutex.ReleaseMutex(); }
            catch { }
        }

#endregion
    }
}
