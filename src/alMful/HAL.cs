/*
 * Option bytes for authentication diversification, configuration keys 0xA1 and 0xA2, signature
 * locking and password-authentication modes.
 */
namespace BraviNor.alMful {
    public enum Authenticate : byte { DIVERSIFICATION_OFF = 0x00, DIVERSIFICATION_ON = 0x01 };
    public enum Config : byte { CMAC_STATUS = 0xA1, ADDITINAL_INFO = 0xA2 };
    public enum LockSign : byte { UNLOCK = 0x00, LOCK = 0x01, PERMENT_LOCK = 0x02 };
    public enum PwdAuthOption : byte { DIV_OFF = 0x00, DIV_OFF_INPUT_NOT_AVAILABLE = 0x01, DIV_ON = 0x02 };
}
