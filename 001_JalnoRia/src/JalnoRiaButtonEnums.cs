/*
 * Gives names to the integer codes of the operator buttons through a single enum nested in a
 * class, so code can compare or switch on BUTTON members instead of bare numbers; each member
 * carries an explicit value, which keeps every name bound to its number.
 */
using System.Linq;

namespace JalnoRia
{
    /// <summary>
    /// Return values from operator button presses on the 3000 touch screen controller
    /// </summary>
    public class JalnoRiaButtonEnums
    {
        /// <summary>
        /// The explicit int base makes the cast direct both ways: (int)BUTTON.BTN_ABORT is 7, and
        /// casting 7 back gives BTN_ABORT.
        /// </summary>
        public enum BUTTON : int
        {
            /// <summary>
            /// BTN_NONE is 0, the default of any BUTTON field or array element, so a value that was
            /// never set reads as no button.
            /// </summary>
            BTN_NONE = 0,
            BTN_ONLINE = 1,
            BTN_REPEAT_JOB = 2,
            BTN_TEST = 3,
            BTN_SHUTDOWN = 4,
            BTN_PAUSE = 5,
            BTN_CONTINUE = 6,
            BTN_ABORT = 7,
            BTN_DIAGNOSTICS = 8,
            BTN_SCROLL_LEFT = 9,
            BTN_SCROLL_RIGHT = 10,
            BTN_YES = 11,
            /// <summary>
            /// 12 has no member, so a 12 cast to BUTTON has no name and its ToString returns "12";
            /// 16, 27 and 69 are without a name in the same way.
            /// </summary>
            BTN_NO = 13,
            BTN_SCROLL_UP = 14,
            BTN_SCROLL_DOWN = 15,
            BTN_REFRESH = 17,
            BTN_OUT_PURGE = 18,
            BTN_CROSS_PURGE = 19,
            BTN_NOSE_WIPE = 20,
            BTN_FUEL_MATERIAL = 21,
            BTN_TEST_FIRE = 22,
            BTN_TEST_PRINT = 23,
            BTN_DEMO_JOB = 24,
            BTN_TEST_YPIXEL = 25,
            BTN_TEST_ALIGN = 26,
            BTN_ZINC_JOB = 28,
            BTN_OFFLINE = 29,
            BTN_DROPVOL1_JOB = 30,
            BTN_CONTINUOUS_PRINT = 31,
            BTN_DROP_HV_JOB = 32,
            BTN_DROP_FE_JOB = 33,
            BTN_TAGTEST_SUPPORT_JOB = 34,
            BTN_MENU = 35,
            BTN_DROPVOL2_JOB = 36,
            BTN_CURE_PLATFORM = 37,
            BTN_REFRESH_LCD = 38,
            BTN_DISARM = 39,
            BTN_RESTART_SERVICE = 40,
            BTN_RESTART_WINDOWS = 41,
            BTN_DROP_JVS_JOB = 42,
            BTN_DROP_JVP_JOB = 43,
            BTN_SABER_ANGLE = 44,
            BTN_PH_MAINT = 45,
            BTN_DROPVOL_SFDM_PART = 46,
            BTN_DROPVOL_SFDM_SUPP = 47,
            BTN_RESULT_SUCCESS = 48,
            BTN_RESULT_ERROR = 49,
            BTN_TRAINING_CONFIRMATION = 50,
            BTN_DONGLE_ARM = 51,
            BTN_FAN_LOW_SPEED = 52,
            BTN_FAN_MEDIUM_SPEED = 53,
            BTN_FAN_HIGH_SPEED = 54,
            BTN_SEND_TEST_EMAIL = 55,
            BTN_TOUCH_MENU_PLUS_UPGRADE = 56,
            BTN_TOUCH_MENU_MAX_UPGRADE = 57,
            BTN_WARMUP = 58,
            BTN_MATERIAL_CHANGEOUT_WIZARD = 59,
            BTN_TAGTEST_PART_JOB = 60,
            BTN_TEST_X_AXIS = 61,
            BTN_PH_MAINT_COMPLETE = 62,
            BTN_PH_MAINT_EXIT = 63,
            BTN_TEST_PRINT_RECOVERY = 64,
            BTN_PH_MAINT_PURGE = 65,
            BTN_MATERIAL_UPPER_CHANGEOUT_WIZARD = 66,
            BTN_MATERIAL_LOWER_CHANGEOUT_WIZARD = 67,
            BTN_TOUCH_MENU_PRO_UPGRADE = 68,
            /// <summary>
            /// 70 is the highest value; a new member needs its own unused number, either one of the
            /// gaps or one above 70.
            /// </summary>
            BTN_HMS_MAINT = 70,
         }
    }
}
