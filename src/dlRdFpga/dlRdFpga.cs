/*
 * Defines numeric identifiers for an FPGA interface: a small set of config keys, three set-mode
 * codes, and two parameter ranges that sit back to back. Numeric parameters fill 0x00030000 up to,
 * but not including, 0x00030020, and string parameters start exactly where that range ends. Each
 * range's BEGIN, END and LENGTH members must be kept in step when members are added.
 */
using System;

namespace BraviNor.dlRdFpga
{
    /// <summary>
    /// Keys are plain int values 0 to 3 with no base offset, unlike the phFPGAParams range.
    /// </summary>
    public enum Config : int
    {
        ADDITIONAL_INFO = 0x00,
        MIN_POTI = 0x01,
        MAX_POTI = 0x02,
        SNR_LIMIT_POTI = 0x03,
    }

    /// <summary>
    /// fpga interface enums (may change according to new added fpga params)
    /// </summary>
    public enum phParamSetMode : UInt32
    {
        /// <summary>
        /// ALL equals NORMAL | DEFAULT numerically (0x01 | 0x02 = 0x03). No member is zero, so a
        /// default-initialised phParamSetMode matches none of them.
        /// </summary>
        PH_RDL_PARAM_SETMODE_NORMAL  = 0x01,
        PH_RDL_PARAM_SETMODE_DEFAULT = 0x02,  
        PH_RDL_PARAM_SETMODE_ALL = 0x03,  
    }

