using System;

namespace BraviNor.alVca
{
    /// <summary>
    /// Error
    /// </summary>
    public enum Error : Byte
    {
        /// <summary>
        /// One or more invalid parameters were sent to the component.
        /// </summary>
        CMD_INVALID = 0x80,

        /// <summary>
        /// The payload was incorrectly formatted.
        /// </summary>
        FORMAT = 0x81,

        /// <summary>
        /// Permission denied based on currently active authorized access level.
        /// </summary>
        AUTH = 0x82,

        /// <summary>
        /// Command was processed but a failure occurred.
        /// </summary>
        GEN = 0x83,

        /// <summary>
        /// Command execution exceeds allotted buffer.
        /// </summary>
        OVERFLOW = 0x84,

        /// <summary>
        /// Command was aborted by Host (Cleared Bit#2 in DATA_CFG_REQ param).
        /// </summary>
        CMD_ABORT = 0x85,

        /// <summary>
        /// Command was processed but wrapped in ISO7816-4 general error SW1SW2.
        /// </summary>
        /// <remarks>
        /// VCA shall respond with ISO7816-4 general error as SW1SW2 (6F00).
        /// </remarks>
        ISO7816_GEN_ERROR = 0x86,
    }

    /// <summary>
    /// VCA configuration parameters  (see AN12321)
    /// </summary>
    public enum Config : UInt16
    {
        /// <summary>
        /// Config values start at 0x01; zero is not used.
        /// </summary>
        ADDITIONAL_INFO = 0x01,

        /// <summary>
        /// wrap processed SEN Aloha commands
        /// </summary>
        WRAPPED_MODE = 0x02,

        TIMING_MODE = 0x03,

        /// <summary>
        /// lower threshold of presence check (for APDUs NOT wrapped by SEN Aloha commands)
        /// </summary>
        LOWER_THRESHOLD = 0x04,

        EXTENDED_APDU = 0x05,
    }

    /// <summary>
    /// Constants to select mechanism to address applet on a SmartMX3 based devices
    /// </summary>
    public enum ISOSelect : Byte
    {
        /// <summary>
        /// Select using the Application Id (DF names)
        /// </summary>
        SELECTION_DF_NAME = 0x04,

        /// <summary>
        /// Selection of an application is not possible
        /// </summary>
        SELECTION_INVLAID = 0xFF,

        /// <summary>
        /// Retrieve File Control Information
        /// </summary>
        FCI_RETURNED = 0x00,

        /// <summary>
        /// This is the same 0xFF as SELECTION_INVLAID. Several names in this enum share values
        /// (0x00, for example), so converting a value back to a name is ambiguous.
        /// </summary>
        FCI_INVLAID = 0xFF,    /* Selection of an application is not possible */

        /// <summary>
        /// Variant and diversification values are separate bits (0x08, and 0x01, 0x02, 0x04) that
        /// can be OR-ed into one option byte; MAC_KEY_DIV_INPUT_VCUID is 0x02 | 0x04.
        /// </summary>
        VARIANT_PART1 = 0x00,    /* Secure Channel Variant EV2 Part 1 */
        VARIANT_PART2 = 0x08,    /* Secure Channel Variant EV2 Part 2 */

        DIV_DISABLED = 0x00,    /* Key Diversification disabled */
        ENC_KEY_DIV_INPUT = 0x01,    /* ENC-Key diversification */
        MAC_KEY_DIV_INPUT = 0x02,    /* MAC-Key diversification */
        MAC_KEY_DIV_VCUID = 0x04,    /* MAC-Key diversification in VCUID protocol mode */
        MAC_KEY_DIV_INPUT_VCUID = 0x06,    /* MAC-Key diversification in VCUID protocol mode */
    }

    /// <summary>
    /// Constants for VCA's proximity pre-check session setup
    /// </summary>
    public enum ProximityCheck : Byte
    {
        /// <summary>
        /// RNDC_PROVIDED and NORMAL_PROCESSING are both 0, while GENERATE (bit 0) and RANDOM (bit
        /// 1) can be combined, for example 0x03.
        /// </summary>
        RNDC_PROVIDED = 0x00,    /* VCA uses the provided RndC recieved in the command */
        RNDC_GENERATE = 0x01,    /* VCA generates a random Rndc */
        NORMAL_PROCESSING = 0x00,
        RANDOM_PROCESSING = 0x02,
    }
}
