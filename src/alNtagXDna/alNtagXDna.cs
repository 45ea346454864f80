using Enum = System.Enum;

namespace BraviNor.alNtagXDna
{
    /// <summary>
    /// GPIO Commands
    /// </summary>
    public static class GPIO_Operation
    {
        /// <summary>
        /// Config for downstream power out 
        /// </summary>
        public static class DownStreamPowerOut
        {
            /// <summary>
            /// These two byte constants are single bits, so they can be OR-ed with a Voltage_1_8 or
            /// Voltage_2 current value into one option byte.
            /// </summary>
            public const byte ENABLE_POWER_HARVEST = 0x01;
            public const byte EXECUTE_MEASUREMENT = 0x02;

            /// <summary>
            /// Downstream power from internal 1.8V rail
            /// </summary>
            public enum Voltage_1_8
            {
                /// <summary>
                /// The current codes step by 4 and leave bits 0 and 1 free for the flags above, so
                /// 0x04 | ENABLE_POWER_HARVEST gives 0x05.
                /// </summary>
                CURRENT_100uA = 0x04,
                CURRENT_300uA = 0x08,
                CURRENT_500uA = 0x0C,
                CURRENT_1mA = 0x10,
                CURRENT_2mA = 0x14,
                CURRENT_3mA = 0x18,
                CURRENT_5mA = 0x1C,
                CURRENT_7mA = 0x20,
                CURRENT_10mA = 0x24,
                /// <summary>
                /// 0x3C is well above the 10 mA step at 0x24 and is not part of the 4-step
                /// sequence.
                /// </summary>
                CURRENT_MAX_AVAILABLE = 0x3C,
            }

            /// <summary>
            /// Downstream power from internal 2.5/3.3V rail
            /// </summary>
            public enum Voltage_2
            {
                /// <summary>
                /// Each value equals the matching Voltage_1_8 value plus 0x40, so bit 6 is what
                /// picks this rail (0x04 becomes 0x44).
                /// </summary>
                CURRENT_100uA = 0x44,
                CURRENT_300uA = 0x48,
                CURRENT_500uA = 0x4C,
                CURRENT_1mA = 0x50,
                CURRENT_2mA = 0x54,
                CURRENT_3mA = 0x58,
                CURRENT_5mA = 0x5C,
                CURRENT_7mA = 0x60,
                CURRENT_10mA = 0x64,
                CURRENT_MAX_AVAILABLE = 0x7C,
            }
        }

        /// <summary>
        /// Output command
        /// </summary>
        /// <remarks>
        ///   - <see cref="GPIO_CONTROL_CLEAR"/> GPIO Control 0
        ///   - <see cref="GPIO_CONTROL_SET"/> GPIO Control 1
        ///   - <see cref="GPIO_CONTROL_TOGGLE"/> GPIO Control 2
        ///   - <see cref="PAUSE_RELEASE_NFC"/> Pause/Release NFC
        /// </remarks>
        public enum Output
        {
            /// <summary>
            /// GPIO Control 0
            /// </summary>
            GPIO_CONTROL_CLEAR = 0x00,

            /// <summary>
            /// GPIO Control 1
            /// </summary>
            GPIO_CONTROL_SET = 0x01,

            /// <summary>
            /// GPIO Control 2
            /// </summary>
            GPIO_CONTROL_TOGGLE = 0x02,

            /// <summary>
            /// Pause / Release NFC
            /// </summary>
            PAUSE_RELEASE_NFC = 0x80,
        }
    }

    /// <summary>
    /// HashAlgo: indicate the used hash algorithm
    /// </summary>
    public enum HashAlgo : byte
    {
        /// <summary>
        /// The member values come from the command encoding and are not a running index, so 4 must
        /// not be renumbered.
        /// </summary>
        NO_HASH = 0,
        SHA256 = 4,
    }

    /// <summary>
    /// ISOFileInfo: control the deselection
    /// </summary>
    public enum ISOFileInfo : byte
    {
        NOT_AVAILABLE = 0,
        ISO_FILE_ID_AVAILABLE = 1,
    }

    /// <summary>
    /// KeyPolicy_ASym: Policy for asymmetric keys
    /// </summary>
    public enum KeyPolicy_ASym : int
    {
        DISABLED = 0x00,

        /// <summary>
        /// These are bit flags that are OR-ed into one policy word, so each value must keep its own
        /// single bit.
        /// </summary>
        FREEZE_KUC_LIMIT = 0x8000,                /* Freeze KUC Limit */
        ECC_CARD_UNILATERAL_AUTHENTICATION = 0x0100,   /* Read2Auth, ECC Card Unilateral Authentication */
        ECC_SECURE_DYNAMINC_MESSAGING = 0x0020,   /* Read2Auth, ECC Secure Dynamic Messaging */
        CRYPTO_REQUEST_ECC_SIGN = 0x0010,   /* ECC CryptoRequest Sign */
        CRYPTO_REQUEST_ECC_DH = 0x0008,         /* ECC CryptoRequest DH */
        /// <summary>
        /// As the trailing note shows, a flag is tested by masking: (policy &amp; 0x0004) ==
        /// 0x0004.
        /// </summary>
        ECC_SIGMA_I_MUTUAL_AUTH = 0x0004,   /* Read2Auth { KeyPolicy Value & 0x0004 = 0x0004 } or write2AuthReq, ECC SIGMA-I Mutual Authentication */
    }

    /// <summary>
    /// KeyPolicy_Sym: Policy for symmetric keys
    /// </summary>
    public enum KeyPolicy_Sym : int
    {
        DISABLED = 0x00,

