/*
 * Holds two enums of numeric status codes inside one class: CMD_ACK names the replies to commands
 * and ERROR_CODES names the errors the machine can report. Every member carries an explicit value,
 * so each name stays tied to its number whatever the order of the members, and a received integer
 * gets its name by being cast to the matching enum.
 */
namespace JalnoRia
{
    /// <summary>
    /// Encapsulates all the error codes used internally and externally
    /// </summary>
    public class BriviVia30003500ErrorCodeEnums
    {
        /// <summary>
        /// Every value here lies between 0 and 255, so each fits in one byte; CMD_OK is 0 and the
        /// rest fall in three bands: 125 to 135, 200 to 204, and 255 alone.
        /// </summary>
        public enum CMD_ACK
        {
            CMD_OK = 0,
            /// <summary>
            /// The same number means different things in the two enums: 130 cast to CMD_ACK is
            /// CMD_INVALID_VALUE, but cast to ERROR_CODES it is DSP_ERR_130, so a raw code has to
            /// be read with the enum it came from.
            /// </summary>
            CMD_UNKNOWN = 125,	
            CMD_ABORTED = 126,	
            CMD_REJECTED = 127,	
            CMD_INVALID_TABLE_ID = 128,	
            CMD_INVALID_KEY = 129,	
            CMD_INVALID_VALUE = 130,	
            CMD_INVALID_OPERATION = 131,	
            CMD_QUEUE_FULL = 132,	
            CMD_QUEUE_EMPTY = 133,	
            CMD_INVALID_PID = 134,	
            CMD_DISK_FULL = 135,

            CMD_MORE_DATA = 200,
            CMD_GET_PARAMETER_ERROR = 201,
            CMD_SET_PARAMETER_ERROR = 202,
            CMD_MAX_CONNECTIONS_REACHED = 203,
            CMD_UPGRADE_INVALID = 204,

            /// <summary>
            /// 255 is the largest byte value; an integer that is not listed, such as 136, still
            /// casts without error to a nameless value, for which Enum.IsDefined returns false and
            /// ToString gives the digits.
            /// </summary>
            CMD_UNKNOWN_ERROR = 255	
        };
        /// <summary> Possible error codes that can be reported by the BriviVia 3000/3500</summary>
        public enum ERROR_CODES
        {
            /// <summary>
            /// ERROR_CODES keeps the default int base; EC_OK is 0, which is also the value of any
            /// ERROR_CODES field that was never set.
            /// </summary>
            EC_OK = 0,		
            EC_FALSE = 1,

