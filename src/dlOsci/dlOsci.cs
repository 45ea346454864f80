using System;

namespace BraviNor.dlOsci
{
    public enum Error : Byte
    {
        /// <summary>
        /// Converting a value against a Divisor fails when the value has fewer digits than the
        /// divisor.
        /// </summary>
        ERR_COULD_NOT_CONVERT_DIVISOR_INTO_CMD = 0x80, /* Read -> if real value contains lesser digits than the divisor */
        ERR_CORR_RANGE_FAIL = 0x81,
        ERR_AMPLITUDE_VAL = 0x82,
        ERR_CMD_UNKNOWN_COMMAND = 0x83,
        ERR_CMD_ILLEGAL_HEADER_PATH = 0x84,
        ERR_CMD_ILLEGAL_NUMBER = 0x85,
        ERR_CMD_ILLEGAL_NUMBER_SUFFIX = 0x86,
        ERR_CMD_UNKNOWN_KEYWORD = 0x87,
        ERR_CMD_STRING_ERROR = 0x88,
        ERR_CMD_GET_EMBEDDED_IN_ANOTHER_MESSAGE = 0x89,
        ERR_CMD_ARBITRARY_DATA_BLOCK_EXPECTED = 0x8A,
        ERR_CMD_NONDIGIT_CHAR_IN_BYTE_COUNT_FIELD = 0x8B,
        ERR_CMD_EOI_DETECTED = 0x8C,
        ERR_CMD_EXTRA_BYTES_DETECTED = 0x8D,
        ERR_EXE_PERMISSION_ERROR = 0x8E,
        ERR_EXE_ENVIRONMENT_ERROR = 0x8F,
        ERR_EXE_OPTION_ERROR = 0x90,
        ERR_EXE_UNRESOLVED_PARSING = 0x91,
        ERR_EXE_PARAMETER_ERROR = 0x92,
        ERR_EXE_CMD_NOT_IMPLEMENTED = 0x93,
        ERR_EXE_PARAM_MISSING = 0x94,
        ERR_EXE_HEX_DATA_ERROR = 0x95,
        ERR_EXE_WAVEFORM_ERROR = 0x96,
        ERR_EXE_WAVEFORM_DESCRIPTION_ERROR = 0x97,
        ERR_EXE_WAVEFORM_TEXT_ERROR = 0x98,
        ERR_EXE_WAVEFORM_TIME_ERROR = 0x99,
        ERR_EXE_WAVEFORM_DATA_ERROR = 0x9A,
        ERR_EXE_PANEL_SETUP_ERROR = 0x9B,
        ERR_EXE_NO_MASS_STORAGE_PRESENT = 0x9C,
        ERR_EXE_MASS_STORAGE_NOT_FORMATTED = 0x9D,
        ERR_EXE_MASS_STORAGE_WAS_WRITE_PROTECTED = 0x9E,
        ERR_EXE_BAD_MASS_STORAGE_DETECTED = 0x9F,
        ERR_EXE_MASS_STOR_ROOT_DIR_FULL = 0xA0,
        ERR_EXE_MASS_STOR_FULL = 0xA1,
        ERR_EXE_MASS_STOR_FILE_SEQ_NUM_EXHAUSTED = 0xA2,
        ERR_EXE_MASS_STOR_FILE_NOT_FOUND = 0xA3,
        ERR_EXE_REQ_DIR_NOT_FOUND = 0xA4,
        ERR_EXE_FILENAME_ILLEGAL = 0xA5,
        ERR_EXE_MASS_STORAGE_FILENAME_ALREADY_EXISTS = 0xA6,
        ERR_READ_WAVEFORM_BUFFER_TOO_SMALL = 0xA7,
        ERR_READ_WAVEFORM_HEADER_PARSE_INVALID = 0xA8,
        ERR_PICOSCOPE_DLL = 0xA9,
        ERR_TRIGGER_NOT_FIRED = 0xAA,
        ERR_COULD_NOT_DETERMINE_MAX_POINTS = 0xAB,
    }

