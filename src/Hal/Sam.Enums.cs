/*
 * Declares the nested types of the partial Sam class: one byte-packed parameter struct whose field
 * order fixes its memory layout, and a set of enums that give names to byte, ushort and int codes.
 * Many enums are bit groups: a zero member names the default, and the other members sit on
 * separate bits, so one choice from each group can be OR-ed into a single value. Other enums are
 * plain codes that must be compared for equality and never OR-ed. The underlying type of each enum
 * sets the width of the value it casts to.
 */
using BraviNor.Hal;
using System;

namespace BraviNor.Hal
{
    public partial class Sam : Generic
    {
        /// <summary>
        /// Pack = 1 leaves no padding, so each field starts where the previous one ends. wId takes
        /// bytes 0–1 and pBalDataParams starts at byte 2. Because IntPtr is 4 bytes in a 32-bit
        /// process and 8 in a 64-bit one, every offset after the first pointer moves with the
        /// process bitness. Reordering, inserting or resizing any field shifts every field after
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;

            /// <summary>
            /// This and the other IntPtr fields store bare addresses. Nothing in this struct
            /// allocates or frees what they point to.
            /// </summary>
            public IntPtr pBalDataParams;

            public IntPtr pReaderHalDataParams;

            public IntPtr pKeyStoreDataParams;

            public IntPtr pENCCryptoDataParams;

            public IntPtr pMACCryptoDataParams;

            public IntPtr pCryptoRngDataParams;

            public IntPtr pPLUpload_ENCCryptoDataParams;

            public IntPtr pPLUpload_MACCryptoDataParams;

            public uint wCmd_Ctr;

            public byte bHostMode;

            public byte bAuthType;

            public byte bKeyNo;

            /// <summary>
            /// Each 16-byte inline buffer is paired with a one-byte length field. A byte can hold
            /// up to 255, but only 0 to 16 bytes fit in the buffer.
            /// </summary>
            public fixed byte bPendingEncCmdData[16];

            public byte bPendingEncCmdDataLength;

            public fixed byte bPendingCmdIv[16];

            public fixed byte bPendingMacCmdData[16];

            public byte bPendingMacCmdDataLength;

            public fixed byte bPendingCmdMac[16];

            public fixed byte bPendingMacRespData[16];

            public byte bPendingMacRespDataLength;

            public fixed byte bPendingRespMac[16];

            public fixed byte bPendingRespIv[16];

            public fixed byte bPendingRespData[16];

            public byte bPendingRespDataLength;

            public byte bCmdSM;

            public byte bRespSM;

            public byte bCommandChaining;

            public byte bResponseChaining;

            /// <summary>
            /// Seven bytes inline. No length field goes with this buffer.
            /// </summary>
            public fixed byte bUid[7];

            public byte bOpMode;

            public byte bLogicalChannel;

            /// <summary>
            /// The size and length fields that go with this pointer are ushort, so no count above
            /// 65535 can be stored for it.
            /// </summary>
            public IntPtr pTxBuffer;

            public ushort wTxBufSize;

            public ushort wTxBufLen;

            public ushort wTxBufLen_Cmd;

            public IntPtr pRxBuffer;

            public ushort wRxBufSize;

            public ushort wRxBufLen;

            public ushort wRxBufStartPos;

            public ushort wTxBufStartPos;

            /// <summary>
            /// Fifteen ushorts stored inline, which is 30 bytes of the layout.
            /// </summary>
            public fixed ushort wCfgShadow[15];

            public byte bCardType;

            public byte bTimeoutUnit;

            public ushort wFieldOffTime;

            public ushort wFieldRecoveryTime;

            public ushort wAdditionalInfo;

            public ushort wErrorCode;

            public ushort wTimingMode;

            public uint dwTimingUs;

            public byte bRfResetAfterTo;

            public byte bDisableNonXCfgMapping;

            public ushort wFdtPc;

            public IntPtr pPLUploadBuff;

            public ushort wPLUploadBuffLen;

            /// <summary>
            /// Thirty-two bytes inline, the largest fixed buffer in the struct.
            /// </summary>
            public fixed byte aPLUploadSessMAC0[32];

            public byte bPLUploadKeyType;

            public IntPtr pCmdBuff;

            public ushort wCmdBuffSize;
        }

        public enum Deselect : byte
        {
            DO_NOT_FREE_CID = 0,

            FORCE_FREE_CID = 1,
        }

