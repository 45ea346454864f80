/*
 * Defines the option, flag and error codes for this namespace's card commands. They cover
 * communication and file modes, key diversification, authentication, chaining, value files,
 * transaction counters and configuration keys. The enums hold no logic and only their numbers
 * count. Some are bit flags meant to be OR-ed into one byte or word, while others are plain
 * selectors.
 */
namespace BraviNor.alMfdfEVx {
	/// <summary>
	/// CommOption repeats the two FileOption mode bits four places higher: FileOption.MAC 0x01
	/// becomes 0x10 and FULL 0x03 becomes 0x30.
	/// </summary>
	public enum CommOption : byte { PLAIN = 0x00, PLAIN_1 = 0x20, MAC = 0x10, FULL = 0x30 };
    /// <summary>
    /// DIVERSIFICATION_OFF has every bit set, DIVERSIFICATION_ON is zero and CMAC is bit 0, so ON |
    /// CMAC gives 0x0001.
    /// </summary>
    public enum DivOption : ushort { DIVERSIFICATION_OFF = 0xFFFF, DIVERSIFICATION_ON = 0x0000, CMAC = 0x0001 };
    public enum ISO : byte { FILE_INFO_NOT_AVAILABLE = 0x00, FILE_ID_AVAILABLE = 0x01, DF_NAME_AVAILABLE = 0x02, FILE_ID_DF_NAME_AVAILABLE = 0x03 };
    public enum Key : byte { DES2K3 = 0x00, DES3K3 = 0x01, AES128 = 0x02 };
    public enum ValueFile : byte { ENABLE_LIMITEDCREDIT = 0x01, ENABLE_FREE_GETVALUE = 0x02 };
    public enum DAMMAC : byte { CREATE_APPLICATION = 0x00, DELETE_APPLICATION = 0x80 };
    /// <summary>
    /// Bits 0 and 1 hold the access mode and bits 5 to 7 the extra features, e.g. FULL |
    /// SDM_MIRRORING_ENABLED = 0x43. MFC_MAPPING_ENABLED and TMCLIMIT_PRESENT both use bit 5
    /// (0x20), so they cannot be told apart by value.
    /// </summary>
    public enum FileOption : byte { 
        PLAIN = 0x00, 
        PLAIN_1 = 0x02, 
        MAC = 0x01, 
        FULL = 0x03,
        MFC_MAPPING_ENABLED = 0x20,        
        SDM_MIRRORING_ENABLED = 0x40,
        TMCLIMIT_PRESENT = 0x20,
        ADDITIONAL_AR_PRESENT   = 0x80 };
    /// <summary>
    /// ENCR and DES2K3_FULL are both zero. DES2K3_HALF is bit 15 and combines with CMAC as 0x8001.
    /// </summary>
    public enum DivOption_Auth : ushort { NO_DIVERSIFICATION = 0xFFFF, ENCR = 0x0000, CMAC = 0x0001, DES2K3_FULL = 0x0000, DES2K3_HALF = 0x8000 };
    public enum DivOption_ChangeKey : ushort { NO_DIVERSIFICATION = 0xFFFF, NEW_KEY = 0x0002, OLD_KEY = 0x0004, NEW_KEY_ONERND = 0x0008, OLD_KEY_ONERND = 0x0010, CMAC = 0x0020 };
    public enum AuthType : byte { EV2_NON_FIRST_AUTH = 0x00, EV2_FIRST_AUTH = 0x01  };
    public enum Chaining : byte { APPLICATION_CHAINING = 0x00, ISO_CHAINING = 0x01 };
    /// <summary>
    /// These are bit flags, so KEYSETNO_PRESENT | RETRIVE_KEY_SET_VERSION = 0x03.
    /// </summary>
    public enum GetKeyVersion : byte { KEYSETNO_PRESENT = 0x01, RETRIVE_KEY_SET_VERSION = 0x02 };
    public enum TargetApp : byte { PRIMARY = 0x00, SECONDARY = 0x80 };
	
