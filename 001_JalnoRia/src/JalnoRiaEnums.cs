using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

namespace JalnoRia
{
    /// <summary>
    /// Constants and wire-format types shared by the client code; all sizes are in bytes, and
    /// multi-byte protocol fields travel in network (big-endian) order.
    /// </summary>
    public class JalnoRiaEnums
    {
        /// <summary>
        /// Max allowable size of the queue
        /// </summary>
        public const int MAX_QUEUE_SIZE = 505;

        /// <summary>
        /// Number of elements in the command header
        /// </summary>
        public const int CMD_HEADER_LENGTH = 4;

        /// <summary>
        /// Number of elements in the response command header
        /// </summary>
        public const int RESP_HEADER_LENGTH = 4;

        /// <summary>
        /// size of words
        /// </summary>
        public const int WORD_LENGTH = 4;

        /// <summary>
        /// Size of a key
        /// </summary>
        public const int KEY_SIZE = WORD_LENGTH;

        /// <summary>
        /// Size of a table identifier
        /// </summary>
        public const int TABLE_ID_SIZE = WORD_LENGTH;

        /// <summary>
        /// Size of a value
        /// </summary>
        public const int VALUE_SIZE = WORD_LENGTH;

        /// <summary>
        /// Records are 8 bytes long
        /// </summary>
        public const int RECORD_SIZE = KEY_SIZE + VALUE_SIZE;
      
        /// <summary>
        /// supported length for get database value command packet
        /// </summary>
        public const int GET_DATABASE_VALUE_CMD_PACKET_LENGTH = TABLE_ID_SIZE + KEY_SIZE;

        /// <summary>
        /// supported length for set database value command packet
        /// </summary>
        public const int SET_DATABASE_VALUE_CMD_PACKET_LENGTH = TABLE_ID_SIZE + KEY_SIZE + VALUE_SIZE;

        /// <summary>
        /// supported length for get database value response packet
        /// </summary>
        public const int GET_DATABASE_VALUE_RESP_PACKET_LENGTH = WORD_LENGTH;

        /// <summary>
        /// supported length for get database string command packet
        /// </summary>
        public const int GET_DATABASE_STRING_CMD_PACKET_LENGTH = TABLE_ID_SIZE + KEY_SIZE;

        /// <summary>
        /// Import Data structure for queue content
        /// </summary>
        public class QueueStruct
        {
            /// <summary>
            /// Number of valid entries in saJob; entries at or beyond this index carry no meaning.
            /// </summary>
            public int iQueueSize;
            public int iTimeStamp; // time queue was read
            /// <summary>
            /// Fixed at MAX_QUEUE_SIZE (505) slots, so a reported queue larger than that cannot be
            /// stored here; the elements start out null until filled.
            /// </summary>
            public JobStruct[] saJob = new JobStruct[MAX_QUEUE_SIZE];

            public class JobStruct
            {
                public int iKey;
                public int iTimeStamp;
                public int iFinishTaskTimeOffset;
            }
        }        
       
        /// <summary>
        /// Structure of a command packet which has a key (only support get database string)
        /// </summary>
        public struct JobCmdStruct
        {
            /// <summary>
            /// These four bytes form the command header, laid out in the order given by CMD_INDEX
            /// (CMD_HEADER_LENGTH = 4).
            /// </summary>
            public byte cmd;
            public byte tag;
            /// <summary>
            /// The packet length is split across two bytes, high byte first; for example a length
            /// of 260 is sent as 0x01 then 0x04.
            /// </summary>
            public byte msb_packet_length;
            public byte lsb_packet_length;

            // key value pair - coded in big-endian byte order, convert to little endian
            private Int32 key;
            /// <summary>
            /// The backing field always holds network order, so writing and then reading Key
            /// returns the same host-order value; read the private field directly only when copying
            /// raw bytes onto the wire.
            /// </summary>
            public Int32 Key
            {
                // NetworkToHostOrder swaps the bytes on a little-endian host and leaves them
                // unchanged on a big-endian one.
                get { return System.Net.IPAddress.NetworkToHostOrder(key); }
                set { key = System.Net.IPAddress.HostToNetworkOrder(value); }
            }            
        }

