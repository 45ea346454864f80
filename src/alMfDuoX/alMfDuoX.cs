/*
 * Named constants used as option bytes, option words and status codes for card commands:
 * authentication modes, message protection, APDU framing, key diversification, file settings,
 * error codes and configuration identifiers. There are no methods; calling code casts these values
 * into command parameters or compares replies against them. Many enums are bit sets meant to be
 * combined with OR, while a few reuse one value under two names, so converting such a value back
 * to a name yields only one of them.
 */
using System;

namespace BraviNor.alMfDuoX
{
    /// <summary>
    /// NOT_AUTHENTICATED (0xFF) differs from every other value here, so it never matches a real
    /// mode.
    /// </summary>
    public enum AuthType : byte
    {
        EV2_NON_FIRST = 0x00,
        EV2_FIRST = 0x01,
        ISOGENERAL_AUTHENTICATION = 0x02,
        ISOGENERAL_AUTHENTICATION_FINAL = 0x04,
        MUTUAL_AUTH_WITHOUT_CERT = 0xA0,     //unsupported
        MUTUAL_AUTH_WITH_CERT = 0x80,        //unsupported
        READER_UNILATERAL_AUTH_WITHOUT_CERT = 0x60, //unsupported
        READER_UNILATERAL_AUTH_WITH_CERT = 0x40,    //unsupported
        NOT_AUTHENTICATED = 0xFF
    }
    /// <summary>
    /// FULL (0x30) contains MAC's bit 0x10, so a test of (value &amp; 0x10) is true for both MAC
    /// and FULL; compare the whole value to tell them apart.
    /// </summary>
    public enum CommOption : byte
    {
        PLAIN = 0x00,
        MAC = 0x10,
        FULL = 0x30
    }

    public enum ApduFormat: byte
    {
        SHORT_LEN = 0x00,
        EXTENDED_LEN = 0x01,
    }

    public enum Chaining: byte
    {
        NATIVE = 0x00,
        ISO = 0x01,
        /// <summary>
        /// ISO_SHORT_LEN_APDU is ISO (0x01) with bit 0x02 added, so a test of (value &amp; ISO)
        /// also matches it.
        /// </summary>
        ISO_SHORT_LEN_APDU = 0x03,
    }

    public enum DivOption_Auth : ushort
    {
        /// <summary>
        /// NO_DIVERSIFICATION sets all 16 bits, so OR-ing it with any other member still gives
        /// 0xFFFF; use it alone.
        /// </summary>
        NO_DIVERSIFICATION = 0xFFFF,
        ENCR = 0x00,
        CMAC = 0x01,
    }

    public enum DivOption_ChangeKey : ushort
    {
        /// <summary>
        /// Members combine with OR: NEW_KEY|OLD_KEY|CMAC = 0x0007. ENCR is zero, so it adds nothing
        /// and is the result when CMAC is absent.
        /// </summary>
        NO_DIVERSIFICATION = 0xFFFF,
        NEW_KEY = 0x000002,
        OLD_KEY = 0x000004,
        ENCR = 0x00,
        CMAC = 0x01,
    }
    public enum EV_Operation : byte
    {
        WRITE = 0x00,
        LOCK = 0x01,
    }

    public enum Error : byte
    {
        /// <summary>
        /// Unnamed members count up from the last explicit value: 0x89 to WEAK_FIELD = 0x95, then
        /// 0x80 to FILE_NOT_FOUND = 0x88; the two runs don't overlap. Inserting a member shifts
        /// every later code.
        /// </summary>
        PICC_CRYPTO = 0x89,
        PARAMETER_ERROR,
        DF_GEN_ERROR,
        DF_7816_GEN_ERROR,
        CMD_INVALID,
        NOT_SUPPORTED,
        OPERATION_OK_LIM,
        CMD_OVERFLOW,
        GEN_FAILURE,
        BNR,
        FORMAT,
        CERTIFICATE,
        WEAK_FIELD,
        NO_CHANGES = 0x80,
        OUT_OF_EEPROM_ERROR,
        NO_SUCH_KEY,
        PERMISSION_DENIED,
        APPLICATION_NOT_FOUND,
        BOUNDARY_ERROR,
        COMMAND_ABORTED,
        DUPLICATE,
        FILE_NOT_FOUND,
    }

