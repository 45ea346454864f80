namespace BraviNor.Hal
{
    using System;
    using System.Runtime.InteropServices;

    #pragma warning disable 1591    // Disable warning missing xml for public member

    public partial class SamAV3 : Generic
    {    

        /*! Parameter structure of the SAM HAL component */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Field order, widths and Pack = 1 must match the native parameter structure exactly,
            /// because the native code reads every field at a fixed byte offset; inserting,
            /// removing or resizing any field shifts all later offsets.
            /// </summary>
            public UInt16 wId;
            public IntPtr pBalDataParams;
            public IntPtr pReaderHalDataParams;
            public IntPtr pKeyStoreDataParams;
            public IntPtr pENCCryptoDataParams;
            public IntPtr pMACCryptoDataParams;
            public IntPtr pCryptoRngDataParams;
            public IntPtr pPLUpload_ENCCryptoDataParams;
            public IntPtr pPLUpload_MACCryptoDataParams;
            public UInt32 Cmd_Ctr;
            public byte bHostMode;
            public byte bAuthType;
            public byte bKeyNo;
            /// <summary>
            /// Each pending buffer holds at most 16 bytes, and its companion length byte records
            /// how many of those bytes are valid.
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
            /// Seven bytes are reserved for the UID, so a shorter UID leaves the trailing bytes
            /// unused.
            /// </summary>
            public fixed byte bUid[7];
            public byte bMasterKeyCmacMode;
            public byte bOpMode;
            public byte bLogicalChannel;
            /// <summary>
            /// The transmit and receive pointers refer to memory the native side writes through, so
            /// whatever they point at must stay pinned for as long as this structure is in use.
            /// </summary>
            public IntPtr pTxBuffer;
            public UInt16 wTxBufSize;
            public UInt16 wTxBufLen;
            public UInt16 wTxBufLen_Cmd;
            public IntPtr pRxBuffer;
            public UInt16 wRxBufSize;
            public UInt16 wRxBufLen;
            public UInt16 wRxBufStartPos;
            public UInt16 wTxBufStartPos;
            /// <summary>
            /// Fifteen 16-bit entries take 30 bytes inline; changing the count moves every field
            /// that follows.
            /// </summary>
            public fixed UInt16 wCfgShadow[15];
            public byte bCardType;
            public byte bTimeoutUnit;
            public UInt16 wFieldOffTime;
            public UInt16 wFieldRecoveryTime;
            public UInt16 wAdditionalInfo;
            public UInt16 wTimingMode;
            public UInt32 dwTimingUs;
            public byte bMifareCryptoDisabled;
            public byte bRfResetAfterTo;
            public byte bDisableNonXCfgMapping;
            public UInt16 wFdtPc;
            public IntPtr pPLUploadBuff;
            public UInt16 wPLUploadBuffLen;
            /// <summary>
            /// Thirty-two bytes are kept inline for the session MAC.
            /// </summary>
            public fixed byte aPLUploadSessMAC0[32];
            public byte bPLUploadKeyType;
        }

        /*! Command Codes (p1 in MIFARE Plus Change Key) */
        public enum ChangeKeyMfp_Cmd : byte
        {
            /// <summary>
            /// Only the first member has an explicit value, so the next one is 0xA1.
            /// </summary>
            writeEnc   = 0xA0,      /*!< Command Code For Writing to Key */
            writeEncWithRespMAC     /*!< Command Code For Writing to Key with MAC protected response */
        }
        /*! Option Byte For phhalHwSamAV3_Cmd_AuthenticateMfp() */
        public enum MFP_Authenticate : byte
        {
            /// <summary>
            /// DIVERSIFY_OFF and FIRST_AUTH are both zero, and NONFIRST_AUTH is 0x02, so first
            /// versus non-first authentication is carried by bit 1 while diversification uses bit
            /// 0.
            /// </summary>
            DIVERSIFY_OFF = (0x00 << 1), /*!< The key will not be diversified. */
            DIVERSIFY_ON = 0x01, /*!< The key will be diversified with the UID. */
            NONFIRST_AUTH = (0x01 << 1), /*!< Said authentication is not the first authentication. */
            FIRST_AUTH = (0x00 << 1), /*!< Said authentication is the first authentication for this application. KdfInputLength and KdfInput may not be emtpy. */
            /// <summary>
            /// SL3_KDF is 0x0C, so the KDF selection uses bits 2 and 3; SL1_NO_KDF leaves both
            /// clear.
            /// </summary>
            SL1_NO_KDF   = (0x00 << 2), /*!< The authentication is not used as basis for the KDF feature. KdfInputLength shall be set to 0. */
            SL3_KDF      = (0x03 << 2) /*!< The authentication is used as basis for the KDF feature. KdfInput and KdfInputLength may be used.	 */
        }

        /// <summary>
        /// Wraps an option byte so single bits can be read and set by name. The implicit
        /// conversions allow a byte to be passed wherever this type is expected and back again.
        /// </summary>
        public class AuthenticateMifare_Option // Option of Mifare authenticate command eg DIV mode
        {
            int Option ;
            public static implicit operator AuthenticateMifare_Option(byte Option)
            { AuthenticateMifare_Option c = new AuthenticateMifare_Option(); c.Option = Option; return c; }
            /// <summary>
            /// Only the low 8 bits survive the cast back to byte, so all flags must lie within bits
            /// 0 to 7.
            /// </summary>
            public static implicit operator byte(AuthenticateMifare_Option Option)
            { return (byte)Option.Option; }

            public bool useKeyDiversification
            {
                get
                {
                    if((Option & 0x01) != 0) return true; else return false;
                }
                set
                {
                    // Clearing uses ~0x01, so only bit 0 changes and every other bit already in
                    // the option is kept.
                    if(value == true)Option |= 0x01; else Option &= ~0x01;
                }
            }
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_DumpSecretKey() etc */
        public enum DumpMode : byte
        {
            /// <summary>
            /// Both OFF values and PLAIN are zero; a value with no flags set therefore means no
            /// diversification and a plaintext key.
            /// </summary>
            DIVERSIFICATION_OFF = (0x00 << 1), /*!< Key diversification will be disabled. */
            DIVERSIFICATION_ON = (0x01 << 1), /*!< Key diversification will be activated. */
            PLAIN = (0x00 << 2), /*!< The key will be returned as plaintext. */
            /// <summary>
            /// ENCIPHERED sits in bit 0 and DIVERSIFICATION_ON in bit 1, so the two can be ORed
            /// together, for example 0x01 | 0x02 = 0x03.
            /// </summary>
            ENCIPHERED = 0x01, /*!< The key will be returned enciphered. */
        }


        /*! Option Byte For phhalHwSamAV3_Cmd_EncipherKeyEntry() */
        public enum EncipherKeyEntry : byte
        {
            DIV_OFF = (0x00 << 1), /*!< Key Diversification Inactive. The specified key is enciphered and encoded as specified by the other parameters. */
            DIV_ON = 0x01, /*!< Key diversification is active for the specified key. The key is diversified, enciphered and encoded usind the parameters given. */
            SAM_UID_OFF = (0x00 << 2), /*!< The SAM UID is not included in the diversification. */
            /// <summary>
            /// SAM_UID_ON is 0x02 and DIV_ON is 0x01; combining them gives 0x03.
            /// </summary>
            SAM_UID_ON = (0x01 << 1) /*!< The SAM UID is included in the diversification. */
        }


        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_Configuration : byte
        {
            CHANGE_KEY = 0x00, // 0 On page "Configuration for DESFire Changekey data";
            /// <summary>
            /// The flags of these DF_ enums occupy separate bits and are meant to be ORed into a
            /// single configuration byte. Members equal to zero only mark that the matching bit
            /// stays clear.
            /// </summary>
            CHANGE_KEY_EV2 = (0x01<<5), // 1 On page "Configuration for DESFire EV2 Changekey data";
            INCLUDE_KEYTYPE = (0x01<<4), // 0 On page "Configuration for DESFire Changekey data";
            EXCLUDE_KEYTYPE = 0x00 // 0 On page "Configuration for DESFire EV2 Changekey data";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_KeyDerInfo : byte
        {
            NO_KDF = (0x01<<5), // 0 On page "Configuration for DESFire Key derivation information";
            ENABLED = 0x00 // 0 On page "Configuration for DESFire EV2 Key derivation information";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_AuthMode : byte
        {
            EV2 = 0x00, // 0 On page "Configuration AV1vsAV2 DESFire Mode";
            LRP = 0x01 // 1 On page "Configuration AV1vsAV2 DESFire Mode";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_AuthType : byte
        {
            D40_EV1 = 0x00, // 0 On page "Configuration AuthType DESFire Mode";
            /// <summary>
            /// EV2_FIRST_AUTH is 0x80 and EV2_NON_FIRST_AUTH is 0xC0, so non-first authentication
            /// sets bit 6 on top of bit 7.
            /// </summary>
            EV2_FIRST_AUTH = (0x01<<7), // 1 On page "Configuration AuthType DESFire Mode";
            EV2_NON_FIRST_AUTH = (0x03<<6) // 3 On page "Configuration AuthType DESFire Mode, Non-first authentication active";
        }


        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_ISOMode : byte
        {
            NATIVE = 0x00, // 0 On page "Configuration ISO Flag DESFire Mode";
            ISO7816_4 = (0x01<<6), // 1 On page "Configuration ISO Flag DESFire Mode";
            /// <summary>
            /// ISO7816_4 is 0x40 and ISO_AUTHENTICATION is 0x80, so the two use separate bits.
            /// </summary>
            ISO_AUTHENTICATION = (0x01<<7) // 2 On page "Configuration ISO Flag DESFire Mode, AF replaced with checksum";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_Diversification : byte
        {
            DIVERSIFICATION_OFF = 0x00, // 0 On page "Key number & Diversification Flag Diversification off, DESFire Mode";
            DIVERSIFICATION_ON = 0x01 // 1 On page "Key number & Diversification Flag Diversification on, DESFire Mode";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_KeySel : byte
        {
            KEY_ENTRY_NUMBER = 0x00, // 0 On page "Key number & Diversification Flag DESFire Mode";
            DESFIRE_NUMBER_KEY_NUMBER = (0x01<<1) // 1 On page "Key number & Diversification Flag DESFire Mode";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_KeyDivMode : byte
        {
            AV1 = 0x00, // 0 On page "Configuration Custom EV2 Diversification AV1 Mode";
            AV2 = (0x01<<4), // 1 On page "Configuration Custom EV2 Diversification AV2 Mode";
            /// <summary>
            /// RFU is 0x18, which covers both AV2 (0x10) and AV1_SINGLE_ENCRYPTION (0x08); a value
            /// with both bits set cannot be told apart from RFU.
            /// </summary>
            RFU = (0x03<<3), // 3 On page "Configuration Custom EV2 Diversification RFU";
            AV1_SINGLE_ENCRYPTION = (0x01<<3), // 1 if <<DF_KeyDivMode RFU = 0X03>> On page "Configuration Custom EV2 Diversification AV1 Mode";
            AV1_DOUBLE_ENCRYPTION = 0x00 // 0 if <<DF_KeyDivMode RFU = 0X03>> On page "Configuration Custom EV2 Diversification AV1 Mode";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_KeyCompMthod : byte
        {
            DIV_METHOD_AV1 = 0x00, // 0 On page "Key Number & Key Component Method";
            DIV_METHOD_AV2 = (0x01<<5), // 1 On page "Key Number & Key Component Method";
            /// <summary>
            /// Many members here are zero and therefore equal to each other. Casting the number
            /// zero back to this enum gives whichever name comes first, so the zero value has no
            /// single meaningful name.
            /// </summary>
            NEW_KEY_DOUBLE_ENCRYPTION = 0x00, // 0 On page "Key Number & Key Component Method, DIV_METHOD_AV2Used";
            NEW_KEY_SINGLE_ENCRYPTION = (0x01<<3), // 1 On page "Key Number & Key Component Method, DIV_METHOD_AV2Used";
            CURRENT_KEY_OFF = 0x00, // 0 On page "Key Number & Key Component Method, DIV_METHOD_AV2Used";
            CURRENT_KEY_ON = (0x01<<2), // 1 On page "Key Number & Key Component Method, DIV_METHOD_AV2Used";
            CURRENT_KEY_DOUBLE_ENCRYPTION = 0x00, // 0 On page "Key Number & Key Component Method, (DIV_METHOD_AV2Used and Current_Key=1)";
            CURRENT_KEY_SINGLE_ENCRYPTION = (0x01<<4), // 1 On page "Key Number & Key Component Method, (DIV_METHOD_AV2Used and Current_Key=1)";
            NEW_KEY_OFF = 0x00, // 0 On page "Key Number & Key Component Method";
            NEW_KEY_ON = (0x01<<1), // 1 On page "Key Number & Key Component Method";
            DIFFERENT_KEY = 0x00, // 0 On page "Key Number & Key Component Method";
            SAME_KEY = 0x01 // 1 On page "Key Number & Key Component Method";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_CryptoConfig : byte
        {
            DESFIRE_CHAINING = 0x00, // 0 On page "DESFire Crypto Configuration, Desfire Native Chaining";
            ISO_CHAINING = (0x01<<6), // 1 On page "DESFire Crypto Configuration, Desfire ISO Chaining";
            LEGACY_MODE = 0x00, // 0 On page "DESFire Crypto Configuration, Desfire Offset Mode";
            EXTENDED_OFFSET = (0x01<<7), // 1 On page "DESFire Crypto Configuration";
            COMM_MODE_PLAIN = 0x00, // 0 On page "DESFire Crypto Configuration , Desfire Communication Mode Plain";
            COMM_MODE_MAC = (0x01<<4), // 1 On page "DESFire Crypto Configuration ,Desfire Communication Mode MAC";
            /// <summary>
            /// COMM_MODE_FULL is 0x30 and already includes the COMM_MODE_MAC bit 0x10, so the mode
            /// must be tested as a two-bit field and not as separate flags.
            /// </summary>
            COMM_MODE_FULL = (0x03<<4) // 3 On page "DESFire Crypto Configuration ,Desfire Communication Mode Full";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_SecureMessaging : byte
        {
            SUPPRESS = (0x01<<5), // 1 On page "Configuration Desfire Secure Messaging, Desfire Secure Messaging suppressed";
            ALLOW = 0x00 // 0 On page "Configuration Desfire Secure Messaging, Desfire Secure Messaging allowed";
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_TMKeyOption : byte
        {
            AES = 0x02
        }

        /*! Configuration Options For phhalHwSamAV3_Cmd_GenerateConfigurationChangeAuthData() etc */
        public enum DF_FileOption : byte
        {
            PLAIN = 0x00, // 0 On page "File Option flag";
            MAC = 0x01, // 1 On page "File Option flag";
            FULL = 0x03 // 3 On page "File Option flag";
        }

        /*! Option For phhalHwSamAV3_Cmd_GenMacCryptoAlgo() etc */
        public enum MFULOption : byte
        {
            ULC_AUTHENTICATE_DIV_OFF = (0x00 << 1), /*!< Key diversification disabled. */
            ULC_AUTHENTICATE_DIV_ON = 0x01, /*!< Key derivation enabled. */
            ULC_AUTHENTICATE_EXCLUDE_LE = (0x00 << 2), /*!< Do not append the "Le" field in the APDU data layer. */
            /// <summary>
            /// INCLUDE_LE is 0x02 and DIV_ON is 0x01; with both set the option byte is 0x03.
            /// </summary>
            ULC_AUTHENTICATE_INCLUDE_LE = (0x01 << 1) /*!< Append the "Le" field in the APDU data layer. */
        }

        /*! Option For phhalHwSamAV3_Cmd_CpMIFARELicense */
        public enum MFCLicMAC : byte
        {
            DIV_OFF = (0x00 << 1), /*!< Key diversification disabled. */
            DIV_ON = 0x01 /*!< Key diversification enabled. */
        }

        /*! Option For phhalHwSamAV3_Cmd_MIFARE_Encrypt() etc */
        public enum MFC_Authenticate : byte
        {
            DIV_OFF = (0x00 << 1), /*!< Key diversification disabled. */
            DIV_ON = 0x01 /*!< Key diversification enabled. */
        }

        /*! Option For phhalHwSamAV3_Cmd_ISOSetKeyDiversificationInput() etc */
        public enum MFC_CmdSetting : byte
        {
            AUTH_RW_CMD_SET_DIV_OFF = (0x00 << 1), /*!< Key diversification disabled. */
            AUTH_RW_CMD_SET_DIV_ON = (0x01 << 1), /*!< Key diversification enabled. */
            AUTH_RW_KEY_INFO_AVAILABLE = 0x00, /*!< Key Info is not overruled.. */
            AUTH_RW_KEY_INFO_NOT_AVAILABLE = 0x01, /*!< Key Info of the key entry is overruled.. */
        }

        /*! Option For phhalHwSamAV3_Cmd_ChangeKeyMIFARE */
        public enum MFC_ChangeKey : byte
        {
            CHANGE_KEY_MIFARE_DIV_OFF = (0x00 << 1), /*!< Key diversification is disabled. */
            /// <summary>
            /// The diversification flags for key A and key B are separate bits, 0x02 and 0x04, so
            /// both keys can be diversified with 0x06. ENCRYPT uses bit 0.
            /// </summary>
            CHANGE_KEY_MIFARE_DIV_A_ON = (0x01 << 1), /*!< Key A is diversified. */
            CHANGE_KEY_MIFARE_DIV_B_ON = (0x02 << 1), /*!< Key B is diversified. */
            CHANGE_KEY_MIFARE_PLAIN = 0x00, /*!< Old and new key are transmitted plain. */
            CHANGE_KEY_MIFARE_ENCRYPT = 0x01 /*!< Old and new key are transmitted encrypted. */
        }

        /*! Option For phhalHwSamAV3_Cmd_MIFARE_Encrypt() etc */
        public enum MFC_OpMode : byte
        {
            WRITE_CLASSIC = 0x00, /*!< 8 byte data written.. */
            WRITE_ULTRALIGHT = 0x01 /*!< 6 byte data written.. */
        }

        /*! Option For phhalHwSamAV3_Cmd_ISOSetKeyDiversificationInput() etc */
        public enum MFC_TMData : byte
        {
            RETURNED = (0x01 << 7), /*!< Truncated MAC will be returned. */
            NOT_RETURNED = (0x00 << 7) /*!< Truncated will NOT be returned. */
        }

        /*! Option Byte For phhalHwSamAV3_Cmd_MIFARE_Exchange() */
        public enum LFI : byte
        {
            /// <summary>
            /// 0xAF marks that more frames follow, and 0x00 marks the final frame.
            /// </summary>
            CHAINED_FRAME = 0xAF, /*!< First length to subsequent frame  */
            LAST_FRAME = 0x00     /*!< Last frame in chain */
        }

        /*! Option For phhalHwSamAV3_Cmd_ProductionMAS() */
        public enum ProMas : byte
        {
            /// <summary>
            /// The first group uses one byte, from 0x80 down to 0x01. UPDATE_LIMIT,
            /// UPDATE_KEY_NO_CKUC and UPDATE_VCKUC reuse the values 0x80, 0x40 and 0x20, so each
            /// value carries two names and only context tells them apart.
            /// </summary>
            UPDATE_KEY_VA = 0x80, /*!< Updated key type is VA. */
            UPDATE_KEY_VB = 0x40, /*!< Updated key type is VB. */
            UPDATE_KEY_VC = 0x20, /*!< Updated key type is VC. */
            UPDATE_DF_AID = 0x10, /*!< Updates the DFAID. */
            UPDATE_KEY_CEK = 0x08, /*!< Updates CEK. */
            UPDATE_REF_NO_KUC = 0x04, /*!< Updates REFNO and KUC. */
            UPDATE_SET_EXTSET = 0x02, /*!< Updates the SET and EXTSET fields. */
            INCLUDE_VERSION = 0x01, /*!< Version and Protection are updated as well. */
            UPDATE_LIMIT = 0x80, /*!< Updated key type is LIMIT. */
            UPDATE_KEY_NO_CKUC = 0x40, /*!< Updates the CKUC. */
            UPDATE_VCKUC = 0x20 /*!< Updates the VCKUC. */
        }


        /*! Option For phhalHwSamAV3_Cmd_MIFARE_Exchange etc */
        public enum MFP_CombinedRead : byte
        {
            /// <summary>
            /// COMMAND is zero whatever it is shifted by; RESPONSE is 0x01 and BOTH is 0x02.
            /// </summary>
            COMMAND = (0x00 << 4), /*!< The data passed to this function holds the command block */
            RESPONSE = (0x01 << 0), /*!< The data passed to this function holds the response block */
            BOTH = (0x02 << 0) /*!< The data passed to this function holds command and response block */
        }


        /*! Option For phhalHwSamAV3_Cmd_MIFARE_Exchange etc */
        public enum MFP_CombinedWrite : byte
        {
            COMMAND = (0x00 << 4), /*!< The data passed to this function holds the command block */
            RESPONSE = (0x01 << 0), /*!< The data passed to this function holds the response block */
            RETURN_PLAIN = (0x00 << 5), /*!< The response contains the plain data (command or response block). */
            /// <summary>
            /// SKIP_PLAIN is 0x02 and RETURN_PLAIN is zero, so bit 1 chooses between them.
            /// </summary>
            SKIP_PLAIN = (0x01 << 1) /*!< The response contains only the response block.	 */
        }

        /*! Option For phhalHwSamAV3_Cmd_MifareCaSetSwitchBlock() */
        public enum MFP_SectorSwitchAuth : ushort
        {
            SECTOR_SWITCH_DIV_OFF = (0x00 << 0), /*!< Overall Diversification is disabled */
            SECTOR_SWITCH_DIV_ON  = (0x01 << 0), /*!< Overall Diversification is enabled */
            SECTOR_DIV_OFF = (0x00 << 1), /*!< Diversification of Sector Key is disabled */
            SECTOR_DIV_ON = (0x01 << 1), /*!< Diversification of Sector Key is enabled */
            MASTER_SECTOR_DIV_OFF= (0x00 << 2), /*!< Diversification of Master Sector Key is disabled */
            MASTER_SECTOR_DIV_ON = (0x01 << 2), /*!< Diversification of Master Sector Key is enabled */
            /// <summary>
            /// BUFFER_KEY_BLOCKS is 0x10 and BUFFER_DIV_INPUT is 0x20, above the three
            /// diversification bits 0x01, 0x02 and 0x04.
            /// </summary>
            BUFFER_KEY_BLOCKS = (0x01 << 4), /*!< Overall Diversification is enabled */
            BUFFER_DIV_INPUT = (0x01 << 5) /*!< Diversification of Sector Key is enabled */
        }

        /*! Option For phhalHwSamAV3_Cmd_MFPRev20DisableCrypto() etc */
        public enum DisableCrypto : ushort
        {
            NO_CHANGE = (0x00 << 0),
            /// <summary>
            /// The flags occupy bits 11 to 15 of a 16-bit value, for example DES_PICC_CHANGE_KEY is
            /// 0x0800 and MAC_GENERATION is 0x8000.
            /// </summary>
            DES_PICC_CHANGE_KEY = (0x01 << 11),
            DECRYPTION = (0x01 << 12),
            ENCRYPTION = (0x01 << 13),
            MAC_VERIFICATION = (0x01 << 14),
            MAC_GENERATION = (0x01 << 15)
        }

        public enum TMData : ushort
        {
            RETURNED = (0x01 << 7),
            NOT_RETURNED = (0x00 << 7)
        }

        /*! Option For phhalHwSamAV3_Cmd_MFPRev20MAC() etc */
        public enum TruncationMode : byte
        {
            STANDARD = (0x00 << 7), /*!< Standard truncation used. */
            MFP = (0x01 << 7) /*!< MFP2 Rev 2.0 truncation used. */
        }

        /*! Option For phhalHwSamAV3_Cmd_MFPRev20MAC() etc */
        public enum Length : byte
        {
            INCLUDE = (0x01 << 7), /*!< Length field is included. */
            EXCLUDE = (0x00 << 7) /*!< Length field is excluded. */
        }

        /*! Option For phhalHwSamAV3_Cmd_MFPRev20MAC() etc */
        public enum Offset : byte
        {
            INCLUDE = (0x01 << 7), /*!< Offset field is included. */
            EXCLUDE = (0x00 << 7) /*!< Ooffset field is excluded. */
        }

        /*! Available Configurations For phhalHwSamAV3_Cmd_Config() */
        public enum Config : int
        {
            /// <summary>
            /// These two values lie above every byte-sized configuration id and are handled by this
            /// component. The values accepted for each are listed under it.
            /// </summary>
            HOSTMODE = 0xE000,  /*!< Set the host authentication mode. */
                /*
                    Valid Values:
                     0: Plain mode,
                     1: MAC mode 
                     2: Crypto Mode
                */
            DISABLE_NONX_CFG_MAPPING = 0xE001,
                /*
                    Valid Values:
                        0: Nomal mode
                        1: Disable parameter mapping to standard X command set.
                */
            COMMUNICATION_TYPE = 96,  /*!< Set the communication interface */
            /// <summary>
            /// The I2C settings apply only when the communication interface selected through
            /// COMMUNICATION_TYPE is I2C.
            /// </summary>
            I2C_SLAVE_ADDRESS  = 97,  /*!< set the I2C slave address */
            I2C_BITRATE        = 98,  /*!< set the I2C baudrate */
            I2C_TIMEOUT_MS     = 99   /*!< set I2C timeout [ms] */
        }

        /*! Mode Indicator For phhalHwSamAV3_Cmd_LRPModifyUpdate() */
        public enum ModeIndicator : byte
        {
            SET_IV = 0x00, // 0 On page "ModeIndicator Cmd.LRP. Reset IV=0h";
            SET_LRP_ENC_CTR = (0x01<<0) // 1 On page "ModeIndicator Cmd.LRP. Reset IV=0h";
        }
        public enum LRPUpdate : int
        {
            RFU = 0, // 0 On page "ModeIndicator Cmd.LRP. Reset IV=0h";
            /// <summary>
            /// RFU and ONE share the value 0, so a value of 0 cannot say which of them was
            /// intended.
            /// </summary>
            ONE = 0,
            TWO = (0x01<<1) // 1 On page "ModeIndicator Cmd.LRP. Reset IV=0h";
        }

        public enum DesOption : byte
        {
            ISO_CRC32 = 2, // On page "Option";
            ISO_CRC16 = 1, // On page "Option";
            DESFIRE4 = 0 // On page "Option";
        }

        public enum PDC_Auth : byte
        {
            DERIVE_UPGRADE_KEY = (0x01<<1), // On page "Option";
            DIVERSIFICATION_RFU = 0x01, // On page "Option";
            DIVERSIFICATION_OFF = 0x00, // On page "Option";
            /// <summary>
            /// This combines DERIVE_UPGRADE_KEY with bit 0 to give 0x03.
            /// </summary>
            DIVERSIFY_YEAR_UPGRADE_KEY = (0x01<<1) | 0x01
        }

        /*! Option For phhalHwSamAV3_Cmd_EditPcr() */
        public enum KillAuth : byte
        {
            /// <summary>
            /// FULL is zero and PARTIAL is 0x01.
            /// </summary>
            FULL = (0x00 << 4), /*!< Full Kill authentication. */
            PARTIAL = 0x01 /*!< Partial Kill authentication. */
        }

        public enum Mam : byte
        {
            NONE = 0, /*!< none */
            DISABLE_PRIVACY_HF_RESET = 8, /*!< DISABLE_PRIVACY_HF_RESET */
            ENABLE_PRIVACY = 9, /*!< ENABLE_PRIVACY */
            DISABLE_PRIVACY = 10, /*!< DISABLE_PRIVACY */
            DESTROY = 11 /*!< DESTROY */
        }

        /*! Option For phhalHwSamAV3_Cmd_ActivateIdle() */
        public enum ActivateIdle : byte
        {
            DEFAULT = 0x00,
            APPLY_ATQA = 0x01,   /*!< Only cards with ATQA as provided in ActivateIdleParams() are selected. */
            APPLY_SAK  = 0x02,   /*!< Only cards with SAK as provided in ActivateIdleParams() are selected. */
            APPLY_TIME = 0x04    /*!< Conventional time slot method parameters are used. */
        }
        /// <summary>
        /// Each filter is a separate bit: ATQA 0x01, SAK 0x02 and time 0x04; setting all three
        /// gives 0x07.
        /// </summary>
        public class ActivateIdle_Option // ActivateIdle option of SAM
        { 
            int Option ; 
            public static implicit operator ActivateIdle_Option(byte Option) 
            { ActivateIdle_Option c = new ActivateIdle_Option(); c.Option = Option; return c; } 
            public static implicit operator byte(ActivateIdle_Option Option) 
            { return (byte)Option.Option; } 

            public bool applyAtqaFilter
            {
                get
                {
                    if((Option & 0x01) != 0) return true; else return false;
                }
                set
                {
                    if(value == true)Option |= 0x01; else Option &= ~0x01;
                }
            }
            public bool applySakFilter
            {
                get
                {
                    if((Option & 0x02) != 0) return true; else return false;
                }
                set
                {
                    if(value == true)Option |= 0x02; else Option &= ~0x02;
                }
            }
            public bool applyTime
            {
                get
                {
                    if((Option & 0x04) != 0) return true; else return false;
                }
                set
                {
                    if(value == true)Option |= 0x04; else Option &= ~0x04;
                }
            }
        }
        public struct ActivateIdleParams
        {
            public byte[] Atqa;          /*!< ATQA of the card to be selected. */
            public byte Sak;             /*!< SAK of the card to be selected. */
            /// <summary>
            /// Only 4-byte and 7-byte UIDs are accepted.
            /// </summary>
            public byte[] Uid;           /*!< UID (4 Bytes known, 7 Bytes aborted, other lengths not accepted) of the card to be selected. */
        }

        /*! Option For phhalHwSamAV3_Cmd_DataParams_t::bLogicalChannel and phhalHwSamAV3_Cmd_LogicalChannelSelect() */
        public enum LogicalChannel : byte
        {
            LC0 = 0x00,   /*!< Select Logical Channel 0 on the SAM. */
            LC1 = 0x01,   /*!< Select Logical Channel 1 on the SAM. */
            LC2 = 0x02,   /*!< Select Logical Channel 2 on the SAM. */
            LC3 = 0x03    /*!< Select Logical Channel 3 on the SAM. */
        }

        public enum TMRI_IsoMode : byte
        {
            NATIVE = 0x00,   
            /// <summary>
            /// 0x40 is the same bit as DF_ISOMode.ISO7816_4.
            /// </summary>
            ISO7816_4 = 0x40
        }

        public enum PKI_HashAlgo : int
        {
            HASH_ALGORITHM_SHA_1 = 0x00,
            HASH_ALGORITHM_SHA_224 = 0x01,
            /// <summary>
            /// The value 0x02 is left out here; PKIOption lists it as HASH_ALGORITHM_SHA_RFU.
            /// </summary>
            HASH_ALGORITHM_SHA_256 = 0x03
        }

        public enum PKI_DecipherData : int
        {
            FIRST_FRAME = 0x80
        }

        /*! Option For phhalHwSamAV3_Cmd_ChangeKeyMifare() */
        public class ChangeKeyMifare_Option // ChangeKeyMifare option of SAM
        {
            int Option;
            public static implicit operator ChangeKeyMifare_Option(byte Option)
            { ChangeKeyMifare_Option c = new ChangeKeyMifare_Option(); c.Option = Option; return c; }
            public static implicit operator byte(ChangeKeyMifare_Option Option)
            { return (byte)Option.Option; }

            public bool retrieveKey
            {
                get
                {
                    if ((Option & 0x01) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) Option |= 0x01; else Option &= ~0x01;
                }
            }
            public bool diversifyKeyA
            {
                get
                {
                    if ((Option & 0x02) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) Option |= 0x02; else Option &= ~0x02;
                }
            }
            public bool diversifyKeyB
            {
                get
                {
                    if ((Option & 0x04) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) Option |= 0x04; else Option &= ~0x04;
                }
            }
            public bool retrieveEncrypted
            {
                get
                {
                    if ((Option & 0x08) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) Option |= 0x08; else Option &= ~0x08;
                }
            }
        }

        public partial class MfChangeKey_KeyCompMeth
        {
            public static implicit operator MfChangeKey_KeyCompMeth(byte option)
            { MfChangeKey_KeyCompMeth c = new MfChangeKey_KeyCompMeth(); c.option = option; return c; }
            public static implicit operator byte(MfChangeKey_KeyCompMeth option)
            { return (byte)option.option; }

            public bool diversifyKeyA
            {
                get
                {
                    if ((option & 0x02) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) option |= 0x02; else option &= ~0x02;
                }
            }
            public bool diversifyKeyB
            {
                get
                {
                    if ((option & 0x04) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) option |= 0x04; else option &= ~0x04;
                }
            }
        }

        /// <summary>
        /// Bit 0 forces the CID to be freed, which matches Deselect.FORCE_FREE_CID.
        /// </summary>
        public class Deselect_FreeCid // Deselect option of SAM
        {
            int Option;
            public static implicit operator Deselect_FreeCid(byte Option)
            { Deselect_FreeCid c = new Deselect_FreeCid(); c.Option = Option; return c; }
            public static implicit operator byte(Deselect_FreeCid Option)
            { return (byte)Option.Option; }

            public bool forceFreeing
            {
                get
                {
                    if ((Option & 0x01) != 0) return true; else return false;
                }
                set
                {
                    if (value == true) Option |= 0x01; else Option &= ~0x01;
                }
            }
        }

        public enum CmdCode : byte
        {
            REQA = 0x26,
            WUPA = 0x52
        }

        public enum CommMode : byte
        {
            PLAIN = 0x00,
            MAC = (0x01 << 4),
            FULL = (0x03 << 4)
        }

        public enum CustomExchangeBit : int
        {
            NO_ENCIPHERING_BIT = 0x10,
            NO_DECIPHERING_BIT = 0x20
        }

        public enum Deselect : byte
        {
            DO_NOT_FREE_CID = 0x00,
            FORCE_FREE_CID = 0x01
        }

        /*! Error codes of the SAM HAL component */
        public enum Error : byte
        {
            HW_EEPROM = 0x80,
            HW_RC5XX = 0x81,
            KEY_CREATE_FAILED = 0x82,
            KEY_REF_NO_INVALID = 0x83,
            KEY_KUC_NO_INVALID = 0x84,
            HW_EE_HIGH_VOLTAGE = 0x85,
            ISO7816_WRONG_LENGTH_LC = 0x86,
            INCOMPLETE_CHAINING = 0x87,
            INTEGRITY_ERROR = 0x88,
            KEY_INTEGRITY_ERROR = 0x89,
            COND_USE_NOT_SATISFIED = 0x8A,
            ISO7816_COMMAND_NOT_ALLOWED = 0x8B,
            ISO7816_WRONG_PARAMS_FOR_INS = 0x8C,
            KEY_VERSION_INVALID = 0x8D,
            HOST_PROTECTION = 0x8E,
            ISO7816_WRONG_P1P2 = 0x8F,
            ISO7816_WRONG_LE = 0x90,
            ISO7816_UNKNOWN_INS = 0x91,
            ISO7816_UNKNOWN_CLASS = 0x92,
            CRYPTO = 0x93,
            MIFARE_PLUS_CRYPTO = 0x94,
            MIFARE_PLUS_GEN = 0x95,
            ISO_UID_INCOMPLETE = 0x96,
            DESFIRE_GEN = 0x97,
            ISO_WRONG_BNR = 0x99,
            ISO_INVALID_FORMAT = 0x9A,
            ISO_INVALID_PARAMETER = 0x9B,
            MIFARE_GEN = 0x9C,
            MIFARE_NAK0 = 0x9D,
            MIFARE_NAK1 = 0x9E,
            MIFARE_NAK4 = 0x9F,
            MIFARE_NAK5 = 0xA0,
            /// <summary>
            /// OK_CHAINING_ACTIVE and OK_CHAINING_ACTIVE_EXT report that chaining is still in
            /// progress rather than that the command failed.
            /// </summary>
            OK_CHAINING_ACTIVE = 0xA3,
            INCOMPLETE_REFERENCE_DATA = 0xA4,
            SECURITY_STATUS_NOT_SATISFIED = 0xA5,
            SECURE_MESSAGING_NOT_SUPPORTED = 0xA6,
            COMMAND_CHAINING_NOT_SUPPORTED = 0xA7,
            INCORRECT_LENGTH = 0xA8,
            INCORRECT_SECURE_MESSAGING_DATA = 0xA9,
            FUNCTION_NOT_SUPPORTED = 0xAA,
            RECORD_NOT_FOUND = 0xAB,
            REFERENCED_DATA_NOT_FOUND = 0xAC,
            NO_PRECISE_DIAGNOSIS = 0xAD,
            PROGRAMMABLE_LOGIC = 0xAE,
            OK_CHAINING_ACTIVE_EXT = 0xAF
        }

        public enum HcMode : byte
        {
            AV2 = 0x02,
            AV3 = 0x03
        }

        public enum HostMode : byte
        {
            PLAIN = 0x00,
            MAC = 0x01,
            FULL = 0x02
        }

        public enum IncludeLC : byte
        {
            INCLUDE = 0x80
        }

        public enum KeyEntryFormat : byte
        {
            SAM_AV2 = 0x00,
            NEW = 0x01,
            /// <summary>
            /// RAM_KEY shares the value 0x00 with SAM_AV2.
            /// </summary>
            RAM_KEY = 0x00
        }

        public enum LockUnlock : byte
        {
            UNLOCK = 0x00,
            LOCK_NO_KEY = 0x01,
            LOCK_KEY = 0x02,
            ACTIVATE_SAM = 0x03,
            UNLOCK_PL = 0x04
        }

        public enum MFP_ChangeKey : byte
        {
            COMMAND = 0x00,
            RESPONSE = 0x01,
            DIVERSIFY_OFF = 0x00,
            DIVERSIFY_ON = (0x01 << 1)
        }

        public enum OpMode : byte
        {
            NON_X = 0x00,
            X_RC523 = 0x01,
            X_RC663 = 0x02
        }

        public enum PKIOption : byte
        {
            RANDOM_E = 0x00,
            HOST_E = 0x01,
            UPDATE_KEY_SETTINGS_VALUE = 0x00,
            UPDATE_KEY_SETTINGS_ONLY = 0x01,
            P1_AEK_EXCLUDE = 0x00,
            P1_AEK_INCLUDE = 0x02,
            P2_AEK_EXCLUDE = 0x00,
            P2_AEK_INCLUDE = 0x80,
            ACK_EXCLUDE = 0x00,
            ACK_INCLUDE = 0x80,
            HASH_ALGORITHM_SHA_1 = 0x00,
            HASH_ALGORITHM_SHA_224 = 0x01,
            HASH_ALGORITHM_SHA_256 = 0x03,
            HASH_ALGORITHM_SHA_RFU = 0x02,
            DIVERSIFICATION_OFF = 0x00,
            DIVERSIFICATION_ON = 0x10,
            FIRST = 0x04,
            UPDATE_CURVE_SETTINGS_VALUE = 0x00,
            UPDATE_CURVE_SETTINGS_ONLY = 0x01,
            LFI_LAST = 0x00,
            LFI_CHAINED = 0xAF,
            IMPORT_KEY_SETTINGS_VALUE = 0x00,
            IMPORT_KEY_SETTINGS_ONLY = 0x80,
            OFFLINE_ACK_RECEPTION_OFF = 0x00,
            OFFLINE_ACK_RECEPTION_ON = 0x01,
            EXPORT_KEY_SETTINGS_VALUE = 0x00,
            EXPORT_KEY_SETTINGS_ONLY = 0x80
        }

        public enum ReaderIC : byte
        {
            READER_IC_CONFIG_RC512 = 0x01,
            READER_IC_CONFIG_RC523 = 0x02,
            READER_IC_CONFIG_RC663 = 0x03
        }

        public enum SetConfiguration : byte
        {
            HISTORICAL_BYTES = 0x00,
            READER_IC_CONFIG = 0x01,
            I2C_CLOCK_SPEED = 0x02,
            EMV_CHANGE_KEYS = 0x03,
            FULL_ATR = 0x04
        }

        public enum State : byte
        {
            MFP = 0x00,
            DESFIRE = 0x01
        }

        public enum Tam : byte
        {
            GET_RND = 0x00,
            PROCESS_TRESPONE = 0x01
        }

        public enum VCA_ProximityCheck : byte
        {
            DIVERSIFICATION_OFF = 0x00,
            DIVERSIFICATION_ON = 0x01,
            NORMAL_PROCESSING = 0x00,
            RANDOM_PROCESSING = 0x02,
            NATIVE_FORMAT = 0x00,
            WRAPPED_FORMAT = 0x04
        }

        public enum VCA_Select : byte
        {
            DEFAULT = 0x00,
            ENC_KEY_DIV_OFF = 0x00,
            ENC_KEY_DIV_INPUT = 0x01,
            MAC_KEY_DIV_OFF = 0x00,
            MAC_KEY_DIV_INPUT = 0x02,
            MAC_KEY_DIV_VCUID = 0x04,
            MAC_KEY_DIV_INPUT_VCUID = 0x06,
            VARIANT_PART1 = 0x00,
            VARIANT_PART2 = 0x08
        }

    }
}