        /// <summary>
        /// Structure of get database value command packet
        /// </summary>
        public struct get_database_cmd_struct
        {
            /// <summary>
            /// Only the four header bytes plus the two Int32 fields are declared, so the payload is
            /// GET_DATABASE_VALUE_CMD_PACKET_LENGTH = 8 bytes.
            /// </summary>
            public byte cmd;
            public byte tag;
            public byte msb_packet_length;
            public byte lsb_packet_length;

            // database identification - coded in big-endian byte order, convert to little endian
            private Int32 database_id;
            /// <summary>
            /// The setter stores the value byte-swapped; for example 1 becomes 0x01000000 in the
            /// field on a little-endian host.
            /// </summary>
            public Int32 Database_id
            {
                get { return System.Net.IPAddress.NetworkToHostOrder(database_id); }
                set { database_id = System.Net.IPAddress.HostToNetworkOrder(value); }
            }

            // key value pair - coded in big-endian byte order, convert to little endian
            private Int32 database_key;
            public Int32 Database_key
            {
                get { return System.Net.IPAddress.NetworkToHostOrder(database_key); }
                set { database_key = System.Net.IPAddress.HostToNetworkOrder(value); }
            }
        }

        /// <summary>
        /// Structure of a command packet
        /// </summary>
        public struct database_cmd_struct
        {
            /// <summary>
            /// Header plus table id, key and value gives a payload of
            /// SET_DATABASE_VALUE_CMD_PACKET_LENGTH = 12 bytes.
            /// </summary>
            public byte cmd;
            public byte tag;
            public byte msb_packet_length;
            public byte lsb_packet_length;

            // database identification - coded in big-endian byte order, convert to little endian
            private Int32 database_id;
            public Int32 Database_id
            {
                get { return System.Net.IPAddress.NetworkToHostOrder(database_id); }
                set { database_id = System.Net.IPAddress.HostToNetworkOrder(value); }
            }

            // key value pair - coded in big-endian byte order, convert to little endian
            private Int32 database_key;
            public Int32 Database_key
            {
                get { return System.Net.IPAddress.NetworkToHostOrder(database_key); }
                set { database_key = System.Net.IPAddress.HostToNetworkOrder(value); }
            }

            // key value pair - coded in big-endian byte order, convert to little endian
            private Int32 key_value;
            /// <summary>
            /// The value follows the same big-endian storage rule as the id and key, so all three
            /// fields must be set through their properties.
            /// </summary>
            public Int32 Key_value
            {
                get { return System.Net.IPAddress.NetworkToHostOrder(key_value); }
                set { key_value = System.Net.IPAddress.HostToNetworkOrder(value); }
            }            
        }
        /// <summary>
        /// List of command indexes
        /// </summary>
        public enum CMD_INDEX
        {
            /// <summary>
            /// Byte offsets of the header fields within a command packet.
            /// </summary>
            CMD = 0,
            TAG,
            MSB_PACKET_LENGTH,
            LSB_PACKET_LENGTH
        };

        /// <summary>
        /// Command codes sent in the cmd byte. The values are fixed by the printer protocol, so
        /// existing members must not be renumbered.
        /// </summary>
        public enum TCP_CMD
        {
            Data_Transfer = 0x02,
            
            /* Database commands. */
            Get_Database_String = 0x05,
            Set_Database_String = 0x06,
            
            /* Job manipulation commands. */
            Get_Build_Parameters = 0x07,
            Get_Build_Estimation_Parameters = 0x08,
            Get_Aurora_Build_Estimation_Parameters = 0x09,
            Get_Alternate_Build_Style_Platform_Parameters=0x0A,
            Delete_Job = 0x0B,
            Move_Job = 0x0C,
            Start_Job_Transfer = 0x0D,
            Delete_File = 0x0E,
            Load_Job = 0x0F,   
            Execute_Program = 0x10,
            Get_File = 0x11,
            Get_Job = 0x12,
            Send_Job = 0x13,
            
            /* Modeler control commands */
            Lock_Modeler = 0x14,
            Unlock_Modeler = 0x15,
            Promote_Job = 0x16,
            Demote_Job = 0x17,
            Copy_Job = 0x18,
            