            DSP_ERR_1 = 1,
            DSP_ERR_2 = 1,
            DSP_ERR_3 = 3,
            DSP_ERR_4 = 4,
            DSP_ERR_5 = 5,
            DSP_ERR_6 = 6,
            DSP_ERR_7 = 7,
            DSP_ERR_8 = 8,
            DSP_ERR_9 = 9,
            DSP_ERR_10 = 10,
            /// <summary>
            /// The codes come in numbered bands with gaps, such as 11 to 19 and 32 to 33 left
            /// without a name, so a new member needs an explicit number that is not yet used.
            /// </summary>
            S_ERR_MAX_COPIES = 20,
            S_ERR_MAX_COMPONENTS = 21,
            S_ERR_OVERSIZE_PART = 22,
            RT_TEMPERATURE_ERROR = 23,
            RT_PUMP_SWITCH_ERROR = 24,
            RT_MAT_FEED_ERROR = 25,
            RT_DRAIN_ERROR = 26,
            RT_DSP_ERROR = 27,
            RT_FORCED_ERROR = 28,
            RT_DSP_DEAD_ERROR = 29,
            RT_VACUUM_ERROR = 30,
            EXPIRED_MATERIAL_ERROR = 31,
            DISCARD_CARTRIDGE_FAILED = 34,
            CARTRIDGE_NOT_READY_ERROR = 35,
            PRINTHEAD_MISSING_JETS = 36,
            RT_ERROR = 41,
            PREP_ERROR_CODE = 42,
            STATE_MACHINE_ERROR = 44,
            DSP_SEND_PARAM_ERROR = 45,
            DSP_CMD_ERROR = 46,
            DSP_TIMEOUT_ERROR = 47,
            RT_RECOVERABLE_ERROR = 49,
            UV_LAMP_POWER_ERROR = 50,
            DELAMINATION_ERROR = 51,
            MISSING_PLATFORM = 52,
            WASTE_DRAWER_OPEN = 53,
            DISCARDED_PART_CARTRIDGE_ERROR = 54,
            DISCARDED_SUPPORT_CARTRIDGE_ERROR = 55,
            /// <summary>
            /// The second DSP_ERR band runs from 101 to 136 and skips 111 to 119 and 127 to 129.
            /// </summary>
            DSP_ERR_101 = 101,
            DSP_ERR_102 = 102,
            DSP_ERR_103 = 103,
            DSP_ERR_104 = 104,
            DSP_ERR_105 = 105,
            DSP_ERR_106 = 106,
            DSP_ERR_107 = 107,
            DSP_ERR_108 = 108,
            DSP_ERR_109 = 109,
            DSP_ERR_110 = 110,
            DSP_ERR_120 = 120,
            DSP_ERR_121 = 121,
            DSP_ERR_122 = 122,
            DSP_ERR_123 = 123,
            DSP_ERR_124 = 124,
            DSP_ERR_125 = 125,
            DSP_ERR_126 = 126,
            DSP_ERR_130 = 130,
            DSP_ERR_131 = 131,
            DSP_ERR_132 = 132,
            DSP_ERR_133 = 133,
            DSP_ERR_134 = 134,
            DSP_ERR_135 = 135,
            DSP_ERR_136 = 136,
            DSP_NOT_OPEN = 140,
            CRD_REMOTE_XMT_FAILURE = 141,
            CRD_REMOTE_EXECUTE_FAILURE = 142,
            CRD_REMOTE_RCV_FAILURE = 143,
            CRD_DUAL_PORT_RAM_TEST_FAILURE = 144,
            CRD_BOOT_LOAD_FAILURE = 145,
            CRD_COF_FILE_NOT_FOUND = 146,
            CRD_COF_LOADING_FAILURE = 147,
            CRD_COF_START_ADDRESS_NOT_FOUND = 148,
            CRD_COF_FILE_EXECUTION_FAILURE = 149,
            /// <summary>
            /// Codes 200 to 210 cover host lookup, socket creation, connecting, binding and
            /// timeouts; they are apart from the CMD_ACK band that also starts at 200.
            /// </summary>
            TCP_BAD = 200,
            NO_HOST_FOUND = 201,
            NO_SERVICES_FOUND = 202,
            UNABLE_TO_CREATE_SOCKET = 203,
            UNABLE_TO_MAKE_CONNECTION = 204,
            UNABLE_TO_READ_SOCKET_ADDRESS = 205,
            UNABLE_TO_BIND_SOCKET = 206,
            NO_PROTOCOL_ENTRY_FOUND = 207,
            SOCKET_TIMEOUT_ERROR = 208,
            PROTOCOL_VIOLATION_ERROR = 209,
            UNKNOWN_SOCKET_ERROR = 210,
            DUBIOUS_COMP = 220,
            BAD_COMP = 221,
            BAD_DCTS = 222,
            BAD_FILL = 223,
            BAD_COMP_NAME = 224,
            NO_RLEFILENAME = 225,
            INCORRECT_ARGS = 226,
            BAD_CTL_FILE = 227,
            CANNOT_OPEN_RLE = 228,
            OUT_OF_MAIN_MEMORY = 229,
            EXCEEDED_SWAP_BUFFER_SIZE = 230,
            MAX_BLOCKS_TOO_SMALL = 231,
            ERROR_FILE_WRITE = 232,
            ERROR_RLE_WRITE = 233,
            EXCEEDED_BUFFER_SIZE = 233,
            /// <summary>
            /// The OSL_ band runs from 300 to 307 without a gap.
            /// </summary>
            OSL_PHYSALLOC_FAILURE = 300,
            OSL_UNABLE_TO_OPEN_IO_READ_DRIVER = 301,
            OSL_UNABLE_TO_OPEN_IO_WRITE_DRIVER = 302,
            OSL_UNABLE_TO_OPEN_MAPMEM_DRIVER = 303,
            OSL_INPORTB_FAILURE = 304,
            OSL_OUTPORTB_FAILURE = 305,
            OSL_INPORTW_FAILURE = 306,
            OSL_OUTPUTW_FAILURE = 307,
            /// <summary> Vendor error codes begin at 400 </summary>
            ERROR_VALIDATE_CRYPT_KEY = 400,
            ERROR_READ_ENCRYPTED_FILE = 401,
            ERROR_DECRYPT_FILE_DATA = 402,
            ERROR_WRITE_DECRYPTED_FILE = 403,
            ERROR_INVALID_STL_INDEX = 404,
            /// <summary>
            /// 405 is the highest value in ERROR_CODES.
            /// </summary>
            PCS_NOT_AVAILABLE = 405
        }
    }
}
