/*
 * Defines the numeric codes this namespace exchanges as bytes and words: communication and
 * file-access modes, key-diversification flags, card and ISO 7816 status codes, selector and
 * set-config options, and configuration keys. The enums hold no state or logic. Only their numbers
 * carry meaning, so renumbering a member changes every value built from it. Some enums are plain
 * selectors, while others are bit flags meant to be OR-ed together. The static import of CONFIG
 * lets code in this file name its members without the type prefix.
 */
using static BraviNor.alMfNtag42XDna.CONFIG;

namespace BraviNor.alMfNtag42XDna {
    /// <summary>
    /// The modes sit in bits 4 and 5: MAC 0x10 and PLAIN_1 0x20 together give FULL 0x30. Each value
    /// is the matching FileOption value shifted left by four, e.g. FileOption.FULL 0x03 becomes
    /// 0x30.
    /// </summary>
    public enum ComOption : byte { PLAIN = 0x0, PLAIN_1 = 0x20, MAC = 0x10, FULL = 0x30 };
    
    /// <summary>
    /// NO_DIVERSIFICATION sets every bit, so OR-ing it with any flag still gives 0xFFFF.
    /// AUTH_DIV_METHOD_ENCR is zero and adds nothing when OR-ed. The CHANGE_KEY flags are single
    /// bits and can be combined, e.g. NEW_KEY | OLD_KEY = 0x0006.
    /// </summary>
    public enum DivOption : ushort { NO_DIVERSIFICATION = 0xFFFF, AUTH_DIV_METHOD_ENCR = 0x0000, AUTH_DIV_METHOD_CMAC = 0x0001, CHANGE_KEY_DIV_NEW_KEY = 0x0002, CHANGE_KEY_DIV_OLD_KEY = 0x0004, CHANGE_KEY_DIV_NEW_KEY_ONERND = 0x0008, CHANGE_KEY_DIV_OLD_KEY_ONERND = 0x0010, CHANGE_KEY_DIV_METHOD_CMAC = 0x0020 };
    
    /// <summary>
    /// Card error bytes run one apart from 0x80 to 0x8E, so each byte in that range maps to exactly
    /// one member.
    /// </summary>
    public enum Error : byte {
        PHAL_MFNTAG42XDNA_ERR_FORMAT = 0x80,
        PHAL_MFNTAG42XDNA_ERR_OUT_OF_EEPROM_ERROR = 0x81,
        PHAL_MFNTAG42XDNA_ERR_NO_SUCH_KEY = 0x82,
        PHAL_MFNTAG42XDNA_ERR_PERMISSION_DENIED = 0x83,
        PHAL_MFNTAG42XDNA_ERR_APPLICATION_NOT_FOUND = 0x84,
        PHAL_MFNTAG42XDNA_ERR_BOUNDARY_ERROR = 0x85,
        PHAL_MFNTAG42XDNA_ERR_COMMAND_ABORTED = 0x86,
        PHAL_MFNTAG42XDNA_ERR_COUNT = 0x87,
        PHAL_MFNTAG42XDNA_ERR_DUPLICATE = 0x88,
        PHAL_MFNTAG42XDNA_ERR_FILE_NOT_FOUND = 0x89,
        PHAL_MFNTAG42XDNA_ERR_PICC_CRYPTO = 0x8a,
        PHAL_MFNTAG42XDNA_ERR_PARAMETER_ERROR = 0x8b,
        PHAL_MFNTAG42XDNA_ERR_DF_GEN_ERROR = 0x8c,
        PHAL_MFNTAG42XDNA_ERR_DF_7816_GEN_ERROR = 0x8d,
        PHAL_MFNTAG42XDNA_ERR_CMD_INVALID = 0x8e,
    };
	
    /// <summary>
    /// These are two-byte status words with SW1 in the high byte and SW2 in the low byte, e.g.
    /// 0x6A82 is SW1 0x6A, SW2 0x82. INVALID_APPLN and FILE_NOT_FOUND share 0x6A82, so casting that
    /// value back and calling ToString may return either name.
    /// </summary>
    public enum ERROR_ISO7816 : uint { 
		
