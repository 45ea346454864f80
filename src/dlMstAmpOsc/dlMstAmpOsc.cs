using System;

namespace BraviNor.dlMstAmpOsc
{
    public enum Config : UInt16
    {
        /// <summary>
        /// The two deprecated IDs are kept so that IDs 0x02 to 0x04 keep their values.
        /// </summary>
        PRECISION       = 0x00, /* !! Deprecated !! - PRECISION defined in millicents [10^-5] */
        CHECK_PRECISION = 0x01, /* !! Deprecated !! - Checking defined in millicents [10^-5] */
        MIN_FIELD       = 0x02, /* Minimum linear field [uA/m] */
        MAX_FIELD       = 0x03, /* Maximum linear field [uA/m] */
        AMPLIFIER_GAIN  = 0x04, /* Amplifier Gain */
    }

    public enum Error : Byte
    {
        /// <summary>
        /// The driver error codes start at 0x80.
        /// </summary>
        FIELD_TOO_HIGH               = 0x80,
        FIELD_TOO_LOW                = 0x81,
        FIELD_GAP                    = 0x82,
        FIELD_PRECISION_NOT_ACHIEVEABLE = 0x83,
        NOT_CAL                      = 0x84,
        COULD_NOT_FIND_GAIN_VALS     = 0x85,
        INVALID_ANTENNA_TYPE         = 0x86,
        CHANNEL_VALUE_MISSMATCH      = 0x87,
    }
}