        /// <summary>
        /// The non-zero members occupy bits 11 to 15 of the ushort, so they can be combined;
        /// DECRYPTION | ENCRYPTION gives 4096 + 8192 = 12288. NO_CHANGE (0) sets no bit.
        /// </summary>
        public enum DisableCrypto : ushort
        {
            NO_CHANGE = 0,

            DES_PICC_CHANGE_KEY = 2048,

            DECRYPTION = 4096,

            ENCRYPTION = 8192,

            MAC_VERIFICATION = 16384,

            MAC_GENERATION = 32768,
        }

        /// <summary>
        /// ENCIPHERED (1) and DIVERSIFICATION_ON (2) are separate bits, so both together give 3.
        /// </summary>
        public enum DumpMode : byte
        {
            PLAIN = 0,

            ENCIPHERED = 1,

            DIVERSIFICATION_ON = 2,
        }

        /// <summary>
        /// The two flags are bits 0 and 1, so enabling both gives 3.
        /// </summary>
        public enum EncipherKeyEntry : byte
        {
            DIV_ON = 1,

            SAM_UID_ON = 2,
        }

        /// <summary>
        /// The codes run without gaps from 128 to 169. A byte outside that range still casts to
        /// this type, but as an unnamed value for which Enum.IsDefined returns false.
        /// </summary>
        public enum Error : byte
        {
            HW_EEPROM = 128,

            HW_RC5XX = 129,

            KEY_CREATE_FAILED = 130,

            KEY_REF_NO_INVALID = 131,

            KEY_KUC_NO_INVALID = 132,

            HW_EE_HIGH_VOLTAGE = 133,

            ISO7816_WRONG_LENGTH_LC = 134,

            INCOMPLETE_CHAINING = 135,

            UNMATCHING_PCD_PD = 136,

            KEY_INTEGRITY_ERROR = 137,

            COND_USE_NOT_SATISFIED = 138,

            ISO7816_COMMAND_NOT_ALLOWED = 139,

            ISO7816_WRONG_PARAMS_FOR_INS = 140,

            KEY_VERSION_INVALID = 141,

            HOST_PROTECTION = 142,

            ISO7816_WRONG_P1P2 = 143,

            ISO7816_WRONG_LE = 144,

            ISO7816_UNKNOWN_INS = 145,

            ISO7816_UNKNOWN_CLASS = 146,

            CRYPTO = 147,

            MIFARE_PLUS_INCORRECT_DATA = 148,

            MIFARE_PLUS_GEN = 149,

            ISO_UID_INCOMPLETE = 150,

            DESFIRE_GEN = 151,

            ISO_WRONG_BNR = 152,

            ISO_INVALID_FORMAT = 153,

            ISO_INVALID_PARAMETER = 154,

            MIFARE_GEN = 155,

            OK_CHAINING_ACTIVE = 156,

            COMMAND_CHAINING_NOT_SUPPORTED = 157,

            UNKNOWN_PUBLIC_KEY_INDEX = 158,

            NO_PRECISE_DIAGNOSIS = 159,

            PROGRAMMABLE_LOGIC = 160,

            OK_CHAINING_ACTIVE_EXT = 161,

            ISO_UID_BCC_INCORRECT = 162,

            MIFARE_NAK0 = 163,

            MIFARE_NAK1 = 164,

            MIFARE_NAK4 = 165,

            MIFARE_NAK5 = 166,

            MIFARE_NAK6 = 167,

            MIFARE_NAK7 = 168,

            OK_CHAINING_ACTIVE_DUOX = 169,
        }

        public enum FileType : int
        {
            CERTIFICATE = 0,

            CRL = 1,
        }

        public enum HcMode : byte
        {
            AV3 = 3,

            AV4 = 3,
        }

        public enum HostMode : byte
        {
            PLAIN = 0,

            MAC = 1,

            FULL = 2,
        }

        /// <summary>
        /// The numbers are selector codes and do not scale with the speed; SPEED_1_MHZ is 5 and
        /// SPEED_FREE_RUN is 15.
        /// </summary>
        public enum I2CClock : int
        {
            SPEED_0_5_MHZ = 4,

            SPEED_1_MHZ = 5,

            SPEED_2_MHZ = 6,

            SPEED_3_MHZ = 7,

            SPEED_4_MHZ = 8,

            SPEED_6_MHZ = 9,

            SPEED_8_MHZ = 10,

            SPEED_12_MHZ = 11,

            SPEED_16_MHZ = 12,

            SPEED_FREE_RUN = 15,
        }

        /// <summary>
        /// ISO7816 and ISO_AUTHENTICATION are bits 6 and 7, and NATIVE is the zero default.
        /// </summary>
        public enum ISOMode : int
        {
            NATIVE = 0,