    /// <summary>
    /// The low two bits give the protection (0 or 2 plain, 1 MAC, 3 full) and the upper bits are
    /// flags: FULL|TMCLIMIT_PRESENT = 0x23. SDM_MIRRORING_ENABLED and TMI_EXCLUSION_FILEMAP share
    /// 0x40.
    /// </summary>
    public enum FileOption : byte
    {
        PLAIN = 0x00,
        PLAIN_1 = 0x02,
        MAC = 0x01,
        FULL = 0x03,
        SDM_MIRRORING_ENABLED = 0x40,
        TMI_EXCLUSION_FILEMAP = 0x40,
        TMCLIMIT_PRESENT = 0x20,
        CRL_FILE = 0x10,
        ADDITIONAL_AR_PRESENT = 0x80
    }

    public enum Option : int
    {
        /// <summary>
        /// NOT_EXCHANGED is a separate bit from the 0/1 choice, so it can be OR-ed in: 0x80|0x01 =
        /// 0x81.
        /// </summary>
        NOT_EXCHANGED = 0x80,
        TRANSACTION_INFO_NOT_RETURNED = 0x00,
        TRANSACTION_INFO_RETURNED = 0x01
    }

    public enum KeyType : byte
    {
        INVALID = 0xFF,
        AES128 = 0x02,
        AES256 = 0x03
    }

    public enum DAMMAC : byte
    {
        CREATE_DELEGATED_APPLICATION = 0x00,
        DELETE_APPLICATION = 0x80
    }
    public enum Selector : byte
    {
        SELECT_MF_DF_EF_FILE_IDENTIFIER = 0x00,
        SELECT_CHILD_DF = 0x01,
        SELECT_EF_CURRENT_DF = 0x02,
        SELECT_PARENT_DF_CURRENT_DF = 0x03,
        SELECT_BY_DF_NAME = 0x04
    }
    public enum KeySetting : byte
    {
        UNKNOWN = 0xFF,
        PICC_APPLICATION = 0x00,
        ECC_PRIVATE_KEY_METADATA = 0x01,
        CA_ROOT_KEY_METADATA = 0x02
    }

    public enum ISOFileInfo : byte
    {
        /// <summary>
        /// Numbered 0 to 3; the last equals the two middle values OR-ed (1|2).
        /// </summary>
        NOT_AVAILABLE,
        ISO_FILE_ID_AVAILABLE,
        ISO_DF_NAME_AVAILABLE,
        ISO_FILE_ID_DF_NAME_AVAILABLE
    }
    public enum FabID : byte
    {
        DO_NOT_RETURN = 0x00,
        RETURN = 0x01
    }
    public enum RecordUsage: byte
    {
        SINGLE = 0x00,
        ALL = 0x01
    }

    public enum FCI: byte
    {
        RETURNED = 0x00,
        NOT_RETURNED = 0x0C
    }
    public enum SFID: byte
    {
        DISABLED = 0x00,
        ENABLED = 0x80,
    }

    public enum LimitedCredit: byte
    {
        DISABLED = 0x00,
        ENABLED = 0x01
    }
    
    public enum HashAlgo : byte
    {
        NO_HASH = 0x00,
        SHA224 = 0x03,
        SHA256 = 0x04,
        SHA384 = 0x05,
        SHA512 = 0x06
    }

    public enum TargetAlgo : int
    {
        ECDSA_SIGN = 0
    }
    public enum TargetApp : byte
    {
        PRIMARY = 0x00,
        SECONDARY = 0x80
    }

    public enum TargetCurve : int
    {
        NIST_P256 = 0x0C,
        BRAINPOOL_P256R1 = 0x0D
    }