            /// <summary>
            /// The numbering has gaps, for example 0x19 to 0x1D, so the members must not be treated
            /// as a contiguous range.
            /// </summary>
            Move_To_MovedQueue = 0x1E,
                    
            Store_To_File = 0x21,
            End_Of_File = 0x22,
            Store_To_File2 = 0x23,
            Data_Transfer2 = 0x24,
            End_Of_File2 = 0x25,
            Get_More_Data = 0x26,
            
            Get_Database_Value = 0x29,
            Set_Database_Value = 0x2A,

            Get_Job_Status = 0x32,

            /* Get job queue status. */
            Get_Last_Build_Queue_Status = 0x3B,
            Get_Pending_Job_Queue_Status = 0x3C,
            Get_Support_Generation_Queue_Status = 0x3D,
            Get_Building_Queue_Status = 0x3E,
            Get_Build_Log_Queue_Status = 0x3F,
            Get_Moved_Queue_Status = 0x40,
            Get_Modeler_Name = 0x41,
            
            Get_Pending_Job = 0x42,
            Get_Security_User_Index = 0x43,
            Get_Modeler_Type_Info = 0x44,

            Set_Diag_Notify_Socket = 0x50,
            Set_Log_Notify_Socket = 0x51,
            Remove_Diag_Notify_Socket = 0x52,
            Remove_Log_Notify_Socket =  0x53,
            Get_Diag_Listen_Socket = 0x58,

            /* Send files */
            Send_Volume_Data_Support = 0x59,
            Send_Volume_Data_Part = 0x5A,
            Send_Layer_X_Extents = 0x5B,
            Send_Job_Complete = 0x5C,

            Get_Secure_String = 0x5D,
            Get_Secure_Int = 0x5E,
            Set_Secure_String = 0x5F,
            Set_Secure_Int = 0x60,
            Send_Secure_Upgrade_Code = 0x61,

            Send_Button_Event = 0x64,
            Get_Material_Status=0x65,
            Get_Modeler_Statistics = 0x66,
            Set_Shark_Chamber_Light = 0x67,
            Get_Shark_Chamber_Light = 0x68,
            Send_Test_Email = 0x69,

            Set_Build_Style = 0x78,
            Set_Network_Params = 0x79,
            Set_Network_DNS = 0x7A,
            Set_Computer_Name = 0x7B
        };

        public enum BUILD_STYLE
        {
            BUILD_HD = 0,
            BUILD_UHD,
            BUILD_HDX,
            BUILD_XHD,
            BUILD_HDS,
            BUILD_UHDS,
            BUILD_HDP,
        };

        /// <summary>
        /// Keys into the MODELER_INTERFACE table. The main window asks for every member in turn, so
        /// adding a member adds one more request.
        /// </summary>
        public enum MOD_INTERFACE
        {
            MI_DEFAULT = 0,
            MI_ONLINE_BUILD =1,
            MI_CURRENT_LAYER = 2,
            MI_TOTAL_LAYERS = 3,
            MI_POLYMER_STATUS = 4,
            MI_MODELER_STATUS = 5,
            MI_PROCESS_CONTROL = 6,
            MI_DISK_FREE = 7,
            MI_ELAPSED_BUILD_SECONDS = 8,
            MI_ESTIMATED_REMAIN_SECONDS = 9,
            MI_ESTIMATED_BUILD_SECONDS = 10,
            MI_BUILD_PROGRESS = 11,
            MI_PRINT_RATIO = 12,
            MI_LAYER_WAS_PAUSED = 13,
            MI_DHCP_ENABLED = 14,
            MI_MAX_ENABLED = 15,
            MI_PLUS_ENABLED = 16,
            MI_EMAIL_ENABLED = 17,
            MI_MATERIAL_CHANGE_HMS_PROGRESS = 18,
            MI_PRO_ENABLED = 19,
        }
        /// <summary>
        /// Members are implicitly numbered from 0 in the order listed, so reordering them changes
        /// the values sent.
        /// </summary>
        public enum PROCESS_CONTROL
        {
            PROCESS_NONE = 0,
            PROCESS_START,
            PROCESS_ABORT,
            PROCESS_PAUSE,
            PROCESS_CONTINUE,
            PROCESS_ONLINE,
            PROCESS_LOCK,
            PROCESS_UNLOCK
        }
        