		PHAL_MFNTAG42XDNA_ISO7816_SUCCESS =                     0x9000,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_WRONG_LENGTH =            0x6700,
		
		PHAL_MFNTAG42XDNA_ISO7816_ERR_INVALID_APPLN =           0x6A82,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_WRONG_PARAMS =            0x6A86,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_WRONG_LC =                0x6A87,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_WRONG_LE =                0x6C00,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_NO_PRECISE_DIAGNOSTICS =  0x6F00,  
		PHAL_MFNTAG42XDNA_ISO7816_ERR_EOF_REACHED =             0x6282,
		
		PHAL_MFNTAG42XDNA_ISO7816_ERR_LIMITED_FUNCTIONALITY_INS     =   0x6283,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_FILE_ACCESS  =                    0x6982,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_FILE_EMPTY =                      0x6985,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_FILE_NOT_FOUND =                  0x6A82,
		
		PHAL_MFNTAG42XDNA_ISO7816_ERR_MEMORY_FAILURE =          0x6581,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_INCORRECT_PARAMS =        0x6B00,
		
		PHAL_MFNTAG42XDNA_ISO7816_ERR_WRONG_CLA =               0x6E00,
		PHAL_MFNTAG42XDNA_ISO7816_ERR_UNSUPPORTED_INS =         0x6D00
	}; 
	
    public enum FCI : byte { RETURNED = 0x00, NOT_RETURNED = 0x0C };

    /// <summary>
    /// The access mode occupies bits 0 and 1 (FULL 0x03 = MAC 0x01 | PLAIN_1 0x02), while
    /// SDM_ENABLED is bit 6, so FULL | SDM_ENABLED = 0x43. SPECIFICS_ENABLED has the same value as
    /// MAC (0x01), so a set bit 0 cannot be told apart by value alone.
    /// </summary>
    public enum FileOption : byte { PLAIN = 0x0, PLAIN_1 = 0x02, MAC = 0x01, FULL = 0x03, SDM_ENABLED = 0x40, SPECIFICS_ENABLED = 0x01 };
    
    public enum SetConfig : byte { OPTION_0 = 0x00, OPTION_4 = 0x04, OPTION_5 = 0x05, OPTION_7 = 0x07, OPTION_10 = 0x0A, OPTION_11 = 0x0B, OPTION_13 = 0x0D, OPTION_14 = 0x0E }; 
    
    public enum Selector : byte { SELECT_MF_DF_EF_FILE_IDENTIFIER = 0x00, SELECT_CHILD_DF = 0x01, SELECT_EF_CURRENT_DF = 0x02, SELECT_PARENT_DF_CURRENT_DF = 0x03, SELECT_BY_DF_NAME = 0x04 };
    
    /// <summary>
    /// Each member is a single bit, so options combine by OR, e.g. VCUID_PRESENT | RDCTR_PRESENT |
    /// ENCODING_ASCII = 0xC1.
    /// </summary>
    public enum SDMOption : byte { VCUID_PRESENT = 0x80, RDCTR_PRESENT = 0x40, RDCTR_LIMIT_PRESENT = 0x20, SDM_ENC_FILE_DATA_PRESENT = 0x10, TT_STATUS_PRESENT = 0x08, ENCODING_ASCII = 0x01 };
    
    /// <summary>
    /// Configuration keys 0xA1 to 0xA4, which the static import above makes usable by bare name.
    /// </summary>
    public enum CONFIG : uint { PHAL_MFNTAG42XDNA_ADDITIONAL_INFO = 0xA1, PHAL_MFNTAG42XDNA_WRAPPED_MODE = 0xA2, PHAL_MFNTAG42XDNA_SHORT_LENGTH_APDU = 0xA3, PHAL_MFNTAG42XDNA_SDM_KEY_TYPE = 0xA4};
}
