/*
 * Defines the codes for this namespace's card commands: authentication types, file-setting and
 * communication modes, diversification flags, card and ISO 7816 status values, set-config options
 * and configuration keys. Most values match the same-named enums under alMfNtag42XDna, including
 * ComOption, DivOption, Error, ERROR_ISO7816, FCI and Selector. Only the numbers carry meaning.
 */
namespace BraviNor.alMfdfLight {
    /// <summary>
    /// The EV2 types use 0 and 1 and the LRP types 2 and 3, so bit 0 marks a first authentication
    /// and bit 1 marks LRP.
    /// </summary>
    public enum AuthType : byte { EV2_NON_FIRST_AUTH = 0x00, EV2_FIRST_AUTH = 0x01, LRP_NON_FIRST_AUTH = 0x02, LRP_FIRST_AUTH = 0x03 };

    /// <summary>
    /// The mode sits in bits 0 and 1 as in the file options, with flags in bits 4 and 5, e.g. MAC |
    /// TMC_LIMIT_ENABLED | UNAUTHENTICATED_TMI_EXCLUDE = 0x31.
    /// </summary>
    public enum ChangeFileSettingsOption : byte { PLAIN = 0x0, PLAIN_1 = 0x02, MAC = 0x01, FULL = 0x03, TMC_LIMIT_ENABLED = 0x20, UNAUTHENTICATED_TMI_EXCLUDE = 0x10 };

    public enum ComOption : byte { PLAIN = 0x0, PLAIN_1 = 0x20, MAC = 0x10, FULL = 0x30 };

    /// <summary>
    /// NO_DIVERSIFICATION's 0xFFFF absorbs any flag OR-ed with it. The change-key flags are single
    /// bits from 0x02 to 0x20, so CHANGE_KEY_DIV_NEW_KEY | CHANGE_KEY_DIV_METHOD_CMAC = 0x0022.
    /// </summary>
    public enum DivOption : ushort { NO_DIVERSIFICATION = 0xFFFF, AUTH_DIV_METHOD_ENCR = 0x0000, AUTH_DIV_METHOD_CMAC = 0x0001, CHANGE_KEY_DIV_NEW_KEY = 0x0002, CHANGE_KEY_DIV_OLD_KEY = 0x0004, CHANGE_KEY_DIV_NEW_KEY_ONERND = 0x0008, CHANGE_KEY_DIV_OLD_KEY_ONERND = 0x0010, CHANGE_KEY_DIV_METHOD_CMAC = 0x0020 };

    /// <summary>
    /// Error bytes run one apart from 0x80 to 0x8E.
    /// </summary>
    public enum Error : byte {
        PHAL_MFDFLIGHT_ERR_FORMAT = 0x80,
        PHAL_MFDFLIGHT_ERR_OUT_OF_EEPROM_ERROR = 0x81,
        PHAL_MFDFLIGHT_ERR_NO_SUCH_KEY = 0x82,
        PHAL_MFDFLIGHT_ERR_PERMISSION_DENIED = 0x83,
        PHAL_MFDFLIGHT_ERR_APPLICATION_NOT_FOUND = 0x84,
        PHAL_MFDFLIGHT_ERR_BOUNDARY_ERROR = 0x85,
        PHAL_MFDFLIGHT_ERR_COMMAND_ABORTED = 0x86,
        PHAL_MFDFLIGHT_ERR_COUNT = 0x87,
        PHAL_MFDFLIGHT_ERR_DUPLICATE = 0x88,
        PHAL_MFDFLIGHT_ERR_FILE_NOT_FOUND = 0x89,
        PHAL_MFDFLIGHT_ERR_PICC_CRYPTO = 0x8a,
        PHAL_MFDFLIGHT_ERR_PARAMETER_ERROR = 0x8b,
        PHAL_MFDFLIGHT_ERR_DF_GEN_ERROR = 0x8c,
        PHAL_MFDFLIGHT_ERR_DF_7816_GEN_ERROR = 0x8d,
        PHAL_MFDFLIGHT_ERR_CMD_INVALID = 0x8e,
    };

