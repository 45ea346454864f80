// Port of phalMfIdentity
namespace BraviNor.alMfIdentity
{
    public enum ERROR_ISO7816 : uint
    {
        PHAL_MFIDENTITY_ISO7816_SUCCESS = (0x9000),
        PHAL_MFIDENTITY_ISO7816_ERR_WRONG_LENGTH = (0x6700),
        /// <summary>
        /// Shares 0x6A82 with FILE_NOT_FOUND below, so a status value maps back to only one of the
        /// two names.
        /// </summary>
        PHAL_MFIDENTITY_ISO7816_ERR_INVALID_APPLN = (0x6A82),
        PHAL_MFIDENTITY_ISO7816_ERR_WRONG_PARAMS = (0x6A86),
        PHAL_MFIDENTITY_ISO7816_ERR_WRONG_LC = (0x6A87),
        PHAL_MFIDENTITY_ISO7816_ERR_WRONG_LE = (0x6C00),
        PHAL_MFIDENTITY_ISO7816_ERR_NO_PRECISE_DIAGNOSTICS = (0x6F00),
        PHAL_MFIDENTITY_ISO7816_ERR_EOF_REACHED = (0x6282),
        PHAL_MFIDENTITY_ISO7816_ERR_LIMITED_FUNCTIONALITY_INS = (0x6283),
        PHAL_MFIDENTITY_ISO7816_ERR_FILE_ACCESS = (0x6982),
        PHAL_MFIDENTITY_ISO7816_ERR_FILE_EMPTY = (0x6985),
        PHAL_MFIDENTITY_ISO7816_ERR_FILE_NOT_FOUND = (0x6A82),
        PHAL_MFIDENTITY_ISO7816_ERR_MEMORY_FAILURE = (0x6581),
        PHAL_MFIDENTITY_ISO7816_ERR_INCORRECT_PARAMS = (0x6B00),
        PHAL_MFIDENTITY_ISO7816_ERR_WRONG_CLA = (0x6E00),
        PHAL_MFIDENTITY_ISO7816_ERR_UNSUPPORTED_INS = (0x6D00)
    }

    public enum Error : byte
    {
        /// <summary>
        /// Implicit values run from 0x80 up: PICC_CRYPTO is 0x8A and CMD_INVALID is 0x8E. Inserting
        /// a member shifts every later code.
        /// </summary>
        PHAL_MFIDENTITY_ERR_FORMAT = 0x80,
        PHAL_MFIDENTITY_ERR_OUT_OF_EEPROM_ERROR,
        PHAL_MFIDENTITY_ERR_NO_SUCH_KEY,
        PHAL_MFIDENTITY_ERR_PERMISSION_DENIED,
        PHAL_MFIDENTITY_ERR_APPLICATION_NOT_FOUND,
        PHAL_MFIDENTITY_ERR_BOUNDARY_ERROR,
        PHAL_MFIDENTITY_ERR_COMMAND_ABORTED,
        PHAL_MFIDENTITY_ERR_COUNT,
        PHAL_MFIDENTITY_ERR_DUPLICATE,
        PHAL_MFIDENTITY_ERR_FILE_NOT_FOUND,
        PHAL_MFIDENTITY_ERR_PICC_CRYPTO,
        PHAL_MFIDENTITY_ERR_PARAMETER_ERROR,
        PHAL_MFIDENTITY_ERR_DF_GEN_ERROR,
        PHAL_MFIDENTITY_ERR_DF_7816_GEN_ERROR,
        PHAL_MFIDENTITY_ERR_CMD_INVALID,
    }

    public enum Selector : byte
    {
        SELECT_MF_DF_EF_FILE_IDENTIFIER = 0X00,
        SELECT_CHILD_DF = 0X01,
        SELECT_EF_CURRENT_DF = 0X02,
        SELECT_PARENT_DF_CURRENT_DF = 0X03,
        SELECT_BY_DF_NAME = 0X04
    }

    public enum FCI : byte
    {
        RETURNED = 0x00,
        NOT_RETURNED = 0x0C
    }

    /// <summary>
    /// MIFARE Identity authentication types.
    /// </summary>
    public enum AuthType : byte
    {
        EV2_NON_FIRST_AUTH = 0x00, /// EV2 authentication using Application / PICC Master Key.
        EV2_FIRST_AUTH = 0x01, /// EV2 First authentication using Application / PICC Master Key.
        LRP_NON_FIRST_AUTH = 0x02, /// LRP authentication using Application / PICC Master Key.
        LRP_FIRST_AUTH = 0x03, /// LRP First authentication using Application / PICC Master Key.
    }