        public enum POLYMER_STATUS
        {
            POLYMER_OK = 0,  
            POLYMER_INSERT_CARTRIDGE = 1,
            POLYMER_EMPTY_WASTE_TRAY = 2
        }

        /// <summary>
        /// Starts at 1. The values 90 and 91 sit outside the main range, which suggests they are
        /// set on the client side rather than by the printer.
        /// </summary>
        public enum MODELER_STATUS
        {
            MODELER_ERROR = 1,
            MODELER_ONLINE = 2,
            MODELER_BUILD = 3,
            MODELER_REMOVE_PART = 4,
            MODELER_OFFLINE = 5,  
            MODELER_PAUSED = 6,
            MODELER_STANDBY = 7,
            MODELER_LOCKED = 8,
            MODELER_PRE_BUILD = 9,
            MODELER_POST_BUILD = 10,
            MODELER_ABORTED = 11,
            MODELER_DOOR_OPEN,
            MODELER_COOLING,
            MODELER_MOVE_Z,
            MODELER_CHANGE_CUTTER_BAR,
            MODELER_MATERIAL_CHANGE,
            MODELER_CHANGEMATERIAL_PROMPT,

            MODELER_COMM_ERROR = 90,
            MODELER_UNKNOWN_STATE = 91
        }
        
        /// <summary>
        /// Sparse keys; only the listed numbers are defined.
        /// </summary>
        public enum COMMUNICATION_INTS
        {


            CI_UNIQUE_TAG = 41,
            CI_EMAIL_ENABLED = 42,
            CI_TOTAL_SECURITY_USERS = 53,
            CI_PART_MELT_SECONDS = 60,
            CI_SUPPORT_MELT_SECONDS = 61,
            CI_PART_MELT_UMB_SECONDS = 62,
            CI_MATERIAL_SELECT = 70,
            CI_MATERIAL_CONFIGURATION = 71,

            CI_PH_PURGING = 80,
            CI_PH_MAINTENANCE = 81,
            CI_PH_FILLING = 82,

            CI_HMS_MAINTENANCE = 83,

        };

        public enum UPGRADE_FEATURES
        {
            PLUS_UPGRADE = 0,
            MAX_UPGRADE,
            PRO_UPGRADE
        };

        /// <summary>
        /// Keys for string parameters. The button that reads strings walks every member, one
        /// request each.
        /// </summary>
        public enum STRING_PARAMETERS_WHICH_MUST_MATCH_TJ_AND_AURORA_CLIENTS 
        {
            CSP_LOCAL_BUILD_MSG = 12,
            CSP_LOCAL_MATERIAL_MSG = 13,
            CSP_LOCAL_STATUS_MSG = 14,
            CSP_LOCAL_MESSAGE_MSG = 15,
            CSP_QUEUE_ROOT_DIRECTORY = 22,
            CSP_STRING_VERSION_NO = 25,
            CSP_STRING_COMPUTER_NAME = 26,
            CSP_STRING_CURRENT_TIME = 27,
            CSP_STRING_SECURITY_ADMIN_PASSWORD = 28,
            CSP_STRING_MATERIAL_PROPERTIES = 40,
            CSP_STRING_BUILD_DATE = 41,
            CSP_STRING_BUILD_TIME = 42,
            CSP_STRING_AVAILABLE_STYLES = 44,
            CSP_STRING_DEFAULT_STYLE = 45,

            CSP_NETWORK_IP_ADDRESS = 100,
            CSP_NETWORK_SUBNET_MASK = 101,
            CSP_NETWORK_GATEWAY_ADDRESS = 102,
            CSP_NETWORK_DNS_ADDRESS = 103,
            CSP_NETWORK_MAC_ADDRESS = 104
        };
        public enum BUILD_TIMES_KEYS 
        { 
            ELAPSED_TIME = 1, 
            COMPLETION_ESTIMATION 
        };

