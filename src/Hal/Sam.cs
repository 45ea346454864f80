/*
 * Declares the native entry points, in one external library, that drive a secure access module:
 * host and card authentication, key, file and PKI/ECC management, secure messaging, reader
 * register access, and ISO 14443 activation and exchange. Every import returns a 16-bit result.
 * All of them except 7816Exchange and UpdateLc, which take a raw IntPtr, receive the module
 * context as a DataParams_t passed by reference. The Init import takes the lower-layer contexts
 * (BAL, reader HAL, key store, crypto, random) plus addresses and sizes for the Tx, Rx, upload and
 * command buffers, which lines up with the GCHandle fields, the buffer-size constants and the
 * array of SHADOW_COUNT (15) DataParams_t entries. Most commands with variable-length output hand
 * back a native address and a length rather than a managed array, and many protocols are split
 * into numbered Part calls whose later parts mostly take data from the card as input.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor;

namespace BraviNor.Hal
{
    /// <summary>
    /// wrapper class for phhalHw_Sam_Cmd functionalities - SAM (Secure Access Module) commands.
    /// </summary>
    public partial class Sam : Generic
    {
        /// <summary>
        /// Maximum allowed buffer sizes. Tx buffer is 1 byte larger than what is provided by HAL WRAPPER.
        /// </summary>
        private const UInt16 MAX_BUFFER_SIZE = 261;

        /// <summary>
        /// receive time in milliseconds. Could be extended later.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 150;

        /// <summary>
        /// Defines the element count of key container and thus the maximum number of keys than could be stored at a time.
        /// </summary>
        public const int SHADOW_COUNT = 15;

        /// <summary>
        /// Defines the number of reserved bytes to prepend in the Tx buffer (needed for LPCD)
        /// </summary>
        public const int RESERVED_TX_BUFFER_LEN = 6;

        /// <summary>
        /// Defines the number of reserved bytes to prepend in the Rx buffer (needed for LPCD)
        /// </summary>
        public const int RESERVED_RX_BUFFER_LEN = 2;

        /// <summary>
        /// Defines the MIFARE Plus/DESfire MF3ICD40, EV1 P-CD Capabilities Size
        /// </summary>
        public const int MFP_AUTHENTICATE_PART2_CAPBILITIY_SIZE = 6;

        /// <summary>
        /// internal buffers for various DataParams attributes.
        /// </summary>
        Sam.DataParams_t[] m_DataParamsInt = new DataParams_t[SHADOW_COUNT];

        /// <summary>
        /// HAL buffer to be provided while HAL operations call.
        /// </summary>
        private byte[] m_bHalBuffer;

        /// <summary>
        /// Tx Buffer.
        /// </summary>
        Byte[] aCmdBuffer;

        /// <summary>
        /// Internal Tx buffer for sending data.
        /// </summary>
        GCHandle m_pTxBuffer;

        /// <summary>
        /// Internal Rx buffer for receiving data.
        /// </summary>
        GCHandle m_pRxBuffer;

        /// <summary>
        /// Internal buffer for the program upload.
        /// </summary>
        GCHandle m_pPLUploadBuffer;

        /// <summary>
        /// Internal command buffer.
        /// </summary>
        GCHandle m_CmdBuffer;

        /// <summary>
        /// Binds the context to its lower layers and buffers in a single call. wSizeOfDataParams
        /// lets the native side check the struct size, so it should be the marshalled size of
        /// DataParams_t. The buffer arguments are raw addresses, so any managed array behind them
        /// has to stay at a fixed address, for example through a pinned GCHandle, for as long as
        /// native code keeps them. The Tx and Rx sizes are UInt16, and MAX_BUFFER_SIZE (261) fits
        /// easily.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams, System.IntPtr pBalDataParams, System.IntPtr pReaderHalDataParams, System.IntPtr pKeyStoreDataParams, System.IntPtr pCryptoENCDataParams, System.IntPtr pCryptoMACDataParams, System.IntPtr pCryptoRngDataParams, System.IntPtr pPLUpload_CryptoENCDataParams, System.IntPtr pPLUpload_CryptoMACDataParams, Byte bOpMode, Byte bLogicalChannel, System.IntPtr pTxBuffer, UInt16 wTxBufSize, System.IntPtr pRxBuffer, UInt16 wRxBufSize, System.IntPtr pPLUploadBuf, System.IntPtr pCmdBuff, UInt16 wCmdBuffSize);

        /// <summary>
        /// Takes only the context, so whatever it detects can only come back through fields of the
        /// struct passed by reference.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_DetectMode(ref DataParams_t m_pDataParams);

        /// <summary>
        /// Unlike most imports, this one takes the context as an IntPtr. The caller therefore needs
        /// a fixed address for the struct instead of a ref to a managed copy. The response arrives
        /// as an address and length, so reading it means copying wRespLen bytes from that address,
        /// for example with Marshal.Copy.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_7816Exchange(IntPtr pDataParams, UInt16 wOption, Byte[] pData, UInt16 wDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// Also takes the context as a raw IntPtr, so the same fixed-address requirement as for
        /// 7816Exchange applies.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Utils_UpdateLc(System.IntPtr pDataParams);

        /// <summary>
        /// Reader key number and version are UInt16 while the module's own key numbers are single
        /// bytes. dwMaxChainBlocks is the only 32-bit argument here.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_LockUnlock(ref DataParams_t pDataParams, byte bLockType, UInt16 wRdKeyNo, UInt16 wRdKeyVer, byte bSamKeyNo, byte bSamKeyVer, byte bUnlockKeyNo, byte bUnlockKeyVer, UInt32 dwMaxChainBlocks);

        /// <summary>
        /// Same key argument widths as LockUnlock: UInt16 for the reader key and byte for the
        /// module key.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateHost(ref DataParams_t pDataParams, byte bHostMode, UInt16 wRdKeyNo, UInt16 wRdKeyV, byte bSamKeyNo, byte bSamKeyVer);

        /// <summary>
        /// The version is written into a caller-supplied array rather than a native address, so the
        /// array must be large enough beforehand. The length comes back as a byte, which caps the
        /// reported size at 255.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GetVersion(ref DataParams_t pDataParams, Byte[] pVersion, ref Byte pVersionLen);

        /// <summary>
        /// wProMas is 16 bits here, whereas ChangeKeyEntry passes its bProMas as a byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DisableCrypto(ref DataParams_t pDataParams, UInt16 wProMas);

        /// <summary>
        /// Diversification input is an array plus a byte length. A 16-byte input goes with
        /// bDivInputLen = 16, and anything over 255 bytes cannot be expressed.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ActivateOfflineKey(ref DataParams_t pDataParams, Byte bOption, Byte bKeyNo, Byte bKeyVer, Byte[] pDivInput, Byte bDivInputLen);

        /// <summary>
        /// The byte length limits the data to 255 bytes and must match the array actually passed.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_LoadInitVector(ref DataParams_t pDataParams, Byte bOption, Byte[] pData, Byte bDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_KillAuthentication(ref DataParams_t pDataParams, Byte bOption);

        /// <summary>
        /// No length argument accompanies pDF_Aid, so the array has to be exactly the size the
        /// command expects.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_SelectApplication(ref DataParams_t pDataParams, Byte[] pDF_Aid);

        /// <summary>
        /// bExpLen is the requested count, and pRnd is the destination array. Since byte[] is
        /// blittable and pinned during the call, native writes show up in it, so it needs at least
        /// bExpLen elements.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GetRandom(ref DataParams_t pDataParams, Byte bExpLen, Byte[] pRnd);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_Sleep(ref DataParams_t m_pDataParams);

        /// <summary>
        /// Option byte plus data array and byte length; data over 255 bytes cannot be described.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_SetConfiguration(ref DataParams_t m_pDataParams, Byte bOption, Byte[] pData, Byte bDataLen);

        /// <summary>
        /// Key entry data goes with a byte length, so a 64-byte entry passes bKeyDataLen = 64.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKeyEntry(ref DataParams_t pDataParams, Byte bKeyNo, Byte bProMas, Byte[] bKeyData, Byte bKeyDataLen);

        /// <summary>
        /// The offline variants add a change counter, a crypto blob with byte length, and a byte
        /// flag. The acknowledgement comes back only as address and length, so it must be copied
        /// out before another call can reuse the native buffer.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKeyEntryOffline(ref DataParams_t pDataParams, Byte bKeyNo, Byte bProMas, UInt16 wChangeCtr, Byte[] pOfflineCrypto, Byte bOfflineCryptoLen, Byte bEnableOfflineAck, ref IntPtr ppOfflineAck, ref UInt16 pOfflineAckLen);

        /// <summary>
        /// Same shape as ChangeKeyEntry but addressed by a KUC number instead of a key number.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKUCEntry(ref DataParams_t pDataParams, Byte bKucNo, Byte bProMas, Byte[] pKucData, Byte bKucDataLen);

        /// <summary>
        /// Offline form of ChangeKUCEntry, with the same counter, flag and address-plus-length
        /// acknowledgement as ChangeKeyEntryOffline.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKUCEntryOffline(ref DataParams_t pDataParams, Byte bKucNo, Byte bProMas, UInt16 wChangeCtr, Byte[] pOfflineCrypto, Byte bOfflineCryptoLen, Byte bEnableOfflineAck, ref IntPtr ppOfflineAck, ref UInt16 pOfflineAckLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DisableKeyEntry(ref DataParams_t pDataParams, Byte bKeyNo);

        /// <summary>
        /// Offline form of DisableKeyEntry; the acknowledgement is returned through the same
        /// address-and-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DisableKeyEntryOffline(ref DataParams_t pDataParams, Byte bKeyNo, UInt16 wChangeCtr, Byte[] pOfflineCrypto, Byte bOfflineCryptoLen, Byte bEnableOfflineAck, ref IntPtr ppOfflineAck, ref UInt16 pOfflineAckLen);

        /// <summary>
        /// The generated offline cryptogram is returned as a native address and UInt16 length,
        /// while the inputs use byte lengths.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_EncipherKeyEntry(ref DataParams_t pDataParams, Byte bPersoKeyNo, Byte bKeyNo, Byte bOption, UInt16 wPersoCtr, Byte[] pDivInput, Byte bDivInputLen, ref IntPtr ppOfflineCrypto, ref UInt16 pOfflineCryptoLen);

        /// <summary>
        /// bMode selects the entry format; the entry itself arrives as address and length and must
        /// be copied.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GetKeyEntry(ref DataParams_t pDataParams, Byte bKeyNo, Byte bMode, ref IntPtr ppKeyEntry, ref UInt16 pKeyEntryLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GetKUCEntry(ref DataParams_t pDataParams, Byte bKucNo, ref IntPtr ppKucEntry, ref UInt16 pKucEntryLen);

        /// <summary>
        /// The session key is returned through a native address and length, not into a caller
        /// array.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DumpSessionKey(ref DataParams_t pDataParams, Byte bDumpMode, ref IntPtr ppSessionKey, ref UInt16 pSessionKeyLen);

        /// <summary>
        /// Combines a crypto selector, key number and version, and optional diversification input;
        /// the secret key comes back as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DumpSecretKey(ref DataParams_t pDataParams, Byte bCrypto, Byte bKeyNo, Byte bKeyVer, Byte[] pDivInput, Byte bDivInputLen, ref IntPtr ppSecretKey, ref UInt16 pSecretKeyLen);

        /// <summary>
        /// Source and destination key numbers are bytes, and the derivation input has a byte
        /// length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DeriveKey(ref DataParams_t pDataParams, byte bSrcKeyNo, byte bSrcKeyVer, byte bDstKeyNo, Byte[] pDeriveIn, Byte bDeriveInLen);

        /// <summary>
        /// pFileSize is passed without a length, so its size is fixed by the command rather than by
        /// this signature.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CreateFile(ref DataParams_t pDataParams, byte bFileNo, byte bFileType, byte bKeyNoAEK_Read, byte bKeyVAEK_Read, byte bKeyNoAEK_Write, byte bKeyVAEK_Write, byte[] pFileSize, byte bCRLOptions, byte bCSNSize, byte bCSNSigKey);

        /// <summary>
        /// Offset and length are both byte arrays without lengths of their own. The read data is
        /// returned through ppResponse and pRespLen.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ReadFile(ref DataParams_t pDataParams, byte bOption, byte bFileNo, byte[] pOffset, byte[] pLength, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// pData has no length parameter of its own, so keep it consistent with the length carried
        /// in pLength. wCRLVer is 16 bits.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_WriteFile(ref DataParams_t pDataParams, byte bOption, byte bFileNo, UInt16 wCRLVer, Byte[] pOffset, Byte[] pData, Byte[] pLength);

        /// <summary>
        /// This is the only offline import whose crypto length is UInt32 (dwOfflineCryptoLen); the
        /// others use a byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_WriteFileOffline(ref DataParams_t pDataParams, byte bFileNo, UInt16 wChangeCtr, Byte[] pOfflineCrypto, UInt32 dwOfflineCryptoLen, byte bEnableOfflineAck, ref IntPtr ppOfflineAck, ref UInt16 pOfflineAckLen);

        /// <summary>
        /// File settings come back as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GetFileSettings(ref DataParams_t pDataParams, byte bFileNo, ref IntPtr ppResponse, ref UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_Format(ref DataParams_t pDataParams);

        /// <summary>
        /// wOption is UInt16, and pData is limited to 255 bytes by bDataLen. The protected result
        /// is returned through ppResponse and pRespLen.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ApplySM(ref DataParams_t pDataParams, UInt16 wOption, byte bCommMode, byte bOffset, byte bCmdCtrIncr, byte[] pData, byte bDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// Mirrors ApplySM without the offset and counter-increment arguments.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_RemoveSM(ref DataParams_t pDataParams, UInt16 wOption, byte bCommMode, byte[] pData, byte bDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// Verification has no output besides the 16-bit result.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_VerifyMAC(ref DataParams_t pDataParams, UInt16 wOption, byte bNum, byte[] pData, byte bDataLen);

        /// <summary>
        /// Same inputs as VerifyMAC; the MAC itself is returned as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_GenerateMAC(ref DataParams_t pDataParams, UInt16 wOption, byte bNum, byte[] pData, byte bDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// bEncDataLen is UInt16 despite its prefix, so enciphered input may exceed 255 bytes while
        /// plain output still returns through an address-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DecipherData(ref DataParams_t pDataParams, UInt16 wOption, byte[] pEncData, UInt16 bEncDataLen, byte[] pLength, ref IntPtr ppPlainData, ref UInt16 pPlainDataLen);

        /// <summary>
        /// Plain data length is a byte here, unlike DecipherData's 16-bit encrypted length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_EncipherData(ref DataParams_t pDataParams, UInt16 wOption, byte[] pPlainData, byte bPlainDataLen, byte bOffset, ref IntPtr ppEncData, ref UInt16 pEncDataLen);

        /// <summary>
        /// As with DecipherData, the encrypted length parameter is UInt16 despite its b prefix.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_DecipherOfflineData(ref DataParams_t pDataParams, UInt16 wOption, byte[] pEncData, UInt16 bEncDataLen, ref IntPtr ppPlainData, ref UInt16 pPlainDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_EncipherOfflineData(ref DataParams_t pDataParams, UInt16 wOption, byte[] pPlainData, byte bPlainDataLen, ref IntPtr ppEncData, ref UInt16 pEncDataLen);

        /// <summary>
        /// Modulus and exponent lengths are UInt16, but only the exponent array is passed in, since
        /// no modulus is supplied when generating.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_GenerateKeyPair(ref DataParams_t pDataParams, byte bOption, byte bPKI_KeyNo, UInt16 wPKI_Set, byte bPKI_KeyNoCEK, byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, byte bPKI_KeyNoAEK, byte bPKI_KeyVAEK, UInt16 wPKI_NLen, UInt16 wPKI_eLen, byte[] pPKI_e);

        /// <summary>
        /// Seven key component arrays are passed with only four lengths (N, e, P, Q). dP, dQ and
        /// ipq carry no length of their own, so their sizes follow from the others.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ImportKey(ref DataParams_t pDataParams, byte bOption, byte bPKI_KeyNo, UInt16 wPKI_Set, byte bPKI_KeyNoCEK, byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, byte bPKI_KeyNoAEK, byte bPKI_KeyVAEK, UInt16 wPKI_NLen, UInt16 wPKI_eLen, UInt16 wPKI_PLen, UInt16 wPKI_QLen, byte[] pPKI_N, byte[] pPKI_e, byte[] pPKI_p, byte[] pPKI_q, byte[] pPKI_dP, byte[] pPKI_dQ, byte[] pPKI_ipq);

        /// <summary>
        /// Private key material is returned as native address and length and should be copied out
        /// immediately.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ExportPrivateKey(ref DataParams_t pDataParams, UInt16 wOption, byte bPKI_KeyNo, ref IntPtr ppKeyData, ref UInt16 pKeyDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ExportPublicKey(ref DataParams_t pDataParams, UInt16 wOption, byte bPKI_KeyNo, ref IntPtr ppKeyData, ref UInt16 pKeyDataLen);

        /// <summary>
        /// The key frame length is UInt16; the acknowledgement comes back through ppUpdateACK and
        /// wUpdateACKLen.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_UpdateKeyEntries(ref DataParams_t pDataParams, byte bOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Ack, byte[] pKeyFrame, UInt16 wKeyFrameLen, ref IntPtr ppUpdateACK, ref UInt16 wUpdateACKLen);

        /// <summary>
        /// Four separate PKI key numbers are supplied (enc, sign, dec, verif); the signed,
        /// enciphered frame returns as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_EncipherKeyEntries(ref DataParams_t pDataParams, UInt16 wOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Dec, byte bPKI_KeyNo_Verif, UInt16 wPerso_Ctr, byte[] pKeyEntries, byte bKeyEntriesLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppEncKeyFrame_Sign, ref UInt16 pEncKeyFrame_Sign_Len);

        /// <summary>
        /// Two lengths are given: dwMLen, 32-bit, and wMsgLen, 16-bit, which goes with the pMessage
        /// array actually passed in.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_GenerateHash(ref DataParams_t pDataParams, UInt16 wOption, byte bHashingAlg, UInt32 dwMLen, byte[] pMessage, UInt16 wMsgLen, ref IntPtr ppHash, ref UInt16 pHashLen);

        /// <summary>
        /// This import has no output parameter, and the signature is retrieved by a separate call
        /// through SendSignature.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_GenerateSignature(ref DataParams_t pDataParams, byte bHashingAlg, byte bPKI_KeyNo_Sign, byte[] pHash, byte bHashLen);

        /// <summary>
        /// Only a context and an output address-length pair, so it depends on state left in the
        /// context by an earlier call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_SendSignature(ref DataParams_t pDataParams, ref IntPtr ppSignature, ref UInt16 pSignatureLen);

        /// <summary>
        /// Hash length is a byte, signature length a UInt16.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_VerifySignature(ref DataParams_t pDataParams, byte bPKI_KeyNo_Verif, byte bHashingAlg, byte[] pHash, byte bHashLen, byte[] pSignature, UInt16 wSignatureLen);

        /// <summary>
        /// Plain data and output both use 16-bit lengths here, unlike the symmetric EncipherData.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_EncipherData(ref DataParams_t pDataParams, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte[] pPlainData, UInt16 wPlainDataLen, ref IntPtr ppEncData, ref UInt16 pEncDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_DecipherData(ref DataParams_t pDataParams, UInt16 wOption, byte bHashingAlg, byte bPKI_KeyNo_Dec, byte[] pEncData, UInt16 wEncDataLen, ref IntPtr ppPlainData, ref UInt16 pPlainDataLen);

        /// <summary>
        /// The generated public point comes back as ppECC_xy and pECC_xyLen; bECC_RefNoCurve
        /// selects the curve by reference number.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_GenerateEccKey(ref DataParams_t pDataParams, byte bECC_KeyNo, UInt16 wECC_Set, byte bECC_KeyNoCEK, byte bECC_KeyVCEK, byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, byte bECC_RefNoCurve, ref IntPtr ppECC_xy, ref UInt16 pECC_xyLen);

        /// <summary>
        /// Key value length is UInt16, and wECC_Len is a separate 16-bit field alongside it.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ImportEccKey(ref DataParams_t pDataParams, byte bOption, byte bECC_KeyNo, UInt16 wECC_Set, byte bECC_KeyNoCEK, byte bECC_KeyVCEK, byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, UInt16 wECC_Len, byte[] pECC_KeyValue, UInt16 wECC_KeyValueLen);

        /// <summary>
        /// Six curve parameter arrays are passed with no individual lengths, so bECC_N and bECC_M
        /// are the only size arguments.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ImportEccCurve(ref DataParams_t pDataParams, byte bOption, byte bECC_CurveNo, byte bECC_KeyNoCCK, byte bECC_KeyVCCK, byte bECC_N, byte bECC_M, byte[] pECC_Prime, byte[] pECC_ParamA, byte[] pECC_ParamB, byte[] pECC_Px, byte[] pECC_Py, byte[] pECC_Order);

        /// <summary>
        /// Every key attribute is a separate ref output, and the private key length is a byte while
        /// its data comes back as a native address.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ExportEccPrivateKey(ref DataParams_t pDataParams, byte bECC_KeyNo, ref UInt16 pECC_Set, ref byte pECC_KeyNoCEK, ref byte pECC_KeyVCEK, ref byte pECC_RefNoKUC, ref byte pECC_KeyNoAEK, ref byte pECC_KeyVAEK, ref UInt16 pECC_Len, ref byte pECC_RefNoCurve, ref IntPtr ppECC_Priv, ref byte pECC_PrivLen);

        /// <summary>
        /// ushort is the same type as UInt16. The public point length is a byte, and pCRLFile is an
        /// extra single-byte output.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ExportEccPublicKey(ref DataParams_t pDataParams, byte bECC_KeyNo, ref ushort pECC_Set, ref byte pECC_KeyNoCEK, ref byte pECC_KeyVCEK, ref byte pECC_RefNoKUC, ref byte pECC_KeyNoAEK, ref byte pECC_KeyVAEK, ref ushort pECC_Len, ref IntPtr ppECC_xy, ref byte pECC_xyLen, ref byte pCRLFile);

        /// <summary>
        /// The signature returns as address and 16-bit length, unlike GenerateSignature, which
        /// needs a separate SendSignature call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_GenerateEccSignature(ref DataParams_t pDataParams, byte bHashingAlg, byte bECC_KeyNo_Sign, byte[] pHash, byte bHashLen, ref IntPtr ppSignature, ref UInt16 pSigLen);

        /// <summary>
        /// The message array has only bLen as its length, while the signature has a 16-bit length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_VerifyEccSignature(ref DataParams_t pDataParams, byte bECC_KeyNo, byte bECC_CurveNo, byte bLen, byte[] pMessage, byte[] pSignature, UInt16 wSignatureLen);

        /// <summary>
        /// Certificate length is UInt16, so certificates larger than 255 bytes fit.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PKI_ValidateEccCert(ref DataParams_t pDataParams, byte bCertFormat, byte bECC_KeyNo, byte bECC_CurveNo, byte bECC_Target, byte[] pCertificate, UInt16 wCertLen);

        /// <summary>
        /// Input data and diversification input each have byte lengths; the response is an
        /// address-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_SelectVC(ref DataParams_t pDataParams, byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer, byte[] pData, byte bDataLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// Two challenge-style arrays, each with a byte length, are followed by the MAC output as
        /// address and length. Part2 then feeds data back.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ProximityCheck_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pPPCData, byte bPPCDataLen, byte[] pPCData, byte bPCDataLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppMac, ref UInt16 pMacLen);

        /// <summary>
        /// The card's return code is a single byte written through ref.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ProximityCheck_Part2(ref DataParams_t pDataParams, byte[] pData, byte bDataLen, ref byte pPiccRetCode);

        /// <summary>
        /// Unlike most other card return codes here, pPiccRetCode is a UInt16 passed by ref.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_VCA_Select(ref DataParams_t pDataParams, byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer, byte[] pIID, byte bIIDLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppResponse, ref UInt16 pRespLen, ref UInt16 pPiccRetCode);

        /// <summary>
        /// bNumOfRand is a count passed by value; the response arrives as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_VCA_ProximityCheck(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bNumOfRand, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// The card response goes in with a byte length, and the module's reply comes back as
        /// address and length to be sent on to the card.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bAuthMode, byte[] pDivInput, byte bDivInputLen, byte[] pCardResponse, byte bCardRespLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// The two capability arrays have no lengths. The class's
        /// MFP_AUTHENTICATE_PART2_CAPBILITIY_SIZE constant, 6, is the capability size its own
        /// summary gives, so arrays of that size are expected.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticatePICC_Part2(ref DataParams_t pDataParams, byte bPiccErrorCode, byte[] pCardResponse, byte bCardRespLen, byte[] pPDcap2, byte[] pPCDcap2, ref byte pStatusCode);

        /// <summary>
        /// Same split as AuthenticatePICC_Part1, but without the auth mode byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_IsoAuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, byte[] pCardResponse, byte bCardRespLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// Takes only the card response, and the outcome is reported only through the 16-bit
        /// result.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_IsoAuthenticatePICC_Part2(ref DataParams_t pDataParams, byte[] pCardResponse, byte bCardRespLen);

        /// <summary>
        /// Key set, application key, and current and new key numbers and versions all travel as
        /// bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKeyPICC(ref DataParams_t pDataParams, byte bCryptoMethod, byte bConfig, byte bKeySetNo, byte bDFKeyNo, byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo, byte bNewKeyVer, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// Access rights and the exclusion file map are passed without lengths, so their sizes are
        /// fixed by the command.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CreateTMFilePICC(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption, byte[] pAccessRights, byte[] pTMIExclFileMap, byte bTMKeyOptions, byte bTSIGKeyNo, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// The card return code is a byte array here rather than a ref byte, and the capability
        /// outputs are unsized arrays written during the call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DESFire_AuthenticatePICC(ref DataParams_t pDataParams, byte bOption, byte bISOMode, byte bDFKeyNo, byte bKeyNo, byte bKeyVer, byte bPCDcap2InLen, byte[] pPCDcap2In, byte[] pDivInput, byte bDivInputLen, byte[] pPDcap2, byte[] pPCDcap2, byte[] pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DESFire_ChangeKeyPICC(ref DataParams_t pDataParams, byte bCryptoMethod, byte bConfig, byte bKeySetNo, byte bDFKeyNo, byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo, byte bNewKeyVer, byte[] pDivInput, byte bDivInputLen, byte[] pPiccReturnCode);

        /// <summary>
        /// pErrLen reports how many bytes of pPiccReturnCode were filled, so read only that many
        /// from the array.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DESFire_WriteX(ref DataParams_t pDataParams, UInt16 wOption, byte bCrypto, byte[] pData, byte bDataLen, byte[] pPiccReturnCode, ref Byte pErrLen);

        /// <summary>
        /// Read data arrives through ppResponse and pRespLen, while the card error bytes go into
        /// the caller array with their count in pErrLen.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DESFire_ReadX(ref DataParams_t pDataParams, UInt16 wOption, byte bCrypto, byte[] pAppData, byte bAppDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen, byte[] pPiccReturnCode, ref byte pErrLen);

        /// <summary>
        /// Same shape as CreateTMFilePICC, but with an ISO mode byte and a return-code array
        /// instead of an address-length response.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DESFire_CreateTMFilePICC(ref DataParams_t pDataParams, byte bOption, byte bISOMode, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption, byte[] pAccessRights, byte[] pTMIExclFileMap, byte bTMKeyOptions, byte bTSIGKeyNo, byte[] pDivInput, byte bDivInputLen, byte[] pPiccReturnCode);

        /// <summary>
        /// The first of three parts: no card data yet, only key, certificate file and CA
        /// selections; the module's response returns as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_MutualAuthEcc_Part1(ref DataParams_t pDataParams, byte bOption, byte bECCKeyNo_Priv, byte bCertA_FileNo, byte bCertB_Options, byte bECCKeyNo_CA, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// The card error code is passed as an array, and the card response has a byte length. A
        /// new module response and a one-byte return code come back.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_MutualAuthEcc_Part2(ref DataParams_t pDataParams, byte bOption, byte[] pPiccErrorCode, byte[] pCardResponse, byte bCardRespLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen, ref byte pPiccRetCode);

        /// <summary>
        /// Same signature as Part2, so the third step has the same input and output shape.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_MutualAuthEcc_Part3(ref DataParams_t pDataParams, byte bOption, byte[] pPiccErrorCode, byte[] pCardResponse, byte bCardRespLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen, ref byte pPiccRetCode);

        /// <summary>
        /// Returns the module's initial message for unilateral authentication as address and
        /// length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_UnilatAuthEcc_Part1(ref DataParams_t pDataParams, byte bOption, byte bECCKeyNo_Priv, byte bECC_CurveNo, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// This part has no module response output, only the return code byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_UnilatAuthEcc_Part2(ref DataParams_t pDataParams, byte[] pPiccErrorCode, byte[] pCardResponse, byte bCardRespLen, ref byte pPiccRetCode);

        /// <summary>
        /// MKP parameters are passed with a byte length, and the module output is an address-length
        /// pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_BindCertificate_Part1(ref DataParams_t pDataParams, byte bOption, byte[] pMKPParams, byte bMKPParamsLen, byte bECCKeyNo_Priv, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen);

        /// <summary>
        /// Data length is UInt16 here, unlike Part1's byte-sized parameter block.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_BindCertificate_Part2(ref DataParams_t pDataParams, byte bOption, byte[] pData, UInt16 wDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ImportEccKeyDUOX(ref DataParams_t pDataParams, byte bECCKeyNo_Priv, byte[] pMKPParams, byte bMKPParamsLen, ref IntPtr ppMKPCrypto, ref UInt16 pMKPCryptoLen);

        /// <summary>
        /// Options A travel with a byte length, and the card return code is a caller array.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DUOX_MutualAuthEcc(ref DataParams_t pDataParams, byte bOption, byte[] pOptsA, byte bOptsALen, byte bDUOX_P2, byte bECCKeyNo_Priv, byte bCertA_FileNo, byte bCertB_Options, byte bECCKeyNo_CA, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen, byte[] pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DUOX_UnilatAuthEcc(ref DataParams_t pDataParams, byte bOption, byte bECC_KeyNo, byte bECC_CurveNo, byte[] pPiccReturnCode);

        /// <summary>
        /// The TBS certificate has a 16-bit length, so it may exceed 255 bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DUOX_BindCertificate(ref DataParams_t pDataParams, byte bOption, byte[] pMKPParams, byte bMKPParamsLen, byte bECCKeyNo_Priv, byte[] pTBSCertificate, UInt16 wTBSCertLen, ref IntPtr ppSamResponse, ref UInt16 pSamRespLen, byte[] pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_DUOX_ImportEccKey(ref DataParams_t pDataParams, byte bOption, byte[] pMKPParams, byte bMKPParamsLen, byte bECCKeyNo_Priv, byte[] pPiccReturnCode);

        /// <summary>
        /// Diversification input and the card challenge each have byte lengths; the reply for the
        /// card is an address-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateMFP_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pPDChal, byte bPDChalLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppPCDChalResp, ref UInt16 pPCDChalRespLen);

        /// <summary>
        /// The two capability outputs come back as bare native addresses without lengths, so their
        /// size has to be known in advance.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateMFP_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] pPDResp, byte bPDRespLen, ref IntPtr ppPDCap2, ref IntPtr ppPCDCap2, ref byte pPiccReturnCode);

        /// <summary>
        /// wSSKeyBNr is 16-bit, and bSectorCount describes the key blocks that bKeyBlocksLen
        /// measures in bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthSectorSwitchMFP_Part1(ref DataParams_t pDataParams, byte bOption, byte[] pPDChal, byte bPDChalLen, UInt16 wSSKeyBNr, byte bSSKeyNo, byte bSSKeyVer, byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] pKeyBlocks, byte bKeyBlocksLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppPCDChalResp, ref UInt16 pPCDChalRespLen);

        /// <summary>
        /// Takes the card error code and response and reports through a single return-code byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthSectorSwitchMFP_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] pPDResp, byte bPDRespLen, ref byte pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticatePDC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pPDChal, byte bPDChalLen, byte[] pUpgradeInfo, byte bLen, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppPCDChalResp, ref UInt16 pPCDChalRespLen);

        /// <summary>
        /// Same shape as AuthSectorSwitchMFP_Part2.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticatePDC_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] pPDResp, byte bPDRespLen, ref byte pPiccReturnCode);

        /// <summary>
        /// bLFI is passed ahead of wOption; output and card return code are separate outputs.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CombinedReadMFP(ref DataParams_t pDataParams, byte bLFI, UInt16 wOption, byte[] pData, byte bDataLen, ref IntPtr ppOutput, ref UInt16 pOutputLen, ref byte pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CombinedWriteMFP(ref DataParams_t pDataParams, UInt16 wOption, byte[] pData, byte bDataLen, ref IntPtr ppOutput, ref UInt16 pOutputLen, ref byte pPiccReturnCode);

        /// <summary>
        /// The protected data to forward comes back as address and length, with the card return
        /// code written through ref.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ChangeKeyMFP(ref DataParams_t pDataParams, byte bOption, byte[] pData, byte bDataLen, ref IntPtr ppProtectedData, ref UInt16 pProtectedDataLen, ref byte pPiccReturnCode);

        /// <summary>
        /// Two unsized output arrays receive the capabilities, so pass arrays of the expected size,
        /// such as MFP_AUTHENTICATE_PART2_CAPBILITIY_SIZE.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_Authenticate(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, UInt16 wBlockNo, byte[] pPcdCapsIn, byte bPcdCapsInLen, byte[] pDivInput, byte bDivInputLen, byte[] pPcdCapsOut, byte[] pPdCaps, ref byte pPiccReturnCode);

        /// <summary>
        /// Unlike the Part1 form, the option here is 16-bit.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_AuthSectorSwitch(ref DataParams_t pDataParams, UInt16 wOption, UInt16 wSSKeyBNr, byte bSSKeyNo, byte bSSKeyVer, byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] pKeyBlocks, byte bKeyBlocksLen, byte[] pDivInput, byte bDivInputLen, ref byte pPiccReturnCode);

        /// <summary>
        /// wUpgradeKey is UInt16 while the module key number and version are bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_PDC_Authenticate(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, UInt16 wUpgradeKey, byte[] pUpgradeInfo, byte bUpgradeInfoLen, byte[] pDivInput, byte bDivInputLen, ref byte pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_CombinedRead(ref DataParams_t pDataParams, UInt16 wOption, byte[] pReadCmd, byte bReadCmdLen, ref IntPtr ppData, ref UInt16 pDataLen, ref byte pPiccReturnCode);

        /// <summary>
        /// aTMC and aTMV are passed without lengths, so their sizes are set by the command.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_CombinedWrite(ref DataParams_t pDataParams, UInt16 wOption, byte[] pData, byte bDataLen, byte[] aTMC, byte[] aTMV, ref byte pPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_ChangeKey(ref DataParams_t pDataParams, byte bOption, byte bCmdCode, UInt16 wBlockNo, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, ref byte pPiccReturnCode);

        /// <summary>
        /// Blocks travel as one array with a byte length, so at most 255 bytes per call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MFP_WritePerso(ref DataParams_t pDataParams, UInt16 wOption, byte[] pBlocks, byte bBlockLen, ref byte pPiccReturnCode);

        /// <summary>
        /// The password to send to the card comes back as address and length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_PwdAuthUL_Part1(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, ref IntPtr ppPwd, ref UInt16 pPwdLen);

        /// <summary>
        /// Takes the card's 16-bit pack value and returns only the 16-bit result.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_PwdAuthUL_Part2(ref DataParams_t pDataParams, UInt16 wPack);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_UL_PwdAuthPICC(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, ref byte pStatusCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_UL_AuthenticatePICC(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, ref byte pStatusCode);

        /// <summary>
        /// Block numbers go in as an array, and the data read returns through ppData and pDataLen.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MF_Read(ref DataParams_t pDataParams, byte[] pBlocks, byte bBlocksLen, ref IntPtr ppData, ref UInt16 pDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_MF_Write(ref DataParams_t pDataParams, byte bOption, byte[] pData, byte bDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_UL_SMExchange(ref DataParams_t pDataParams, byte[] pData, byte bDataLen, ref IntPtr ppResponse, ref UInt16 pRespLen);

        /// <summary>
        /// bState and a 16-bit block number go in; the response is an address-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CommitReaderID_Part1(ref DataParams_t pDataParams, byte bState, UInt16 wBlockNr, ref IntPtr ppResponse, ref UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_CommitReaderID_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] pData, byte bDataLen, ref byte pPiccReturnCode);

        /// <summary>
        /// The enciphered reader ID returns as address and length, and the status byte through ref.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_TMRI_CommitReaderID(ref DataParams_t pDataParams, byte bISOMode, byte bState, UInt16 wBlockNr, ref IntPtr ppEncTMRI, ref UInt16 pEncTMRILen, ref byte pStatusCode);

        /// <summary>
        /// The challenge output name is spelled with an extra letter ("IChallange"), but it is a
        /// plain address-length pair.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateTAM1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pData, byte bDataLen, ref IntPtr ppIChallange, ref UInt16 pIChallangeLen);

        /// <summary>
        /// Block size, block count and protection mode are separate byte arguments.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateTAM2(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pData, byte bDataLen, byte bBlockSize, byte bBlockCount, byte bProtMode, ref IntPtr ppResponse, ref UInt16 pResponseLen);

        /// <summary>
        /// bPurposeMAM2 is passed in the first step.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateMAM1(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] pData, byte bDataLen, byte bPurposeMAM2, ref IntPtr ppIChallange, ref UInt16 pIChallangeLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_AuthenticateMAM2(ref DataParams_t pDataParams, byte[] pData, byte bDataLen, ref IntPtr ppIResponse, ref UInt16 pIResponseLen);

        /// <summary>
        /// Despite its name, pPLResp is the 16-bit length belonging to ppPLResp.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_PLExec(ref DataParams_t pDataParams, byte bLFI, byte[] pPLData, byte bPLDataLen, ref IntPtr ppPLResp, ref UInt16 pPLResp);

        /// <summary>
        /// The two frame flags and wUploadCtr let the code be sent in several calls, and each chunk
        /// length is UInt16.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_PLUpload(ref DataParams_t pDataParams, byte bIsFirstFrame, byte bIsFinalFrame, UInt16 wUploadCtr, byte bKeyNo, byte bKeyVer, byte[] pPLCode, UInt16 wPLCodeLen, byte[] aPLReKey, byte bPLReKeyLen);

        /// <summary>
        /// pValue has no length argument, so it must hold one value for every address in pRegAddr.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_RC_ReadRegister(ref DataParams_t pDataParams, Byte[] pRegAddr, Byte bRegAddrLen, Byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_RC_WriteRegister(ref DataParams_t pDataParams, Byte[] pData, Byte bDataLen);

        /// <summary>
        /// wTime is the only argument besides the context.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_RC_RFControl(ref DataParams_t pDataParams, UInt16 wTime);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_RC_Init(ref DataParams_t pDataParams, Byte bLoadReg);

        /// <summary>
        /// bStoreReg selects where the value set goes, and pData carries it with a byte length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_RC_LoadRegisterValueSet(ref DataParams_t pDataParams, Byte bStoreReg, Byte[] pData, Byte bDataLen);

        /// <summary>
        /// pAtqa is an output array without a length, so it must be pre-sized.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_RequestA_Wakeup(ref DataParams_t pDataParams, Byte bCmdCode, Byte[] pAtqa);

        /// <summary>
        /// pUid is filled and its length returned through pUidLen as a byte; pSak is a single ref
        /// byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_AnticollisionSelect(ref DataParams_t pDataParams, Byte[] pSelCodes, Byte bSelCodesLen, ref Byte pSak, Byte[] pUid, ref Byte pUidLen);

        /// <summary>
        /// pAtqaIn and pSakIn have no lengths, and the activation data comes back as address and
        /// length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_ActivateIdle(ref DataParams_t pDataParams, Byte bOption, Byte bNumCards, UInt16 wTime, Byte[] pAtqaIn, Byte[] pSakIn, ref IntPtr ppResponse, ref UInt16 pRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_ActivateWakeUp(ref DataParams_t pDataParams, Byte[] pUid, Byte bUidLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_HaltA(ref DataParams_t m_pDataParams);

        /// <summary>
        /// Transmit takes a byte count plus a bit count for a partial last byte. Receive returns
        /// address, length and a bit count the same way.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_3_TransparentExchange(ref DataParams_t pDataParams, Byte[] pTxBuf, Byte bTxLen, Byte bTxBitLen, ref IntPtr ppRxBuf, ref UInt16 pRxLen, ref Byte pRxBitLen);

        /// <summary>
        /// Input CID, DSI and DRI go in by value, and the negotiated values come back through the
        /// matching ref bytes. The ATS is written into an unsized array.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_RATS_PPS(ref DataParams_t pDataParams, Byte bCidIn, Byte bDsiIn, Byte bDriIn, ref Byte pCidOut, ref Byte pDsiOut, ref Byte pDriOut, Byte[] pAts);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_Init(ref DataParams_t pDataParams, Byte bCid, Byte bDri, Byte bDsi, Byte bFwi, Byte bFsci);

        /// <summary>
        /// Application data in is limited to 255 bytes by bLenAppData, while the returned length is
        /// 16-bit.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_Exchange(ref DataParams_t pDataParams, UInt16 wOption, Byte[] pAppDataIn, Byte bLenAppData, ref IntPtr ppAppDataOut, ref UInt16 pAppDataOutLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_PresenceCheck(ref DataParams_t m_pDataParams);

        /// <summary>
        /// bFreeCID is a byte flag passed by value.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_Deselect(ref DataParams_t pDataParams, Byte bFreeCID);

        /// <summary>
        /// pCid goes with a byte length, so several CIDs can be freed in one call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_X_ISO14443_4_FreeCid(ref DataParams_t pDataParams, Byte[] pCid, Byte bCidLen);

        /// <summary>
        /// pRndALen is passed by ref alongside pRndA. bOptsALen is 32-bit even though its name
        /// starts with "b".
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_Sam_Cmd_SAM_ISOInternalAuthenticate(ref DataParams_t pDataParams, byte bOption, byte[] pOptsA, UInt32 bOptsALen, byte[] pRndA, ref byte pRndALen, ref IntPtr ppResponse, ref UInt16 pRespLen);
    }
}