    /// <summary>
    /// Oscillosope ID's 
    /// </summary>
    /// <remarks>
    /// - <see cref="CHANNEL_1"/> ps2000a
    /// - <see cref="EXTERNAL"/> ps2000a
    /// - <see cref="LINE"/> ps2000a
    /// - <see cref="DIGITAL0"/> ps3000a
    /// </remarks>
    public enum Channel : UInt16
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a channel.
        /// </summary>
        CHANNEL_1 = 1,
        CHANNEL_2 = 2,
        CHANNEL_3 = 3,
        CHANNEL_4 = 4,
        EXTERNAL = 5,
        LINE = 6,
        /// <summary>
        /// The 16 digital lines follow on at 7 through 22, which is DIGITALn = n + 7.
        /// </summary>
        DIGITAL0 = 7,
        DIGITAL1 = 8,
        DIGITAL2 = 9,
        DIGITAL3 = 10,
        DIGITAL4 = 11,
        DIGITAL5 = 12,
        DIGITAL6 = 13,
        DIGITAL7 = 14,
        DIGITAL8 = 15,
        DIGITAL9 = 16,
        DIGITAL10 = 17,
        DIGITAL11 = 18,
        DIGITAL12 = 19,
        DIGITAL13 = 20,
        DIGITAL14 = 21,
        DIGITAL15 = 22,
    }

    /// <summary>
    /// Oscillosope user configuration ID's (uint16) (RW)
    /// </summary>
    public enum Config : UInt16
    {
        /// <summary>
        /// If 0 trigger will not be launched
        /// </summary>
        TRIGGER = 0x00,
        
        /// <summary>
        /// Should be set while not running
        /// </summary>
        MODE = 0x01,

        /// <summary>
        /// e.g. conversion to a1 X a1
        /// </summary>
        FIELD_MULTIPLIER = 0x02,

        /// <summary>
        /// IDs 0x06, 0x0E, 0x10, 0x11, 0x16 and 0x19 to 0x1B are skipped here because Config64 uses
        /// them; both enums share one ID space.
        /// </summary>
        AVERAGE_FACT = 0x03,

        RANGE_MIN = 0x04,

        RANGE_MAX = 0x05,

        /// <summary>
        /// [1e-9s]
        /// </summary>
        TIMEBASE_RANGE_US = 0x07,  // [1e-9s]

        CHANNEL_ACTIVE = 0x08,

        CHANNEL_BW_LIMIT = 0x09,

        CHANNEL_COUPLING = 0x0A,

        CHANNEL_DISPLAY = 0x0B,

        CHANNEL_IMPEDANCE = 0x0C,

        CHANNEL_INVERT = 0x0D,

        CHANNEL_PROBE = 0x0F,

        CHANNEL_UNITS = 0x12,

        CHANNEL_VERNIER = 0x13,

        TRIGGER_TYPE = 0x14,

        TRIGGER_SOURCE = 0x15,

        TRIGGER_EDGE_SLOPE = 0x17,

        TIMEBASE_MODE = 0x18,

        TIMEBASE_VERNIER = 0x1C,

        NUMBER_CHANNELS = 0x1F,

        MEASUREMENT_OPTIONS = 0x20,
    }

    /// <summary>
    /// Oscillosope user configuration ID's (uint64) (RW)
    /// </summary>
    public enum Config64 : UInt16
    {
        CHANNEL_OFFSET_MV = 0x0e,

        CHANNEL_SCALE_MV = 0x10,

        CHANNEL_RANGE_MV = 0x11,

        TRIGGER_LEVEL_MV = 0x16,

        /// <summary>
        /// An all-ones value in the lower 32 bits means the value is invalid, not a real time.
        /// </summary>
        TIMEBASE_POSITION_NS = 0x19,   // [ns] -- 0xffffffff invalid

        TIMEBASE_SCALE_NS = 0x1a,      // [ns] -- 0xffffffff invalid

        TIMEBASE_RANGE_NS = 0x1b,      // [ns] -- 0xffffffff invalid

        TIMEBASE_MAX_SAMPLES = 0x1d,   // scope timebase_max_samples

        /// <summary>
        /// For the sample rate, only the full 64-bit all-ones value means invalid.
        /// </summary>
        CURRENT_SAMPLE_RATE = 0x1e,    // [Hz] -- 0xffffffffffffffff invalid
    }

    public enum Coupling : UInt16
    {
        /// <summary>
        /// AC coupling #ps2000a
        /// </summary>
        /// <remarks>
        /// Differential probe connected in AC coupling. #ps2000a
        /// </remarks>
        AC = 0x00,

        /// <summary>
        /// DC coupling #ps2000a
        /// </summary>
        /// <remarks>
        /// Differential probe connected in DC coupling. #ps2000a
        /// </remarks>
        DC = 0x01,
    }

    /// <summary>
    /// Oscillosope VAlue Divisors
    /// </summary>
    /// <remarks>
    /// - <see cref="Range"/> For max. 65535.9 (like 1995E-3 == 321 etc.)
    /// </remarks>
    public enum Divisor : UInt16
    {
        /// <summary>
        /// Values are sent as scaled integers: for example, 1.995 V divided by 1/1000 gives 1995.
        /// </summary>
        FieldStrength = 1000,
        Voltage = 1000,
        FieldMultiplier = 1000,
        /// <summary>
        /// With a divisor of 10 and a 16-bit field, the largest range that can be sent is 65535 /
        /// 10, which is about 6553.5.
        /// </summary>
        Range    = 10,                       /* For max. 65535.9 (like 1995E-3 == 321 etc.) */
    }
    
    /// <summary>
    /// oscillosope impedance constants #ps2000a
    /// </summary>
    public enum Impedance : UInt16
    {
        /// <summary>
        /// #ps2000a
        /// </summary>
        FIFTY = 0x00,

        /// <summary>
        /// #ps2000a
        /// </summary>
        ONE_MEGA = 0x01,
    }

    /// <summary>
    /// oscillosope measurement option
    /// </summary>
    [Flags]
    public enum MeasurementOptions : Byte
    {
        /// <summary>
        /// adjusts time and timebase also if channels adjusted
        /// </summary>
        ADJUST_TIME = 0x01,

        /// <summary>
        /// adjusts range if timebase adjusted
        /// </summary>
        ADJUST_RANGE = 0x02,

        /// <summary>
        /// suppress an error if trigger not fired
        /// </summary>
        SUPPRESS_FORCE_TRIGGER = 0x04,

        /// <summary>
        /// waits until stop (like single trigger once)
        /// </summary>
        WAIT_STOP = 0x08,
    }

    /// <summary>
    /// Oscillosope measurement modes
    /// </summary>
    public enum Mode : byte
    {
        /// <summary>
        /// Field Drift Time (Field ON / APDU till OFF)
        /// </summary>
        FDT_PCD = 0x0,
        /// <summary>
        /// The modes are numbered 0x0 to 0x8, then skip to 0x10.
        /// </summary>
        FDT_PICC_106_L3 = 0x1,
        FDT_PICC_106_L4 = 0x2,
        FDT_PICC_212_L4 = 0x3,
        FDT_PICC_424_L4 = 0x4,
        FDT_PICC_848_L4 = 0x5,
        LIVE = 0x6,
        SET = 0x7,
        GLOBAL = 0x8,
        VHD = 0x10, /* Vector histogram data -> message debug output with ',' delimiters of parameters */
        EMD = 0x11, /* Exchange measurement data */
    }

    /// <summary>
    /// Oscillosope digital probe attenuation setting
    /// </summary>
    public enum ProbeAttenuation : UInt16
    {
        /// <summary>
        /// Each enum value equals the attenuation factor itself: 0x0A is 10 and 0x64 is 100.
        /// </summary>
        ATTENUATION_1 = 0x01,
        ATTENUATION_10 = 0x0A,
        ATTENUATION_100 = 0x64,
    }

    /// <summary>
    /// oscillosope timebase mode constants  #ps2000a
    /// </summary>
    public enum TimebaseMode : UInt16
    {
        /// <summary>
        /// #ps2000a
        /// </summary>
        MAIN = 0x0,

        /// <summary>
        /// #ps2000a
        /// </summary>
        WINDOW = 0x1,

        /// <summary>
        /// #ps2000a input: channel_a, output: channel_m
        /// </summary>
        XY = 0x2,

        /// <summary>
        /// #ps2000a
        /// </summary>
        ROLL = 0x3,
    }

    /// <summary>
    /// Oscillosope Trigger States
    /// </summary>
    public enum Trigger : Byte   /* ps2000a */
    {
        /// <summary>
        /// Automatically starts again after 1s, #ps2000a
        /// </summary>
        AUTO = 0x0,

        /// <summary>
        /// Triggers each time upcoming, #ps2000a
        /// </summary>
        NORMAL = 0x1,

        /// <summary>
        /// One-time trigger, #ps2000a
        /// </summary>
        SINGLE = 0x2,

        /// <summary>
        /// One-time trigger, waits until deactivated, #ps2000a
        /// </summary>
        STOP = 0x3,
    }

    /// <summary>
    /// Oscillosope Trigger Edge Slope Constances
    /// </summary>
    public enum TriggerEdgeSlope : UInt16
    {
        /// <summary>
        /// trigger on the rising edge of the ExtTrig Source pulse. #ps2000a
        /// </summary>
        POSITIVE = 0x00,

        /// <summary>
        /// trigger on the falling edge of the ExtTrig Source pulse. #ps2000a
        /// </summary>
        NEGATIVE = 0x01,

        /// <summary>
        /// trigger on both the rising and falling edges of the ExtTrig Source pulse. #ps2000a
        /// </summary>
        EITHER = 0x02,

        /// <summary>
        /// trigger if trigger not successfully occured for the first analog channel (A) set otherwise for second analog channel (B) #ps2000a
        /// </summary>
        /// <remarks>
        /// if trigger did not fire (e.g timed out), employ the opposite slope (if {rising, falling}, falling otherwise rising)
        /// </remarks>
        ALTERNATE = 0x03,
    }

    /// <summary>
    /// Oscillosope Trigger Types
    /// </summary>
    public enum TriggerType : UInt16
    {
        /// <summary>
        /// Oscillosope edge trigger #ps2000a
        /// </summary>
        EDGE = 0x00,
    }


    public enum Unit : UInt16
    {
        /// <summary>
        /// VOLT at 0 is the default for a zeroed value.
        /// </summary>
        VOLT = 0,
        AMPERE = 1,
    }
}