    public enum CONFIG : uint
    {
        /// <summary>
        /// Counts on from 161, so RAM_KEY_INFO is 171. The first three values line up with the
        /// ADDITIONAL_INFO through SHORT_LENGTH_APDU numbers of the other config enum.
        /// </summary>
        PHAL_MFIDENTITY_ADDITIONAL_INFO = 161,
        PHAL_MFIDENTITY_WRAPPED_MODE,
        PHAL_MFIDENTITY_SHORT_LENGTH_APDU,
        PHAL_MFIDENTITY_FILE_OPTION,
        PHAL_MFIDENTITY_SDM_OPTION,
        PHAL_MFIDENTITY_KEY_INFO,
        PHAL_MFIDENTITY_SDM_ENC_OFFSET,
        PHAL_MFIDENTITY_SDM_ENC_LENGTH,
        PHAL_MFIDENTITY_SDM_READ_CTR,
        PHAL_MFIDENTITY_SDM_KEY_TYPE,
        PHAL_MFIDENTITY_RAM_KEY_INFO
    }

    /// <summary>
    /// MIFARE Identity Diversification key update options.
    /// </summary>
    public enum DivOption : ushort
    {
        /// <summary>
        /// 0xFFFF means none. The other values are bits that combine, e.g. CHANGE_KEY_DIV_NEW_KEY |
        /// CHANGE_KEY_DIV_METHOD_CMAC = 0x22.
        /// </summary>
        NO_DIVERSIFICATION = 0xFFFF,      // Key diversification not required
        /// <summary>
        /// At 0x00 this is the default method whenever no CMAC bit is set.
        /// </summary>
        AUTH_DIV_METHOD_ENCR = 0x00, // Diversification using ENCIPHER command during authentication.
        AUTH_DIV_METHOD_CMAC = 0x01,      // Diversification using CMAC calculation during authentication.
        CHANGE_KEY_DIV_NEW_KEY = 0x02,    // Diversification of New key during key change.
        CHANGE_KEY_DIV_OLD_KEY = 0x04,    // Diversification of Old key during key change.
        CHANGE_KEY_DIV_NEW_KEY_ONERND = 0x08, // Diversification of New key during key change.
        CHANGE_KEY_DIV_OLD_KEY_ONERND = 0x10, // Diversification of Old key during key change.
        CHANGE_KEY_DIV_METHOD_CMAC = 0x20 // Diversification using CMAC calculation during key change
    }

    /**
    * \name Change Key Configuration
    */
    public enum SetConfig : byte
    {
        OPTION_0 = 0X00,
        OPTION_2 = 0X02,
        OPTION_3 = 0X03,
        OPTION_4 = 0X04,
        OPTION_5 = 0X05,
        OPTION_10 = 0X0A,
        OPTION_11 = 0X0B
    }

    /// <summary>
    /// MIFARE Identity Authentication communication security option
    /// </summary>
    public enum ComOption : byte
    {
        PLAIN = 0x00,  // Authentication communication option - Plain.
        /// <summary>
        /// PLAIN_1 uses bit 0x20, which is also part of FULL (0x30), so a mask test for PLAIN_1
        /// matches FULL.
        /// </summary>
        PLAIN_1 = 0x20,  // Authentication communication option - Plain
        MAC = 0x10, // Authentication communication option - MAC.
        FULL = 0x30   // Authentication communication option - Enciphered
    }
    public enum SDMOption : byte
    {
        VCUID_PRESENT = 0x80,
        RDCTR_PRESENT = 0x40,
        RDCTR_LIMIT_PRESENT = 0x20,
        SDM_ENC_FILE_DATA_PRESENT = 0x10,
    }

    /* \name File Security
    */
    public enum FileOption : byte
    {
        /// <summary>
        /// The low two bits give the communication mode and bits 0x10 to 0x40 are independent flags
        /// OR-ed on top.
        /// </summary>
        PLAIN = 0x00, // No security.
        PLAIN_1 = 0x02, // No security.
        MAC = 0x01, // MACed communication.
        FULL = 0x03, // Enciphered communication.
        SDM_ENABLED = 0x40, // SDM is enabled
        TMC_LIMIT_ENABLED = 0x20, // SDM TMC limit is enabled
        UNAUTHENTICATED_TMI_EXCLUDE = 0x10, // Exclude file from TMI
    }

    public enum TmcTmv : byte
    {
        TMC_TMV_NOT_RETURNED = 0x00, // TMC/TMV counters will not be exchanged
        TMC_TMV_RETURNED = 0x01, // TMC/TMV counters will be exchanged
        /// <summary>
        /// 0x80 is a flag bit that can be OR-ed with either returned or not-returned value.
        /// </summary>
        INCLUDE_OPTION = 0x80, // If included: Tag tampering detection & counter of tag requests
    }
}