        /// <summary>
        /// Implicitly numbered 0 to 6; the order of the members sets their values. ALL names every
        /// queue together and is never polled on its own.
        /// </summary>
        public enum PRINT_QUEUE_TYPES
        {
            PENDING = 0,
            SUPPORT_GEN,
            BUILDING,
            BUILD_LOG,
            BUILD_LAST,
            MOVED,
            ALL
        };
        public enum PLATFORM_KEYS
        {
            Z_HEIGHT = 1,
            X_LENGTH,
            Y_LENGTH,
            Z_MINIMUM,
            MAX_WEIGHT,
        };

        /// <summary>
        /// Table identifiers; explicit values restart the implicit count, so FILES is 20 and
        /// COMMON_INT_TABLE is 23, with the following members counting on from there.
        /// </summary>
        public enum TABLE_ID
        {
            DEFAULT_TABLE = 0,
            PROCESS_STATUS = 1,
            PROCESS_CONTROL,
            BUILD,
            BUILD_TIMES,
            MODELER_INTERFACE,
            PLATFORM,
            JSL_EVENTS = 8,
            PREP_EVENTS,
            DSP_EVENTS,
            TCP_EVENTS,
            LCD_EVENTS,
            DIAG_EVENTS,
            MATERIAL_EVENTS,
            HEATER_EVENTS,
            DEBUG_EVENTS,
            PROCESS_SUBSTATUS,
            FILES = 20,
            COMMON_INT_TABLE = 23,
            COMMON_FLOAT_TABLE,
            COMMON_STRING_TABLE,
            DB_STRING_TABLE,
            DSP_FLOAT_TABLE,
            USER_SECURITY,
            SUPPORT_EVENTS,
            PART_EVENTS
        };

        public enum SECURE_STRING_PARAMETER
        {
            EMAIL_SMTP_SERVER_NAME = 0,
            EMAIL_ADMIN_EMAIL_ADDRESS,
            EMAIL_LOGIN_USER_NAME,
            EMAIL_LOGIN_USER_PASSWORD
        };

        public enum SECURE_INT_PARAMETER
        {
            EMAIL_SMTP_SERVER_PORT = 0,
            EMAIL_USE_TLS,
            EMAIL_OPTIONS
        };

        /// <summary>
        /// Bit flags that are meant to be ORed together; for example BUILD_START | BUILD_ABORT
        /// gives 0x05.
        /// </summary>
        public enum EMAIL_OPTIONS
        {
            BUILD_START = 0x01,
            BUILD_COMPLETE = 0x02,
            BUILD_ABORT = 0x04,
            LOW_CARTRIDGE = 0x08
        };
        
        public enum RESP_INDEX
        {
           /// <summary>
           /// Offset of the acknowledge byte within a response.
           /// </summary>
           CMD_ACKNOWLEDGE = 0
        };


        // Struct that defines the Broadcast socket communication between the Windows PC and the Modeler
        public struct MachineBroadcastData
        {
            public String ip;
            public String name;
            public String version;
        }

        /// <summary>
        /// Structure of a command acknowledgement
        /// </summary>
        public struct commandAck
        {
            // The command response tag.  This tag matches one tag that was sent 
            // by the client to this modeler.  
            public Byte nCmdAck;

            // The number of bytes in all of the response data.
            public UInt16 responseLength;
        }
        /// <summary>
        /// Structure of a command packet
        /// </summary>
        public struct cmd_struct
        {
            /// <summary>
            /// A header-only packet; a command with no payload has a length of 0.
            /// </summary>
            public Byte cmd;
            public Byte tag;
            public byte msb_packet_length;
            public byte lsb_packet_length;
        }
        /// <summary>
        /// Structure of a command packet
        /// </summary>
        public struct database_cmd_string_struct
        {
            public Byte cmd;
            public Byte tag;
            public byte msb_packet_length;
            public byte lsb_packet_length;

            /// <summary>
            /// Unlike the other packet structs, these fields are public and are stored in host
            /// order, so any byte swapping must be done by whoever writes them out.
            /// </summary>
            public Int32 database_id;

            public Int32 database_key;

            /// <summary>
            /// Sent as text in a fixed field of 244 bytes, NUL-terminated, so the struct is 256
            /// bytes on the wire; longer text is cut to 243 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 244)]
            public String key_value;
        }


    }
}