            ISO7816 = 64,

            ISO_AUTHENTICATION = 128,
        }

        /// <summary>
        /// INCLUDE is bit 7 alone, which leaves bits 0–6 free when it is OR-ed with other option
        /// bits. Length and Offset use the same two values.
        /// </summary>
        public enum IncludeLC : byte
        {
            EXCLUDE = 0,

            INCLUDE = 128,
        }

        /// <summary>
        /// Bits 7, 6 and 5; all three together give 128 + 64 + 32 = 224.
        /// </summary>
        public enum KUC_ProMas : byte
        {
            UPDATE_LIMIT = 128,

            UPDATE_KEY_NO_CKUC = 64,

            UPDATE_VCKUC = 32,
        }

        public enum KillAuth : byte
        {
            FULL = 0,

            PARTIAL = 1,
        }

        public enum LFI : byte
        {
            LAST_FRAME = 0,

            /// <summary>
            /// CHAINED_FRAME is not a single bit, so this value must be tested by equality rather
            /// than by masking.
            /// </summary>
            CHAINED_FRAME = 175,
        }

        public enum LRPUpdate : int
        {
            ONE = 0,

            TWO = 2,
        }

        public enum Length : byte
        {
            EXCLUDE = 0,

            INCLUDE = 128,
        }

        public enum LoadIV : byte
        {
            SET_IV = 0,

            SET_LRP_ENC_CTR = 1,
        }

        public enum LockUnlock : byte
        {
            UNLOCK = 0,

            LOCK_NO_KEY = 1,

            LOCK_KEY = 2,

            ACTIVATE_SAM = 3,

            UNLOCK_PL = 4,
        }

        public enum LogicalChannel : byte
        {
            LC0 = 0,

            LC1 = 1,

            LC2 = 2,

            LC3 = 3,
        }

        public enum MFD_AuthDiv : byte
        {
            OFF = 0,

            ON = 1,
        }

        /// <summary>
        /// The values sit in bits 3 and 4, so they do not collide with MFD_AuthDiv.ON, which is bit
        /// 0.
        /// </summary>
        public enum MFD_AuthDivMode : byte
        {
            AV1_DOUBLE_ENCRYPTION = 0,

            AV1_SINGLE_ENCRYPTION = 8,

            AV2 = 16,
        }

        public enum MFD_AuthKeySel : byte
        {
            KEY_ENTRY_NUMBER = 0,

            DESFIRE_KEY_NUMBER = 2,
        }

        public enum MFD_AuthMode : byte
        {
            EV2 = 0,

            LRP = 1,
        }

        public enum MFD_AuthSM : int
        {
            ALLOW = 0,

            SUPPRESS = 32,
        }

        /// <summary>
        /// EV2_NON_FIRST_AUTH (192) is EV2_FIRST_AUTH (128) with bit 6 added. A mask on 128 alone
        /// is therefore true for both EV2 members.
        /// </summary>
        public enum MFD_AuthType : byte
        {
            D40_EV1 = 0,

            EV2_FIRST_AUTH = 128,

            EV2_NON_FIRST_AUTH = 192,
        }

        public enum MFD_CKCmdType : int
        {
            CHANGE_KEY = 0,

            CHANGE_KEY_EV2 = 32,
        }

        public enum MFD_CKCryptoMode : int
        {
            DIFFERENT_KEY = 0,

            SAME_KEY = 1,
        }

        /// <summary>
        /// The enum holds two independent pairs, each with a zero default. SINGLE_ENCRYPTION |
        /// DIV_ON gives 16 + 4 = 20, and DOUBLE_ENCRYPTION with DIV_OFF gives 0. MFD_CKNewKey
        /// repeats the same values.
        /// </summary>
        public enum MFD_CKCurrKey : int
        {
            DOUBLE_ENCRYPTION = 0,

            SINGLE_ENCRYPTION = 16,

            DIV_OFF = 0,

            DIV_ON = 4,
        }

        public enum MFD_CKDivMethod : int
        {
            AV1 = 0,

            AV2 = 32,
        }

        public enum MFD_CKMasterUpdate : int
        {
            EXCLUDE_KEYTYPE = 0,

            INCLUDE_KEYTYPE = 16,
        }

        public enum MFD_CKNewKey : int
        {
            DOUBLE_ENCRYPTION = 0,

            SINGLE_ENCRYPTION = 16,

            DIV_OFF = 0,

            DIV_ON = 4,
        }

        public enum MFD_Chaining : int
        {
            DESFIRE_CHAINING = 0,