        /// <summary>
        /// These are single-bit flags that combine into one policy word; for example, MAC_VERIFY |
        /// MAC_SIGN gives 0x0003.
        /// </summary>
        MAC_VERIFY = 0x0001,
        MAC_SIGN = 0x0002,
        ECB_CBC_DECRYPT = 0x0004,
        ECB_CBC_ENCRYPT = 0x0008,
        CCM_GCM_DECRYPT_VERIFY = 0x0010,
        CCM_GCM_ENCRYPT_SIGN = 0x0020,
        CCM_GCM_ENCRYPT_SIGN_INTERNAL_NONCE = 0x0040,
        HMAC = 0x0080,
        HKDF = 0x0100,
    }

    /// <summary>
    /// KeySetting: the key settings
    /// </summary>
    public enum KeySetting : byte
    {
        /// <summary>
        /// 0xFF and 0xFE lie outside the metadata range 0x00 to 0x02, so they never clash with a
        /// real setting.
        /// </summary>
        UNKNOWN = 0xFF,
        EXCLUDE_OPTION = 0xFE,
        CRYPTOREQUEST_KEY_METADATA = 0x00,
        ECC_PRIVATE_KEY_METADATA = 0x01,
        CA_ROOT_KEY_METADATA = 0x02,
    }


    /// <summary>
    /// Primitive: type of SE05x primitive
    /// </summary>
    public enum Primitive : byte
    {
        SIGN = 0x01,
        VERIFY = 0x02,
        CBC_ENCRYPT = 0x03,
        CBC_DECRYPT = 0x04,
        ECB_ENCRYPT = 0x05,
        ECB_DECRYPT = 0x06,
        CCM_ENCRYPT_SIGN = 0x07,
        CCM_ENCRYPT_SIGN_INTERNAL_NONCE = 0x08,
        CCM_DECRYPT_VERIFY = 0x09,
        GCM_ENCRYPT_SIGN = 0x0A,
        GCM_ENCRYPT_SIGN_INTERNAL_NONCE = 0x0B,
        GCM_DECRYPT_VERIFY = 0x0C,
    }

    /// <summary>
    /// SDMOption: available Secure DM options
    /// </summary>
    public enum SDMOption : ushort
    {
        /// <summary>
        /// This value is the OR of the two flags that follow (0x80 | 0x40 = 0xC0).
        /// </summary>
        VCUID_RDCTR_PRESENT = 0xC0,
        VCUID_PRESENT = 0x80,
        RDCTR_PRESENT = 0x40,
    }

    /// <summary>
    /// SFID: control the SFID
    /// </summary>
    public enum SFID : byte
    {
        DISABLED = 0,
        /// <summary>
        /// Only bit 7 is set, which leaves the low bits free for a file identifier to be OR-ed in.
        /// </summary>
        ENABLED = 0x80,
    }

    /// <summary>
    /// Selector: type of addressing
    /// </summary>
    public enum Selector : byte
    {
        /// <summary>
        /// Select MF, DF or EF by File Identifier
        /// </summary>
        SELECT_MF_DF_EF_FILE_IDENTIFIER = 0x00,

        /// <summary>
        /// Select child DF
        /// </summary>
        SELECT_CHILD_DF = 0x01,

        /// <summary>
        /// Select EF under Current DF
        /// </summary>
        SELECT_EF_CURRENT_DF = 0x02,

        /// <summary>
        /// Select parent DF of Current DF
        /// </summary>
        SELECT_PARENT_DF_CURRENT_DF = 0x03,

        /// <summary>
        /// Select by DF name
        /// </summary>
        SELECT_BY_DF_NAME = 0x04,
    }

    /// <summary>
    /// Session_KeySize: key size
    /// </summary>
    public enum Session_KeySize : byte
    {
        AES128 = 1,
        AES256 = 2,
    }

    /// <summary>
    /// SetConfig: input of SetConfig
    /// </summary>
    public enum SetConfig : byte
    {
        /// <summary>
        /// The codes are not contiguous, because values like 0x01 and 0x06 to 0x0B are skipped, so
        /// an enum value cannot be computed from its position.
        /// </summary>
        PICC_CONFIGURATION = 0x00,
        ATS_UPDATE = 0x02,
        SAK_UPDATE = 0x03,
        SM_CONFIGURATION = 0x04,
        CAPABILITY_DATA = 0x05,
        ATQA_UPDATE = 0x0C,
        SILENT_MODE_CONFIGURATION = 0x0D,
        ENHANCED_PRIVACY_CONFIGURATION = 0x0E,
        NFC_MANAGEMENT = 0x0F,
        I2C_MANAGEMENT = 0x10,
        GPIO_MANAGEMENT = 0x11,
        ECC_KEY_MANAGEMENT = 0x12,
        CERTIFICATE_MANAGEMENT = 0x13,
        WATCHDOG_TIMER_MANAGEMENT = 0x14,
        CRYPTO_API_MANAGEMENT = 0x15,
        /// <summary>
        /// This is written in decimal: 22 is 0x16 and 23 is 0x17, so the hex sequence carries on
        /// from 0x15.
        /// </summary>
        AUTH_COUNTR_LIMIT_CONFIGURATION = 22,
        HALT_WAKEUP_CONFIGURATION = 23,
        DEFERRED_CONFIGURATION = 0xFE,
        LOCK_CONFIGURATION = 0xFF,
    }

    /// <summary>
    /// TargetAction: a command can target different actions
    /// </summary>
    public enum TargetAction : int
    {
        GENERATE_KEY_PAIR = 0x00,
        IMPORT_PRIVATE_KEY = 0x01,
        UPDATE_META_DATA = 0x02,
    }

    /// <summary>
    /// TargetCurve: the available target (elliptic) curves
    /// </summary>
    public enum TargetCurve : int
    {
        NIST_P256 = 0x0C,
        BRAINPOOL_P256R1 = 0x0D
    }
}
