/*
 * Defines this namespace's option and error codes: authentication kind, diversification,
 * encryption and MAC switches, Iso144443 layer and key type, each a plain selector value. Error
 * codes run one apart from 0x80 (AUTH) to 0x87.
 */
namespace BraviNor.alMfp {
    public enum Auth : byte { NON_FIRST = 0x00, FIRST = 0x01 };
    public enum Diversify : ushort { OFF = 0xFFFF, ON = 0x0000 };
    public enum Encryption : byte { OFF = 0x00, ON = 0x01 };

    public enum Error : byte {
        AUTH = 0x80,
        CMD_OVERFLOW = 0x81,
        MAC_PCD = 0x82,
        BNR = 0x83,
        EXT = 0x84,
        CMD_INVALID = 0x85,
        FORMAT = 0x86,
        GEN_FAILURE = 0x87,
    };

    public enum Iso144443 : byte { L3 = 0x00, L4 = 0x01 };
    public enum KeyType : byte { A = 0x0A, B = 0x0B };
    public enum MacOnCmd : byte { OFF = 0x00, ON = 0x01 };
    public enum MacOnRsp : byte { OFF = 0x00, ON = 0x01 };
}