            ISO_CHAINING = 64,
        }

        public enum MFD_Offset : int
        {
            LEGACY_MODE = 0,

            EXTENDED_OFFSET = 128,
        }

        public enum MFD_TMDiv : byte
        {
            OFF = 0,

            ON = 1,
        }

        /// <summary>
        /// FULL (3) contains the MAC bit (1), so a test on bit 0 is true for both. Adding
        /// TMI_EXCLUSION_FILEMAP gives 3 | 64 = 67.
        /// </summary>
        public enum MFD_TMFileOption : byte
        {
            PLAIN = 0,

            MAC = 1,

            FULL = 3,

            TMI_EXCLUSION_FILEMAP = 64,
        }

        /// <summary>
        /// The key type sits in the low bits and the mode in bit 7, so AES256 with TSIG gives 3 |
        /// 128 = 131.
        /// </summary>
        public enum MFD_TMKeyOption : byte
        {
            KEYTYPE_AES128 = 2,

            KEYTYPE_AES256 = 3,

            MODE_TMAC = 0,

            MODE_TSIG = 128,
        }

        public enum MFP_AuthDiv : byte
        {
            DIVERSIFY_OFF = 0,

            DIVERSIFY_ON = 1,
        }

        public enum MFP_AuthMode : byte
        {
            AUTH_FIRST = 0,

            AUTH_NONFIRST = 2,
        }

        public enum MFP_AuthSLKDF : byte
        {
            SL1_NO_KDF = 0,

            SL3_KDF = 12,
        }

        /// <summary>
        /// This enum merges the values of MFP_AuthDiv, MFP_AuthMode and MFP_AuthSLKDF into one int.
        /// Their bits do not overlap: 12 is bits 2 and 3. DIVERSIFY_ON | NONFIRST_AUTH | SL3_KDF
        /// gives 1 + 2 + 12 = 15.
        /// </summary>
        public enum MFP_Authenticate : int
        {
            DIVERSIFY_OFF = 0,

            DIVERSIFY_ON = 1,

            FIRST_AUTH = 0,

            NONFIRST_AUTH = 2,

            SL1_NO_KDF = 0,

            SL3_KDF = 12,
        }

        public enum MFP_CWMode : byte
        {
            RETURN_PLAIN = 0,

            SKIP_PLAIN = 2,
        }

        public enum MFP_ChangeKeyDiv : byte
        {
            DIVERSIFY_OFF = 0,

            DIVERSIFY_ON = 2,
        }

        public enum MFP_MKeyDiv : ushort
        {
            DIV_OFF = 0,

            DIV_ON = 4,
        }

        public enum MFP_PDCAuth : byte
        {
            DIVERSIFICATION_OFF = 0,

            DERIVE_UPGRADE_KEY = 2,

            DIVERSIFY_YEAR_UPGRADE_KEY = 3,
        }

        public enum MFP_PayloadType : byte
        {
            COMMAND = 0,

            RESPONSE = 1,

            BOTH = 2,
        }

        public enum MFP_SKeyDiv : ushort
        {
            DIV_OFF = 0,

            DIV_ON = 2,
        }

        public enum MFP_SSBuffer : ushort
        {
            KEY_BLOCKS = 16,

            DIV_INPUT = 32,
        }

        public enum MFP_SSKeyDiv : ushort
        {
            DIV_OFF = 0,

            DIV_ON = 1,
        }

        /// <summary>
        /// Three on/off pairs on bits 0, 1 and 2, plus two buffer bits at 16 and 32. All three
        /// diversifications with key blocks give 1 | 2 | 4 | 16 = 23.
        /// </summary>
        public enum MFP_SectorSwitchAuth : ushort
        {
            SECTOR_SWITCH_DIV_OFF = 0,

            SECTOR_SWITCH_DIV_ON = 1,

            SECTOR_DIV_OFF = 0,

            SECTOR_DIV_ON = 2,

            MASTER_SECTOR_DIV_OFF = 0,

            MASTER_SECTOR_DIV_ON = 4,

            BUFFER_KEY_BLOCKS = 16,

            BUFFER_DIV_INPUT = 32,
        }

        public enum MFUL_Challenge : byte
        {
            GENERATE_INTERNAL = 0,

            USER_PROVIDED = 1,
        }

        /// <summary>
        /// DIV_ON and INCLUDE_LE are bits 0 and 1, so both together give 3.
        /// </summary>
        public enum MFUL_Option : byte
        {
            DIV_ON = 1,

            INCLUDE_LE = 2,
        }