    /// <summary>
    /// INCLUDE_OPTION is bit 7, clear of the 0 or 1 return choice, so both can share one byte, e.g.
    /// INCLUDE_OPTION | TMC_TMV_RETURNED = 0x81.
    /// </summary>
    public enum TmcTmv : byte {
        TMC_TMV_NOT_RETURNED = 0x00,        
        TMC_TMV_RETURNED = 0x01,        
        INCLUDE_OPTION = 0x80,
    };
    public enum NUID : byte { NOT_RETURNED = 0x00, RETURNED = 0x01 };

    public enum FCI : byte { RETURNED = 0x00, NOT_RETURNED = 0x0C };
    
    public enum SelectApplication : byte { PRIMARY = 0x00, SECONDARY = 0x01 };
    
    /// <summary>
    /// Error bytes run one apart from 0x80 to 0x8F, then continue from 0x9B to 0x9F; no member uses
    /// 0x90 to 0x9A.
    /// </summary>
    public enum Error : byte {
        PHAL_MFDFEVX_NO_CHANGES = 0x80,
        PHAL_MFDFEVX_ERR_OUT_OF_EEPROM_ERROR = 0x81,
        PHAL_MFDFEVX_ERR_NO_SUCH_KEY = 0x82,
        PHAL_MFDFEVX_ERR_PERMISSION_DENIED = 0x83,
        PHAL_MFDFEVX_ERR_APPLICATION_NOT_FOUND = 0x84,
        PHAL_MFDFEVX_ERR_BOUNDARY_ERROR = 0x85,
        PHAL_MFDFEVX_ERR_COMMAND_ABORTED = 0x86,
        PHAL_MFDFEVX_ERR_COUNT = 0x87,
        PHAL_MFDFEVX_ERR_DUPLICATE = 0x88,
        PHAL_MFDFEVX_ERR_FILE_NOT_FOUND = 0x89,
        PHAL_MFDFEVX_ERR_PICC_CRYPTO = 0x8a,
        PHAL_MFDFEVX_ERR_PARAMETER_ERROR = 0x8b,
        PHAL_MFDFEVX_ERR_DF_GEN_ERROR = 0x8c,
        PHAL_MFDFEVX_ERR_DF_7816_GEN_ERROR = 0x8d,
        PHAL_MFDFEVX_ERR_CMD_INVALID = 0x8e,
        PHAL_MFDFEVX_ERR_NOT_SUPPORTED = 0x8f,
        PHAL_MFDFEVX_ERR_OPERATION_OK_LIM = 0x9b,
        PHAL_MFDFEVX_ERR_CMD_OVERFLOW = 0x9c,
        PHAL_MFDFEVX_ERR_GEN_FAILURE = 0x9d,
        PHAL_MFDFEVX_ERR_BNR = 0x9e,
        PHAL_MFDFEVX_ERR_FORMAT = 0x9f
    };

    public enum SetConfig : byte { OPTION_0 = 0x00, OPTION_1 = 0x01, OPTION_2 = 0x02, OPTION_3 = 0x03, OPTION_4 = 0x04, OPTION_5 = 0x05, OPTION_6 = 0x06, OPTION_12 = 0x0C };
    public enum Selector : byte { SELECT_MF_DF_EF_FILE_IDENTIFIER = 0x00, SELECT_CHILD_DF = 0x01, SELECT_EF_CURRENT_DF = 0x02, SELECT_PARENT_DF_CURRENT_DF = 0x03, SELECT_BY_DF_NAME = 0x04 };
    
    /// <summary>
    /// Unlike the single-bit flags elsewhere, these two values overlap in bits (0xA1 | 0xA2 = 0xA3,
    /// which matches neither), so they act as separate codes rather than combinable flags.
    /// </summary>
    public enum SDMOption : ushort { VCUID_PRESENT = 0xA1, RDCTR_PRESENT = 0xA2 };
    
    public enum CreateTMACFile : byte {DIV_OFF = 0x00, DIV_ON = 0x01};
    
    /// <summary>
    /// Configuration keys whose numbers mean other things in other namespaces, e.g. 0xA2 is
    /// WRAPPED_MODE here but SHORT_LENGTH_APDU under alNtagXDna.
    /// </summary>
    public enum Config : ushort { ADDITIONAL_INFO = 0xA1, WRAPPED_MODE = 0xA2, SHORT_LENGTH_APDU = 0xA3, RETURN_FABID = 0xA4 };
}
