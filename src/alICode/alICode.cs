using System;

namespace BraviNor.alICode
{
    /// <summary>
    /// Flag bits are OR-ed into one byte, and several names share a bit, so the meaning of a set
    /// bit depends on whether INVENTORY is also set.
    /// </summary>
    public enum Flags : byte 
    {

        /*************** Flag byte bit assignments **********************/

        TWO_SUB_CARRIERS = 0x01,                ///< select 2 sub-carrier mode (Default is 1 sub carrier mode)   
        DATA_RATE = 0x02,                       ///< select 26.48 kbps  (Default is 6.62 kbps)   	
        INVENTORY = 0x04,                       ///< selects the inventory round   
        PROTOCOL_EXTENSION = 0x08,              ///< enables the custom command extension 
        SELECTED = 0x10,                        ///< select tags in selected state only 
        /// <summary>
        /// Same bit as SELECTED (0x10), so casting a value back to Flags cannot tell the two apart
        /// and ToString may show either name.
        /// </summary>
        AFI = 0x10,                             ///< enables AFI field  
        ADDRESSED = 0x20,                       ///< select tag in addressed state       
        /// <summary>
        /// Same bit as ADDRESSED (0x20), so a round trip through this enum cannot recover which
        /// name was meant.
        /// </summary>
        NBSLOTS = 0x20,
        OPTION = 0x40,                          ///< For different commands this bit has different meanings

        FAST_DATA_RATE = 0x80
    }

    public enum Config : ushort
    {
        FLAGS                = 0x0000,
        ADD_INFO             = 0x0001,
        TIMEOUT_US           = 0x0002,
        TIMEOUT_MS           = 0x0003,
        ENABLE_BUFFERING     = 0x0004,
        CHALLENGE_TIMEOUT_US = 0x0005,
        CHALLENGE_TIMEOUT_MS = 0x0006
    }

    public enum Parameters : byte 
    {
        // data rate parameters
        BITRATE_26KBPS_BOTH_DIRECTIONS = 0X00,  
        /// <summary>
        /// Values are single bits, one set for each direction, so a rate pair is sent as an OR,
        /// e.g. 0x02 | 0x20 = 0x22 for 106 kbps both ways.
        /// </summary>
        BITRATE_53KBPS_VCD_VICC        = 0x01,
        BITRATE_106KBPS_VCD_VICC       = 0x02,
        BITRATE_212KBPS_VCD_VICC       = 0x04,
        BITRATE_53KBPS_VICC_VCD        = 0x10, 
        BITRATE_106KBPS_VICC_VCD       = 0x20, 
        BITRATE_212KBPS_VICC_VCD       = 0x40, 
        /// <summary>
        /// 0x88 is two bits, so a mask test against it also matches any value that has only one of
        /// them set.
        /// </summary>
        BITRATE_RFU                    = 0x88,
        BITRATE_NONE                   = 0xFF,

        // timing parameters
        TIMING_320_9_US                           = 0x00,
        TIMING_160_5_US                           = 0x01, 
        TIMING_80_2_US                            = 0x02,
        /// <summary>
        /// The timing values share byte ranges with the bitrate values (0x00 through 0x02 appear in
        /// both), so only the parameter being set decides how the byte is read.
        /// </summary>
        TIMING_SAME_BOTH_DIRECTIONS               = 0x10,
        TIMING_RFU                                = 0xEC,
        TIMING_NONE                               = 0xFF
    }

    public enum InventoryReadExt : byte
    {
        DEFAULT              = 0x00,                                           /**< Default.*/
        /// <summary>
        /// Each option reuses a Flags bit as its mask, so these values must change whenever the
        /// Flags bits change.
        /// </summary>
        EAS_MODE             = ((byte)Flags.TWO_SUB_CARRIERS),                 /**< Select all tags that in the vicinity that has EAS mode set.*/
        UID_MODE             = ((byte)Flags.DATA_RATE),                        /**< Select tags based on UID.*/
        CID_COMPARE          = ((byte)Flags.INVENTORY),                        /**< Select tags based on CID.*/
        CID_RESPONSE         = ((byte)Flags.PROTOCOL_EXTENSION),               /**< Select tags based on CID.*/
        /// <summary>
        /// SKIP_DATA takes the AFI bit, which is the same 0x10 as SELECTED.
        /// </summary>
        SKIP_DATA            = ((byte)Flags.AFI),                              /**< Select tag based on Data.*/
        QUIET                = ((byte)Flags.ADDRESSED),                        /**< Quiet EAS tag.*/
        PERSIST_QUIET        = ((byte)Flags.OPTION),                           /**< Persist Quiet EAS tag.*/
        /// <summary>
        /// Two bits combined: 0x20 | 0x40 = 0x60, so this option also tests true for QUIET and
        /// PERSIST_QUIET when checked with HasFlag.
        /// </summary>
        PERSIST_QUIET_RESPONSE = ((byte)(Flags.ADDRESSED | Flags.OPTION)),     /**< Persist Quiet response EAS tag.*/
    }

    public enum PurposeMAM2 : byte
    {
        AUTHENTICATE        = 0x00,
        DISABLE_PRIVACY_HF_RESET = 0x08,
        ENABLE_PRIVACY      = 0x09,
        DISABLE_PRIVACY     = 0x0A,
        DESTROY             = 0x0B
    }