    /// <summary>
    /// fpga interface enums (may change according to new added fpga params)
    /// </summary>
    public enum phFPGAParams : UInt32
    {
        /// <summary>
        /// Each parameter is BEGIN plus its offset, so ACTIVATION_STATUS is 0x00030000 and
        /// VHBR_PSK_MODE, at offset 31, is 0x0003001F.
        /// </summary>
        PH_RDL_FPGA_PARAMETERS_BEGIN                          = 0x00030000,
        PH_RDL_FPGA_ACTIVATION_STATUS                         = (PH_RDL_FPGA_PARAMETERS_BEGIN + 0),
        PH_RDL_FPGA_SEQUENCE_ON_TRIGGER                       = (PH_RDL_FPGA_PARAMETERS_BEGIN + 1),
        PH_RDL_FPGA_SELECTED_SEQUENCE                         = (PH_RDL_FPGA_PARAMETERS_BEGIN + 2),
        PH_RDL_FPGA_RESET_CYCLES_OFF                          = (PH_RDL_FPGA_PARAMETERS_BEGIN + 3),
        PH_RDL_FPGA_RESET_CYCLES_ON                           = (PH_RDL_FPGA_PARAMETERS_BEGIN + 4),
        PH_RDL_FPGA_DEFAULT_SEQUENCE_RELOAD_MODE              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 5),
        PH_RDL_FPGA_TIMEOUT_BEHAVIOUR                         = (PH_RDL_FPGA_PARAMETERS_BEGIN + 6),
        PH_RDL_FPGA_SEQUENCE_FDT_OFFSET_PCD                   = (PH_RDL_FPGA_PARAMETERS_BEGIN + 7),
        PH_RDL_FPGA_AUTO_ADJUST_SEQUENCE                      = (PH_RDL_FPGA_PARAMETERS_BEGIN + 8),
        PH_RDL_FPGA_FILTER_MODE                               = (PH_RDL_FPGA_PARAMETERS_BEGIN + 9),
        PH_RDL_FPGA_DEFAULT_ENVELOPED_VALUE                   = (PH_RDL_FPGA_PARAMETERS_BEGIN + 10),
        PH_RDL_FPGA_DEBUG_OUTPUT                              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 11),
        PH_RDL_FPGA_FAST_EXCHANGE_MODE                        = (PH_RDL_FPGA_PARAMETERS_BEGIN + 12),
        PH_RDL_FPGA_ANTENNA_TYPE                              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 13),
        PH_RDL_FPGA_SOC_MODE                                  = (PH_RDL_FPGA_PARAMETERS_BEGIN + 14),
        PH_RDL_FPGA_EOC_MODE                                  = (PH_RDL_FPGA_PARAMETERS_BEGIN + 15),
        PH_RDL_FPGA_CHANNEL_MODE                              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 16),
        PH_RDL_FPGA_BITS_PER_SYMBOL                           = (PH_RDL_FPGA_PARAMETERS_BEGIN + 17),
        PH_RDL_FPGA_ETU                                       = (PH_RDL_FPGA_PARAMETERS_BEGIN + 18),
        PH_RDL_FPGA_SOC_SEQ                                   = (PH_RDL_FPGA_PARAMETERS_BEGIN + 19),
        PH_RDL_FPGA_BIT_RATES                                 = (PH_RDL_FPGA_PARAMETERS_BEGIN + 20),
        PH_RDL_FPGA_START_BIT_MODE                            = (PH_RDL_FPGA_PARAMETERS_BEGIN + 21),
        PH_RDL_FPGA_STOP_BIT_MODE                             = (PH_RDL_FPGA_PARAMETERS_BEGIN + 22),
        PH_RDL_FPGA_EGT                                       = (PH_RDL_FPGA_PARAMETERS_BEGIN + 23),
        PH_RDL_FPGA_SOF_LOW_TIME                              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 24),
        PH_RDL_FPGA_SOF_HIGH_TIME                             = (PH_RDL_FPGA_PARAMETERS_BEGIN + 25),
        PH_RDL_FPGA_EOF_LOW_TIME                              = (PH_RDL_FPGA_PARAMETERS_BEGIN + 26),
        PH_RDL_FPGA_EOF_HIGH_TIME                             = (PH_RDL_FPGA_PARAMETERS_BEGIN + 27),
        PH_RDL_FPGA_BIT_BOUNDARIES_HIGH                       = (PH_RDL_FPGA_PARAMETERS_BEGIN + 28),
        PH_RDL_FPGA_BIT_BOUNDARIES_LOW                        = (PH_RDL_FPGA_PARAMETERS_BEGIN + 29),
        PH_RDL_FPGA_VHBR_ASK_MODE                             = (PH_RDL_FPGA_PARAMETERS_BEGIN + 30),
        PH_RDL_FPGA_VHBR_PSK_MODE                             = (PH_RDL_FPGA_PARAMETERS_BEGIN + 31),
        /// <summary>
        /// END is exclusive: 0x00030020 is BEGIN + 32, one past VHBR_PSK_MODE, so LENGTH evaluates
        /// to 0x20 = 32 entries. A new parameter at offset 32 would take 0x00030020, the same value
        /// as PH_RDL_FPGA_STRING_SEQUENCE_FILE, so END and the string range must move together.
        /// </summary>
        PH_RDL_FPGA_PARAMETERS_END                            = 0x00030020,
        PH_RDL_FPGA_PARAMETERS_LENGTH                         = (PH_RDL_FPGA_PARAMETERS_END - PH_RDL_FPGA_PARAMETERS_BEGIN)
    }


    /// <summary>
    /// Internal, so it is usable only inside this assembly. Its range begins at the numeric END
    /// value, 0x00030020, so the two ranges do not overlap.
    /// </summary>
    internal enum phFPGAStringParams : UInt32
    {
        PH_RDL_FPGA_STRING_PARAMETERS_BEGIN                   = 0x00030020,
        PH_RDL_FPGA_STRING_SEQUENCE_FILE                      = (PH_RDL_FPGA_STRING_PARAMETERS_BEGIN + 0),
        PH_RDL_FPGA_STRING_LOG_FILE_NAME                      = (PH_RDL_FPGA_STRING_PARAMETERS_BEGIN + 1),
        /// <summary>
        /// END 0x00030022 is exclusive, giving LENGTH 2: SEQUENCE_FILE is 0x00030020 and
        /// LOG_FILE_NAME is 0x00030021.
        /// </summary>
        PH_RDL_FPGA_STRING_PARAMETERS_END                     = 0x00030022,
        PH_RDL_FPGA_STRING_PARAMETERS_LENGTH                  = (PH_RDL_FPGA_STRING_PARAMETERS_END - PH_RDL_FPGA_STRING_PARAMETERS_BEGIN)
    }

    /// <summary>
    /// Error codes
    /// </summary>
    /// <remarks>
    /// - <see cref="Error.ERR_DLL"/> dl error
    /// </remarks>
    public enum Error : Byte
    {
        /// <summary>
        /// As in every Error enum in these files, codes start at 0x80; this is the only code here.
        /// </summary>
        ERR_DLL = 0x80, /* dl error */
    }
}