    /// <summary>
    /// Two-byte status words, SW1 high and SW2 low. INVALID_APPLN and FILE_NOT_FOUND share 0x6A82,
    /// so a received 0x6A82 equals both and ToString on it may return either name.
    /// </summary>
    public enum ERROR_ISO7816 : uint {
        PHAL_MFDFLIGHT_ISO7816_SUCCESS =                     0x9000,
        PHAL_MFDFLIGHT_ISO7816_ERR_WRONG_LENGTH =            0x6700,
        PHAL_MFDFLIGHT_ISO7816_ERR_INVALID_APPLN =           0x6A82,
        PHAL_MFDFLIGHT_ISO7816_ERR_WRONG_PARAMS =            0x6A86,
        PHAL_MFDFLIGHT_ISO7816_ERR_WRONG_LC =                0x6A87,
        PHAL_MFDFLIGHT_ISO7816_ERR_WRONG_LE =                0x6C00,
        PHAL_MFDFLIGHT_ISO7816_ERR_NO_PRECISE_DIAGNOSTICS =  0x6F00,
        PHAL_MFDFLIGHT_ISO7816_ERR_EOF_REACHED =             0x6282,
        PHAL_MFDFLIGHT_ISO7816_ERR_LIMITED_FUNCTIONALITY_INS =   0x6283,
        PHAL_MFDFLIGHT_ISO7816_ERR_FILE_ACCESS =                 0x6982,
        PHAL_MFDFLIGHT_ISO7816_ERR_FILE_EMPTY =                  0x6985,
        PHAL_MFDFLIGHT_ISO7816_ERR_FILE_NOT_FOUND =              0x6A82,
        PHAL_MFDFLIGHT_ISO7816_ERR_MEMORY_FAILURE =          0x6581,
        PHAL_MFDFLIGHT_ISO7816_ERR_INCORRECT_PARAMS =        0x6B00,
        PHAL_MFDFLIGHT_ISO7816_ERR_WRONG_CLA =               0x6E00,
        PHAL_MFDFLIGHT_ISO7816_ERR_UNSUPPORTED_INS =         0x6D00
    };

    public enum FCI : byte { RETURNED = 0x00, NOT_RETURNED = 0x0C };

    public enum Selector : byte { SELECT_MF_DF_EF_FILE_IDENTIFIER = 0x00, SELECT_CHILD_DF = 0x01, SELECT_EF_CURRENT_DF = 0x02, SELECT_PARENT_DF_CURRENT_DF = 0x03, SELECT_BY_DF_NAME = 0x04 };

    public enum SetConfig : byte { OPTION_0 = 0x00, OPTION_1 = 0x01, OPTION_2 = 0x02, OPTION_3 = 0x03, OPTION_4 = 0x04, OPTION_5 = 0x05, OPTION_6 = 0x06, OPTION_8 = 0x08, OPTION_9 = 0x09, OPTION_10 = 0x0A, OPTION_11 = 0x0B };

    /// <summary>
    /// INCLUDE_OPTION is bit 7, clear of the 0 or 1 return choice, so both fit in one byte, e.g.
    /// 0x80 | 0x01 = 0x81.
    /// </summary>
    public enum TmcTmv : byte {
        TMC_TMV_NOT_RETURNED = 0x00,
        TMC_TMV_RETURNED = 0x01,
        INCLUDE_OPTION = 0x80,
    };

    /// <summary>
    /// Keys 0xA1 to 0xA3, numbered the same as the first three keys of CONFIG under alMfNtag42XDna.
    /// </summary>
    public enum CONFIG : uint { PHAL_MFDFLIGHT_ADDITIONAL_INFO = 0xA1, PHAL_MFDFLIGHT_WRAPPED_MODE = 0xA2, PHAL_MFDFLIGHT_SHORT_LENGTH_APDU = 0xA3 };
}