        public enum MFUL_Write : byte
        {
            PLAIN = 0,

            ULTRALIGHT = 1,
        }

        /// <summary>
        /// These are consecutive codes, not flags. ENABLE_PRIVACY | DISABLE_PRIVACY would give 11,
        /// which is DESTROY, so the members must never be OR-ed.
        /// </summary>
        public enum Mam : byte
        {
            NONE = 0,

            DISABLE_PRIVACY_HF_RESET = 8,

            ENABLE_PRIVACY = 9,

            DISABLE_PRIVACY = 10,

            DESTROY = 11,
        }

        public enum Offset : byte
        {
            EXCLUDE = 0,

            INCLUDE = 128,
        }

        public enum OpMode : byte
        {
            NON_X = 0,

            X_RC523 = 1,

            X_RC663 = 2,
        }

        public enum PKI_ACK : int
        {
            DO_NOT_RECEIVE_ACK = 0,

            RECEIVE_ACK = 128,
        }

        /// <summary>
        /// INCLUDE_AEK is bit 1 and RECEIVE_AEK is bit 7, so both together give 130.
        /// </summary>
        public enum PKI_AEK : int
        {
            INCLUDE_AEK = 2,

            RECEIVE_AEK = 128,
        }

        public enum PKI_Div : int
        {
            OFF = 0,

            ON = 16,
        }

        public enum PKI_GenerationMode : int
        {
            RANDOM_E = 0,

            HOST_E = 1,
        }

        public enum PKI_HashAlgo : int
        {
            SHA_1 = 0,

            SHA_224 = 1,

            SHA_256 = 3,

            SHA_384 = 4,

            SHA_512 = 5,
        }

        public enum PKI_LFI : int
        {
            FIRST_FRAME = 128,
        }

        public enum PKI_UpdateMode : int
        {
            SETTINGS_VALUE = 0,

            SETTINGS_ONLY = 1,
        }

        /// <summary>
        /// Each member is one bit from 7 down to 0. UPDATE_KEY_VA | INCLUDE_VERSION gives 129, and
        /// all eight give 255.
        /// </summary>
        public enum ProMas : byte
        {
            UPDATE_KEY_VA = 128,

            UPDATE_KEY_VB = 64,

            UPDATE_KEY_VC = 32,

            UPDATE_DF_AID = 16,

            UPDATE_KEY_CEK = 8,

            UPDATE_REF_NO_KUC = 4,

            UPDATE_SET_EXTSET = 2,

            INCLUDE_VERSION = 1,
        }

        public enum ReaderIC : byte
        {
            RC512 = 1,

            RC523 = 2,

            RC663 = 3,
        }

        public enum SetConfiguration : byte
        {
            HISTORICAL_BYTES = 0,

            READER_IC_CONFIG = 1,

            I2C_CLOCK_SPEED = 2,

            FULL_ATR = 4,
        }

        public enum TMRI_IsoMode : byte
        {
            NATIVE = 0,

            ISO7816_4 = 64,
        }

        public enum TMRI_State : byte
        {
            PLUS = 0,

            DESFIRE = 1,
        }

        public enum Tam : byte
        {
            GET_RND = 0,

            PROCESS_TRESPONE = 1,
        }

        public enum TruncationMode : byte
        {
            STANDARD = 0,

            MFP = 128,
        }

        /// <summary>
        /// Three pairs on bits 0, 1 and 2, each with a zero default. DIVERSIFICATION_ON |
        /// RANDOM_PROCESSING | WRAPPED_FORMAT gives 7.
        /// </summary>
        public enum VCA_ProximityCheck : byte
        {
            DIVERSIFICATION_ON = 1,

            NORMAL_PROCESSING = 0,

            RANDOM_PROCESSING = 2,

            NATIVE_FORMAT = 0,

            WRAPPED_FORMAT = 4,
        }

        /// <summary>
        /// MAC_KEY_DIV_INPUT_VCUID (6) equals MAC_KEY_DIV_INPUT (2) | MAC_KEY_DIV_VCUID (4).
        /// VARIANT_PART2 is bit 3, so 6 | 8 gives 14.
        /// </summary>
        public enum VCA_Select : byte
        {
            DEFAULT = 0,

            ENC_KEY_DIV_INPUT = 1,

            MAC_KEY_DIV_INPUT = 2,

            MAC_KEY_DIV_VCUID = 4,

            MAC_KEY_DIV_INPUT_VCUID = 6,

            VARIANT_PART1 = 0,

            VARIANT_PART2 = 8,
        }
    }
}
