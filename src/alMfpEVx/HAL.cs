/*
 * Defines this namespace's option and error codes, extending the alMfp set with commit targets,
 * configuration keys, UID personalisation and SS_Auth diversification. Several enums give two
 * names to one number, so a value alone does not show which meaning was chosen.
 */
namespace BraviNor.alMfpEVx {
    public enum Auth : byte { NON_FIRST = 0x00, FIRST = 0x01, FIRST_ALTERNATE = 0x02 };
    public enum Commit : byte { MAINTAIN_BACKWARD_COMPATIBLE = 0x00, TO_SL1 = 0x01, TO_SL3 = 0x03 };
    public enum Config : ushort { WRAPPED_MODE = 0xA1, EXTENDED_APDU = 0xA2, AUTH_MODE = 0xA3 };
    public enum Diversify : ushort { OFF = 0xFFFF, ON = 0x0000 };
    public enum Encryption : byte { OFF = 0x00, ON = 0x01 };

    /// <summary>
    /// Codes 0x80 to 0x87 match alMfp's Error names and values, and 0x88 to 0x8E follow one apart.
    /// </summary>
    public enum Error : byte {
        AUTH = 0x80,
        CMD_OVERFLOW = 0x81,
        MAC_PCD = 0x82,
        BNR = 0x83,
        EXT = 0x84,
        CMD_INVALID = 0x85,
        FORMAT = 0x86,
        GEN_FAILURE = 0x87,
        TM = 0x88,
        NOT_SUP = 0x89,
        ISO7816_WRONG_LENGTH = 0x8a,
        ISO7816_WRONG_PARAMS = 0x8b,
        ISO7816_WRONG_LC = 0x8c,
        ISO7816_WRONG_LE = 0x8d,
        ISO7816_WRONG_CLA = 0x8e,
    };

    /// <summary>
    /// L3 and ENABLE are both 0, and L4 and DISABLE are both 1.
    /// </summary>
    public enum Iso144443 : byte { L3 = 0x00, L4 = 0x01, ENABLE = 0x00, DISABLE = 0x01 };
    public enum KeyType : byte { A = 0x0A, B = 0x0B };
    public enum MacOnCmd : byte { OFF = 0x00, ON = 0x01 };
    public enum MacOnRsp : byte { OFF = 0x00, ON = 0x01 };
    public enum PersonalizeUID : byte { UIDF0 = 0x00, UIDF1 = 0x40, UIDF2 = 0x20, UIDF3 = 0x60 };
    /// <summary>
    /// NO_DIVERSIFICATION is zero and the others are single bits, so they combine, e.g.
    /// SECTOR_SWITCH_DIVERSIFICATION | SECTOR_DIVERSIFICATION = 0x03.
    /// </summary>
    public enum SS_Auth : byte { NO_DIVERSIFICATION = 0x00, SECTOR_SWITCH_DIVERSIFICATION = 0x01, SECTOR_DIVERSIFICATION = 0x02, MASTER_SECTOR_DIVERSIFICATION = 0x04 };

    /// <summary>
    /// DISABLE, DEFAULT and NOTAUTHENTICATED are all 0, and ENABLE shares 0x0001, so ToString on
    /// these values may return any name that shares them.
    /// </summary>
    public enum Value : ushort {
        DISABLE = 0x0000,
        ENABLE = 0x0001,
        DEFAULT = 0x0000,
        NOTAUTHENTICATED = 0x0000,
        SL1_MIFARE_AUTHENTICATED = 0x0001,
        SL1_MFP_AUTHENTICATED = 0x0002,
        SL3_MFP_AUTHENTICATED = 0x0003,
        NOT_AUTHENTICATED_L3 = 0x0004,
        NOT_AUTHENTICATED_L4 = 0x0005,
    };
}