    public enum Password : byte
    {
        READ                = 0x01,
        WRITE               = 0x02,
        PRIVACY             = 0x04,
        /// <summary>
        /// Not a single bit: 0x06 equals WRITE | PRIVACY, so masking a combined password byte
        /// cannot tell USAGECNT_WRITE apart from those two.
        /// </summary>
        USAGECNT_WRITE      = 0x06,
        DESTROY             = 0x08,
        EAS_AFI             = 0x10
    }

    /// <summary>
    /// Several names are aliases: READ_LOW equals READ_WRITE_READ_PASSWORD (0x01) and READ_HIGH
    /// equals WRITE_PASSWORD (0x10), so these values are nibble masks rather than distinct modes.
    /// </summary>
    public enum ProtectPage : byte
    {
        PUBLIC = 0x00,
        READ_WRITE_READ_PASSWORD = 0x01,
        WRITE_PASSWORD = 0x10,
        READ_WRITE_PASSWORD_SEPERATE = 0x11,
        READ_LOW = 0x01,
        WRITE_LOW = 0x02,
        READ_HIGH = 0x10,
        WRITE_HIGH = 0x20
    }

    public enum Error : byte 
    {
        CUSTOM_COMMANDS_ERROR        = 0x80,
        COMMAND_NOT_SUPPORTED        = 0x81,  ///< Command not supported
        COMMAND_NOT_RECOGNIZED       = 0x82,
        COMMAND_OPTION_NOT_SUPPORTED = 0x83,
        NO_INFORMATION               = 0x84,  ///< Error with no information
        BLOCK_NOT_AVAILABLE          = 0x85,
        BLOCK_LOCKED                 = 0x86,
        /// <summary>
        /// Values are not in numeric order; 0x87 and 0x88 come after 0x89 and 0x8A below.
        /// </summary>
        BLOCK_NOT_LOCKED             = 0x89,
        BLOCK_PROTECTED              = 0x8A,
        CONTENT_CHANGE_FAILURE       = 0x87,
        BLOCK_PROGRAMMING_FAILURE    = 0x88,
        GENERIC_CRYPTO_ERROR         = 0x8B
    }

    public enum InfoParams : byte
    {
        /// <summary>
        /// DEFAULT takes the SELECTED bit (0x10), which is the same bit as REQUEST_MOI, so the two
        /// are one value.
        /// </summary>
        DEFAULT               = ((byte)Flags.SELECTED),
        REQUEST_DSFID         = ((byte)Flags.TWO_SUB_CARRIERS),    ///< Request DSFID Data
        REQUEST_AFI           = ((byte)Flags.DATA_RATE),           ///< Request AFI Data
        REQUEST_VICC_MEM_SIZE = ((byte)Flags.INVENTORY),           ///< Request VICC Mem Size Data
        REQUEST_IC_REFERENCE  = ((byte)Flags.PROTOCOL_EXTENSION),  ///< Request IC Ref Data
        REQUEST_MOI           = ((byte)Flags.AFI),                 ///< Request MOI Data
        REQUEST_COMMAND_LIST  = ((byte)Flags.NBSLOTS),             ///< Request COMMAND_LIST Data
        REQUEST_CSI_INFORMATION = ((byte)Flags.OPTION),            ///< Request CSI Data
        REQUEST_EXT_GET_SYS_INFO = ((byte)Flags.FAST_DATA_RATE),
    }

    public enum ChallengeType : byte
    {
        TAM1        = 0x00,
        TAM1_2      = 0x01,
        TAM1_3      = 0x02,
    }

    public enum AuthType_TAM: byte
    {
        TAM1        = 0x00,
        TAM1_2      = 0x01,
        TAM1_3      = 0x02,
        TAM2        = 0x04,
    }

    public enum Diversification : ushort
    {
        OFF = 0x0,
        /// <summary>
        /// ON and EXTERNAL sit in separate bits (0x10 and 0x100) so the two can be OR-ed into one
        /// ushort option word.
        /// </summary>
        ON = 0x10,
    }

    public enum GenerateRnd : ushort
    {
        INTERNAL = 0x0,
        EXTERNAL = 0x100,
    }

    public enum Option 
    {
        OFF                 = 0x00,                     /**< Off.*/
        ON                  = 0x01,                     /**< On.*/
        /// <summary>
        /// Alias of OFF, so DEFAULT and OFF are one value.
        /// </summary>
        DEFAULT             = Option.OFF                /**< Default.*/
    }

    public enum Verify : byte
    {
        OFF = 0x00,
        ON  = 0x01,
    }
    public enum TagType : ushort 
    {
        UNKNOWN         = 0xFFFF,
        ICODE_SLI       = 0X0001, ///< I Code SLI/SL2/SLI-SH and ICODE 1 type
        ICODE_SLI_S     = 0X0002,
        ICODE_SLI_L     = 0X0003,
        ICODE_SLIX      = 0x5001,  ///< I Code SLIX type
        ICODE_SLIX_S    = 0x5002,
        ICODE_SLIX_L    = 0x5003,
        ICODE_SLI_X2    = 0x0801,  ///< I Code SLIX2 type
        ICODE_SLI_X3    = 0x2001,  ///< I Code SLIX3 type
        ICODE_DNA       = 0x1801,  ///< NTAG21x DNA/ICODE DNA type
        ICODE_NTAG5     = 0x5801,
    }

}