    public enum Action : int
    {
        ECC_SIGN = 0x3,
        ECHO = 0xFD
    }
    public enum Operation : int
    {
        INITIALIZE_SIGNATURE = 0x01,
        UPDATE_DATA = 0x02,
        FINALIZE_DATA = 0x03,
        ONE_SHOT_RAW_DATA = 0x04,
        ONE_SHOT_HASH_DATA = 0x05
    }
    public enum InputSource : int
    {
        COMMAND_BUFFER_EXPLICIT_LEN = 0xF0
    }
    public enum KeyPolicy : int
    {
        DISABLED = 0,
        /// <summary>
        /// Separate bits of a 16-bit word, combined with OR:
        /// FREEZE_KUC_LIMIT|ECC_SECURE_DYNAMINC_MESSAGING = 0x8020.
        /// </summary>
        FREEZE_KUC_LIMIT = 0x8000,
        ECC_CARD_UNILATERAL_AUTHENTICATION = 0x0100,    // unsupported
        ECC_MUTUAL_AUTHENTICATION = 0x80,                  // unsupported
        ECC_TRANSACTION_SIGNATURE = 0x40,               // unsupported
        ECC_SECURE_DYNAMINC_MESSAGING = 0x20,
        CRYPTO_REQUEST_ECC_SIGN = 0x10                  // unsupported
    }

    public enum Verify : int
    {
        ISO_GENERAL_AUTH_MESSAGE = 0,
        CERTIFICATE_MESSAGE = 1
    }

    public enum IsCRLFile : ushort
    {
        NO = 0,
        /// <summary>
        /// YES and GENERATE_CRL_SIGNATURE use distinct bits, so both can be set: 0xC000.
        /// </summary>
        YES = 0x4000,
        GENERATE_CRL_SIGNATURE = 0x8000,
    }

    public enum TargetAction : int
    {
        GENERATE_KEY_PAIR,
        IMPORT_PRIVATE_KEY,
        UPDATE_META_DATA
    }

    public enum SetConfig : byte
    {
        PICC_CONFIGURATION = 0x00,
        /// <summary>
        /// Unnamed members take 0x01 to 0x06 in order, then the list jumps to 0x0C.
        /// </summary>
        DEFAULT_KEYS_UPDATE,
        ATS_UPDATE,
        SAK_UPDATE,
        SM_CONFIGURATION,
        CAPABILITY_DATA,
        VCIID,
        ATQA_UPDATE = 0x0C,
        NFC_MANAGEMENT = 0x0F,
        I2C_MANAGEMENT = 0x10,
        GPIO_MANAGEMENT = 0x11,
        CRYPTO_API_MANAGEMENT = 0x15,
        AUTH_COUNTR_LIMIT_CONFIGURATION = 0x16,
        HALT_WAKEUP_CONFIGURATION = 0x17,
        LOCK_CONFIGURATION = 0xFF,
    }

    public enum SelectApplication : byte
    {
        PRIMARY = 0x00,
        SECONDARY = 0x01
    }

    public enum GPIONo : int
    {
        GPIO_1 = 0x00,
        GPIO_2 = 0x01
    }
    public enum Diversification : int
    {
        DIVERSIFICATION_OFF = 0x00,
        DIVERSIFICATION_ON = 0x01
    }
    public enum DivOption_TMKey : int
    {
        DIVERSIFICATION_OFF = 0x00,
        DIVERSIFICATION_ON = 0x01
    }
    public enum TMKeyOption : byte
    {
        MODE_TRANSACTION_MAC = 0X00,
        MODE_TRANSACTION_SIGNATURE = 0X80
    }
    public enum SDMOption : ushort
    {
        /// <summary>
        /// VCUID_RDCTR_PRESENT equals VCUID_PRESENT|RDCTR_PRESENT (0x80|0x40).
        /// </summary>
        VCUID_PRESENT = 0x80,
        VCUID_RDCTR_PRESENT = 0xC0,
        RDCTR_PRESENT = 0x40
    }
    public enum GetValue : byte
    {
        FREE_ACCESS_ENABLED = 0x02,
        FREE_ACCESS_DISABLED = 0x00
    }

    public enum Config : ushort
    {
        /// <summary>
        /// Numbering starts at 161 (0xA1), so the following members are 162, 163 and 164.
        /// </summary>
        ADDITIONAL_INFO = 161,
        WRAPPED_MODE,
        SHORT_LENGTH_APDU,
        AUTH_STATE,
    }
}
