using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
    /// <summary>
    /// The part of Hal.SamAV3 that makes the other parts usable: the pinned data parameters, the
    /// constructor and destructor, Init, and the native imports that every command of the class
    /// calls.
    /// </summary>
    public partial class SamAV3 : Generic
    {
        #region Data parameters and buffers

        /// <summary>
        /// Size of the internal buffer that Init creates. It is the same for Tx and Rx, because
        /// one array serves as both.
        /// </summary>
        private const UInt16 DEFAULT_HAL_BUFFER_SIZE = 261;

        /// <summary>
        /// The parameters sit in a one-element array so the element has a fixed address once
        /// pinned. Every command passes element 0 by ref, and the native layer keeps its address
        /// for the commands that follow.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Internal HAL buffer, created by Init.
        /// </summary>
        private byte[] m_bHalBuffer;

        /// <summary>
        /// Pin of the internal HAL buffer; its address is given for Tx and for Rx.
        /// </summary>
        private GCHandle m_pTxBuffer;

        /// <summary>
        /// Pin of the program-upload buffer; not allocated when Init was given none.
        /// </summary>
        private GCHandle m_pPLUploadBuffer;

        /// <summary>
        /// constructor
        /// </summary>
        public SamAV3() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            // The pin lasts for the object's lifetime and is released only in the destructor.
            // Moving or reallocating m_DataParamsInt would leave the native side pointing at
            // stale memory.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pins taken in Init and the constructor so the garbage collector can move
        /// or collect the arrays. Each handle is checked first, because Init may never have run.
        /// </summary>
        ~SamAV3()
        {
            ReleaseBuffers();

            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }

        /// <summary>
        /// internally used Data Parameters of the class
        /// </summary>
        public DataParams_t DataParams
        {
            // DataParams_t is a struct, so the getter hands back a copy. Changes to that copy do
            // not reach the native side unless they are written back through the setter.
            get { return m_DataParamsInt[0]; }
            // The setter overwrites the pinned element in place. The address the native layer
            // holds stays valid.
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Frees the buffer pins of an earlier Init. Without this, calling Init again would leave
        /// the earlier arrays pinned for good.
        /// </summary>
        private void ReleaseBuffers()
        {
            if (m_pTxBuffer.IsAllocated)
                m_pTxBuffer.Free();

            if (m_pPLUploadBuffer.IsAllocated)
                m_pPLUploadBuffer.Free();
        }

        #endregion

        #region Init

        /// <summary>
        /// Sets up the data parameters that every later call in this class takes by reference.
        /// The native side keeps the raw Tx, Rx and program-upload buffer pointers, not copies, so
        /// those buffers must stay pinned for as long as the data parameters are used. Each size
        /// argument must not exceed the real length of its buffer, because native code receives
        /// only a pointer and that size. The program-upload buffer has no size argument; the
        /// native side records in wPLUploadBuffLen how much of it holds data. Any component may be
        /// IntPtr.Zero.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams, IntPtr pBalDataParams, IntPtr pReaderHalDataParams,
            IntPtr pKeyStoreDataParams, IntPtr pCryptoENCDataParams, IntPtr pCryptoMACDataParams, IntPtr pCryptoRngDataParams, IntPtr pPLUpload_CryptoENCDataParams,
            IntPtr pPLUpload_CryptoMACDataParams, byte bOpMode, byte bLogicalChannel, IntPtr pTxBuffer, ushort wTxBufSize, IntPtr pRxBuffer, ushort wRxBufSize,
            IntPtr pPLUploadBuf);

        /// <summary>
        /// initializes the class with an internal 261-byte buffer
        /// </summary>
        /// <remarks>
        /// A single 261-byte array is created and given to the native layer as both Tx and Rx
        /// buffer, so a response overwrites the command bytes.
        /// </remarks>
        /// <param name="oBal">Bus Abstraction Layer the SAM is connected to</param>
        /// <param name="oReaderHal">interface to an initialized reader Hal (used in non-X mode; may be null in X mode)</param>
        /// <param name="oKeyStore">interface to a KeyStore</param>
        /// <param name="oENCCrypto">interface to a Crypto iface used for SAM ENC Commands</param>
        /// <param name="oMACCrypto">interface to a Crypto iface used for SAM MAC Commands</param>
        /// <param name="oCryptoRng">interface to a Random iface</param>
        /// <param name="oPLUpload_ENCCrypto">interface to a Crypto iface used for the ENC part of Cmd_SAM_PLUpload; may be null</param>
        /// <param name="oPLUpload_MACCrypto">interface to a Crypto iface used for the MAC part of Cmd_SAM_PLUpload; may be null</param>
        /// <param name="eMode">SAM Operation Mode: NON_X, or X_RC523 / X_RC663 when the SAM drives the reader chip</param>
        /// <param name="eLc">Logical Channel of the SAM to use for all the single SAM commands</param>
        /// <param name="aPLUploadBuf">buffer used by the program-upload command; null (the default) if it is not used</param>
        public Status_t Init(Bal.Generic oBal,
                             Generic oReaderHal,
                             KeyStore.Generic oKeyStore,
                             CryptoSym.Generic oENCCrypto,
                             CryptoSym.Generic oMACCrypto,
                             CryptoRng.Generic oCryptoRng,
                             CryptoSym.Generic oPLUpload_ENCCrypto,
                             CryptoSym.Generic oPLUpload_MACCrypto,
                             OpMode eMode,
                             LogicalChannel eLc,
                             byte[] aPLUploadBuf = null)
        {
            ReleaseBuffers();

            // One pin holds the shared array; its address is given for Tx and for Rx.
            m_bHalBuffer = new byte[DEFAULT_HAL_BUFFER_SIZE];
            m_pTxBuffer = GCHandle.Alloc(m_bHalBuffer, GCHandleType.Pinned);

            IntPtr pPLUploadBuf = IntPtr.Zero;
            if (aPLUploadBuf != null)
            {
                m_pPLUploadBuffer = GCHandle.Alloc(aPLUploadBuf, GCHandleType.Pinned);
                pPLUploadBuf = m_pPLUploadBuffer.AddrOfPinnedObject();
            }

            // The managed size of the structure is passed so the native init works on the same
            // layout. Any component left null is passed as IntPtr.Zero.
            return phhalHw_SamAV3_Init(ref m_DataParamsInt[0],
                                       (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                                       oBal == null ? IntPtr.Zero : oBal.m_pDataParams,
                                       oReaderHal == null ? IntPtr.Zero : oReaderHal.m_pDataParams,
                                       oKeyStore == null ? IntPtr.Zero : oKeyStore.m_pDataParams,
                                       oENCCrypto == null ? IntPtr.Zero : oENCCrypto.m_pDataParams,
                                       oMACCrypto == null ? IntPtr.Zero : oMACCrypto.m_pDataParams,
                                       oCryptoRng == null ? IntPtr.Zero : oCryptoRng.m_pDataParams,
                                       oPLUpload_ENCCrypto == null ? IntPtr.Zero : oPLUpload_ENCCrypto.m_pDataParams,
                                       oPLUpload_MACCrypto == null ? IntPtr.Zero : oPLUpload_MACCrypto.m_pDataParams,
                                       (byte)eMode,
                                       (byte)eLc,
                                       m_pTxBuffer.AddrOfPinnedObject(),
                                       DEFAULT_HAL_BUFFER_SIZE,
                                       m_pTxBuffer.AddrOfPinnedObject(),
                                       DEFAULT_HAL_BUFFER_SIZE,
                                       pPLUploadBuf);
        }

        #endregion

        #region Native imports: SAM mode and ISO 7816 exchange

        /// <summary>
        /// Unlike the other imports, this takes the data parameters as a raw IntPtr (m_pDataParams,
        /// the pinned address) and not by ref. On return, pRxBuffer points into unmanaged memory
        /// and wRxBufferLen gives its byte count.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_7816Exchange(IntPtr pDataParams, ushort wOption, byte[] aTxBuffer, ushort wTxBufferLen, ref IntPtr pRxBuffer, ref ushort wRxBufferLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_DetectMode(ref DataParams_t pDataParams);

        #endregion

        #region Native imports: PKI (RSA, ECC, EMV CA keys)

        // In this region and the following ones, a "ref IntPtr" output is a pointer into memory
        // held by the native layer, paired with its length; the wrappers copy it out with
        // MarshalCopy or Marshal.Copy before the next command reuses that memory.

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_UpdateKeyEntries(ref DataParams_t pDataParams, byte bOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc,
            byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Ack, byte[] aKeyFrame, ushort wKeyFrameLen, ref IntPtr pUpdateAck, ref ushort wUpdateAck_Len);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_EncipherKeyEntries(ref DataParams_t pDataParams, ushort wOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc,
            byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Dec, byte bPKI_KeyNo_Verif, ushort wPerso_Ctr, byte[] aKeyEntries, byte bKeyEntriesLen, byte[] aDivInput, byte bDivInputLen,
            ref IntPtr pEnc_Key_Frame_Sign, ref ushort wEnc_Key_Frame_Sign_Len);

        /// <summary>
        /// dwMLen is the total message length (32 bits); wMessageLen is the length of the chunk in
        /// aMessage.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_GenerateHash(ref DataParams_t pDataParams, ushort wOption, byte bHashingAlg, uint dwMLen, byte[] aMessage, ushort wMessageLen,
            ref IntPtr pHash, ref ushort wHashLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_GenerateSignature(ref DataParams_t pDataParams, byte bHashingAlg, byte bPKI_KeyNo_Sign, byte[] aHash, byte bHashLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_SendSignature(ref DataParams_t pDataParams, ref IntPtr pSignature, ref ushort wSignatureLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_VerifySignature(ref DataParams_t pDataParams, byte bPKI_KeyNo_Verif, byte bHashingAlg, byte[] aHashData, byte bHashDataLen,
            byte[] aSignature, ushort wSignatureLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_EncipherData(ref DataParams_t pDataParams, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte[] aPlainData, ushort wPlainDataLen,
            ref IntPtr pEncData, ref ushort wEncDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_DecipherData(ref DataParams_t pDataParams, ushort wOption, byte bHashingAlg, byte bPKI_KeyNo_Dec, byte[] aEncData,
            ushort wEncDataLen, ref IntPtr pPlainData, ref ushort wPlainDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ImportEccKey(ref DataParams_t pDataParams, byte bOption, byte bECC_KeyNo, ushort wECC_Set, byte bECC_KeyNoCEK,
            byte bECC_KeyVCEK, byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, ushort wECC_Len, byte[] aECC_xy, byte bECC_xyLen);

        /// <summary>
        /// The six curve arrays are passed without lengths; bECC_N and bECC_M give their sizes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ImportEccCurve(ref DataParams_t pDataParams, byte bOption, byte bECC_CurveNo, byte bECC_KeyNoCCK, byte bECC_KeyVCCK,
            byte bECC_N, byte bECC_M, byte[] aECC_Prime, byte[] aECC_ParamA, byte[] aECC_ParamB, byte[] aECC_Px, byte[] aECC_Py, byte[] aECC_Order);

        /// <summary>
        /// Every key attribute comes back through its own ref argument; the point length comes
        /// back as a byte.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ExportEccPublicKey(ref DataParams_t pDataParams, byte bECC_KeyNo, ref ushort wECC_Set, ref byte bECC_KeyNoCEK,
            ref byte bECC_KeyVCEK, ref byte bECC_RefNoKUC, ref byte bECC_KeyNoAEK, ref byte bECC_KeyVAEK, ref ushort wECC_Len, ref IntPtr pECC_xy, ref byte bECC_xy_Len);

        /// <summary>
        /// bLen is the message length; the signature length is a separate ushort.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_VerifyEccSignature(ref DataParams_t pDataParams, byte bECC_KeyNo, byte bECC_CurveNo, byte bLen, byte[] aMessage,
            byte[] aSignature, ushort wSignatureLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ImportCaPk(ref DataParams_t pDataParams, byte bOption, byte[] aCaPkData, byte bCaPkDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ImportCaPkOffline(ref DataParams_t pDataParams, byte bReceiveOfflineAck, byte bOption, byte[] aOfflineCryptogram,
            byte bOfflineCryptogramLen, ref IntPtr pOfflineAck, ref ushort wOfflineAckLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_RemoveCaPk(ref DataParams_t pDataParams, byte[] aRID, byte bPkID);

        /// <summary>
        /// The byte after the cryptogram is its length. The wrapper Cmd_PKI_RemoveCaPkOffline
        /// passes its bOfflineCryptogramLen argument here.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_RemoveCaPkOffline(ref DataParams_t pDataParams, byte bReceiveOfflineAck, byte[] aOfflineCryptogram,
            byte bOfflineCryptogramLen, ref IntPtr pOfflineAck, ref ushort wOfflineAckLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_ExportCaPk(ref DataParams_t pDataParams, ushort wOption, byte[] aRID, byte bPkID, ref IntPtr pKeyEntry,
            ref ushort wKeyEntryLen);

        /// <summary>
        /// The issuer ID, expiry date and serial number are written into caller arrays of 4, 2
        /// and 3 bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_LoadIssuerPk(ref DataParams_t pDataParams, byte bLFI, ushort wOption, byte[] aData, byte bDataLen, byte[] aIssuerID,
            byte[] aExpDate, byte[] aSerialNo);

        /// <summary>
        /// The PAN, expiry date and serial number are written into caller arrays of 10, 2 and 3
        /// bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PKI_LoadIccPk(ref DataParams_t pDataParams, byte bLFI, ushort wOption, byte[] aData, byte bDataLen, byte[] aPAN,
            byte[] aExpDate, byte[] aSerialNo, ref byte bAlgoPk);

        #endregion

        #region Native imports: EMVCo

        // These three return their response length as a byte.

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_EMVCo_RecoverStaticData(ref DataParams_t pDataParams, ushort wOption, byte[] aSignedStaticAppData,
            byte bSignedStaticAppDataLen, ref IntPtr pResponse, ref byte bRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_EMVCo_RecoverDynamicData(ref DataParams_t pDataParams, ushort wOption, byte[] aSignedDynamicAppData,
            byte bSignedDynamicAppDataLen, ref IntPtr pResponse, ref byte bRespLen);

        /// <summary>
        /// The PIN block and ICC number are passed without lengths.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_EMVCo_EncipherPin(ref DataParams_t pDataParams, byte[] aPinBlock, byte[] aIccNumber, ref IntPtr pEncPin, ref byte bEncPinLen);

        #endregion

        #region Native imports: SAM commands (the host relays the frames to the card)

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_SelectVC(ref DataParams_t pDataParams, byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer,
            byte[] aData, byte bDataLen, byte[] aDivInput, byte bDivInputLen, ref IntPtr pResponse, ref ushort wResponseLength);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ProximityCheck_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPPCData,
            byte bPPCDataLen, byte[] aPCData, byte bPCDataLen, byte[] aDivInput, byte bDivInputLen, ref IntPtr pMacResponse, ref ushort wResponseLength);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ProximityCheck_Part2(ref DataParams_t pDataParams, byte[] aData, byte bDataLen, ref byte bPiccRetCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bAuthMode,
            byte[] aDivInput, byte bDivInputLen, byte[] aCardResponse, byte bCardResponseLen, ref IntPtr pSamResponse, ref ushort wSamResponseLen);

        /// <summary>
        /// aPDcap2 and aPCDcap2 are 6-byte caller arrays that the native side fills.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticatePICC_Part2(ref DataParams_t pDataParams, byte bPiccErrorCode, byte[] aCardResponse, byte bCardResponseLen,
            byte[] aPDcap2, byte[] aPCDcap2, ref byte bStatusCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_IsoAuthenticatePICC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aDivInput,
            byte bDivInputLen, byte[] aCardResponse, byte bCardResponseLen, ref IntPtr pSamResponse, ref ushort wSamResponseLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_IsoAuthenticatePICC_Part2(ref DataParams_t pDataParams, byte[] aCardResponse, byte bCardResponseLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ChangeKeyPICC(ref DataParams_t pDataParams, byte bCryptoMethod, byte bConfig, byte bKeySetNo, byte bDFKeyNo,
            byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo, byte bNewKeyVer, byte[] aDivInput, byte bDivInputLen, ref IntPtr pSamResponse, ref ushort wSamResponseLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_CreateTMFilePICC(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption,
            byte[] aAccessRights, byte bTMKeyOptions, byte[] aDivInput, byte bDivInputLen, ref IntPtr pSamResponse, ref ushort wSamResponseLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMFP_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPDChal,
            byte bPDChalLen, byte[] aDivInput, byte bDivInputLen, ref IntPtr pPCDChalResp, ref ushort wPCDChalRespLen);

        /// <summary>
        /// The two capabilities come back as pointers to 6 bytes each.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMFP_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen,
            ref IntPtr pPDCap2, ref IntPtr pPCDCap2, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthSectorSwitchMFP_Part1(ref DataParams_t pDataParams, byte bOption, byte[] aPDChal, byte bPDChalLen, ushort wSSKeyBNr,
            byte bSSKeyNo, byte bSSKeyVer, byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] aKeyBlocks, byte bKeyBlocksLen, byte[] aDivInput, byte bDivInputLen,
            ref IntPtr pPCDChalResp, ref ushort wPCDChalRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthSectorSwitchMFP_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen,
            ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticatePDC_Part1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPDChal,
            byte bPDChalLen, byte[] aUpgradeInfo, byte bUpgradeInfoLen, byte[] aDivInput, byte bDivInputLen, ref IntPtr pPCDChalResp, ref ushort wPCDChalRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticatePDC_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen,
            ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_CombinedReadMFP(ref DataParams_t pDataParams, byte bLFI, ushort wOption, byte[] aData, byte bDataLen,
            ref IntPtr pOutput, ref ushort wOutputLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_CombinedWriteMFP(ref DataParams_t pDataParams, ushort wOption, byte[] aData, byte bDataLen, ref IntPtr pOutput,
            ref ushort wOutputLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ChangeKeyMFP(ref DataParams_t pDataParams, byte bOption, byte[] aData, byte bDataLen, ref IntPtr pProtectedData,
            ref ushort wProtectedDataLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMIFARE_Part1(ref DataParams_t pDataParams, byte bOption, byte[] aMFUID, byte bKeyNo, byte bKeyVer,
            byte bKeyType, byte bMFBlockNo, byte bDivBlockNo, byte[] aNumberRB, byte bNumberRBLen, ref IntPtr pEncToken, ref ushort wEncTokenLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMIFARE_Part2(ref DataParams_t pDataParams, byte[] aEncToken, byte bEncTokenLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ChangeKeyMIFARE(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVerA, byte bKeyVerB, byte[] aAccCond,
            byte[] aMFUID, byte bDivBlockNo, ref IntPtr pProtData, ref ushort wProtDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_ChangeKeyMIFAREDump(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyType, byte[] aMFUID,
            byte bDivBlockNo, ref IntPtr pSecretKey, ref ushort wSecretKeyLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_PwdAuthUL_Part1(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen,
            ref IntPtr pPwd, ref ushort wPwdLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_PwdAuthUL_Part2(ref DataParams_t pDataParams, ushort wPack);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_CommitReaderID_Part1(ref DataParams_t pDataParams, byte bState, ushort wBlockNr, ref IntPtr pResponse,
            ref ushort wRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_CommitReaderID_Part2(ref DataParams_t pDataParams, byte bPiccErrCode, byte[] aData, byte bDataLen, ref byte bPiccRetCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateTAM1(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aData, byte bDataLen,
            ref IntPtr pIChallange, ref ushort wIChallangeLen);

        /// <summary>
        /// Key number and version are 16-bit here.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateTAM2(ref DataParams_t pDataParams, byte bOption, ushort wKeyNo, ushort wKeyVer, byte[] aData, byte bDataLen,
            byte bBlockSize, byte bBlockCount, byte bProtMode, ref IntPtr pResponse, ref ushort wRespLen);

        /// <summary>
        /// The purpose byte sits between the data and its length, in the order the wrapper
        /// Cmd_SAM_AuthenticateMAM1 passes them.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMAM1(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] aData, byte bPurposeMAM2, byte bDataLen,
            ref IntPtr pIChallange, ref ushort wIChallangeLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_AuthenticateMAM2(ref DataParams_t pDataParams, byte[] aData, byte bDataLen, ref IntPtr pIResponse,
            ref ushort wIResponseLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_PLExec(ref DataParams_t pDataParams, byte bLFI, byte[] aPLData, byte bPLDataLen, ref IntPtr pPLResp, ref ushort wPLRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_SAM_PLUpload(ref DataParams_t pDataParams, byte bIsFirstFrame, byte bIsFinalFrame, ushort wUploadCtr, byte bKeyNo,
            byte bKeyVer, byte[] aPLCode, ushort wPLCodeLen, byte[] aPLReKey, byte bPLReKeyLen);

        #endregion

        #region Native imports: DESFire (the SAM talks to the card)

        // aPiccErrorCode is a 2-byte caller array that the native side fills when the card
        // answers with an error.

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_DESFire_AuthenticatePICC(ref DataParams_t pDataParams, byte bAuthMode, byte bISOMode, byte bDFKeyNo, byte bKeyNo,
            byte bKeyVer, byte bPCDcap2InLen, byte[] aPCDcap2In, byte[] aDivInput, byte bDivInputLen, byte[] aPDcap2, byte[] aPCDcap2, byte[] aPiccErrorCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_DESFire_ChangeKeyPICC(ref DataParams_t pDataParams, byte bKeyCompMeth, byte bConfig, byte bKeySetNo, byte bDFKeyNo,
            byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo, byte bNewKeyVer, byte[] aDivInput, byte bDivInputLen, byte[] aPiccErrorCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_DESFire_WriteX(ref DataParams_t pDataParams, ushort wOption, byte bCryptoConfig, byte[] aData, byte bDataLen,
            byte[] aPiccErrorCode, ref byte bErrorLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_DESFire_ReadX(ref DataParams_t pDataParams, ushort wOption, byte bCryptoConfig, byte[] aAppData, byte bAppDataLen,
            ref IntPtr pResponse, ref ushort wRespLen, byte[] aPiccErrorCode, ref byte bErrorLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_DESFire_CreateTMFilePICC(ref DataParams_t pDataParams, byte bOption, byte bISOMode, byte bKeyNo, byte bKeyVer, byte bFileNo,
            byte bFileOption, byte[] aAccessRights, byte bTMKeyOptions, byte[] aDivInput, byte bDivInputLen, byte[] aPiccErrorCode);

        #endregion

        #region Native imports: MIFARE Plus (the SAM talks to the card)

        /// <summary>
        /// aPcdCapsOut and aPdCaps are 6-byte caller arrays that the native side fills.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_Authenticate(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, ushort wBlockNo, byte[] aPcdCapsIn,
            byte bPcdCapsInLen, byte[] aDivInput, byte bDivInputLen, byte[] aPcdCapsOut, byte[] aPdCaps, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_AuthSectorSwitch(ref DataParams_t pDataParams, ushort wOption, ushort wSSKeyBNr, byte bSSKeyNo, byte bSSKeyVer,
            byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] aKeyBlocks, byte bKeyBlocksLen, byte[] aDivInput, byte bDivInputLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_PDC_Authenticate(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, ushort wUpgradeKey,
            byte[] aUpgradeInfo, byte bUpgradeInfoLen, byte[] aDivInput, byte bDivInputLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_CombinedRead(ref DataParams_t pDataParams, ushort wOption, byte[] aReadCmd, byte bReadCmdLen, ref IntPtr pData,
            ref ushort wDataLen, ref byte bPiccReturnCode);

        /// <summary>
        /// aTMC (4 bytes) and aTMV (8 bytes) are caller arrays that the native side fills.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_CombinedWrite(ref DataParams_t pDataParams, ushort wOption, byte[] aData, byte bDataLen, byte[] aTMC, byte[] aTMV,
            ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_ChangeKey(ref DataParams_t pDataParams, byte bOption, byte bCmdCode, ushort wBlockNo, byte bKeyNo, byte bKeyVer,
            byte[] aDivInput, byte bDivInputLen, ref byte bPiccReturnCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MFP_WritePerso(ref DataParams_t pDataParams, ushort wOption, byte[] aBlocks, byte bBlocksLen, ref byte bPiccReturnCode);

        #endregion

        #region Native imports: MIFARE Classic (the SAM talks to the card)

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Authenticate(ref DataParams_t pDataParams, byte bOption, byte[] aMFUID, byte bKeyNo, byte bKeyVer, byte bKeyType,
            byte bMFBlockNo, byte bDivBlockNo);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Read(ref DataParams_t pDataParams, byte[] aBlocks, byte bBlocksLen, ref IntPtr pData, ref ushort wDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Write(ref DataParams_t pDataParams, byte bOption, byte[] aData, byte bDataLen, ref IntPtr pTMData, ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_ValueWrite(ref DataParams_t pDataParams, byte bOption, byte[] aBlocks, byte bBlocksLen, ref IntPtr pTMData,
            ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Increment(ref DataParams_t pDataParams, byte bOption, byte[] aBlocks, byte bBlocksLen, ref IntPtr pTMData,
            ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Decrement(ref DataParams_t pDataParams, byte bOption, byte[] aBlocks, byte bBlocksLen, ref IntPtr pTMData,
            ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_Restore(ref DataParams_t pDataParams, byte bOption, byte[] aBlocks, byte bBlocksLen, ref IntPtr pTMData,
            ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_AuthenticatedRead(ref DataParams_t pDataParams, ushort wOption, byte[] aMFUid, byte bCmdSettings, byte bKeyNo,
            byte bKeyVer, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] aBlocks, byte bBlocksLen, ref IntPtr pData, ref ushort wDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_AuthenticatedWrite(ref DataParams_t pDataParams, ushort wOption, byte[] aMFUid, byte bCmdSettings, byte bKeyNo,
            byte bKeyVer, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] aBlocks, byte bBlocksLen, ref IntPtr pTMData, ref ushort wTMDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_MF_ChangeKey(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVerA, byte bKeyVerB, byte bMFBlockNo,
            byte[] aAccCond, byte[] aMFUID, byte bDivBlockNo);

        #endregion

        #region Native imports: MIFARE Ultralight, TMRI and virtual cards (the SAM talks to the card)

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_UL_PwdAuthUL(ref DataParams_t pDataParams, byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen,
            ref byte bStatusCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_ULC_AuthenticatePICC(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] aDivInput,
            byte bDivInputLen, ref byte bStatusCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_TMRI_CommitReaderID(ref DataParams_t pDataParams, byte bISOMode, byte bState, ushort wBlockNr, ref IntPtr pEncTMRI,
            ref ushort wEncTMRILen, ref byte bPiccRetCode);

        /// <summary>
        /// The card's return code comes back as a 16-bit value.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_VCA_Select(ref DataParams_t pDataParams, byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer,
            byte[] aIID, byte bIIDLen, byte[] aDivInput, byte bDivInputLen, ref IntPtr pResponse, ref ushort wResponseLength, ref ushort wPiccRetCode);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_VCA_ProximityCheck(ref DataParams_t pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte bNumOfRand, byte[] aDivInput,
            byte bDivInputLen, ref IntPtr pResponse, ref ushort wResponseLength);

        #endregion

        #region Native imports: reader chip (RC) commands

        /// <summary>
        /// aValue is a caller array with one byte per register address.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_RC_ReadRegister(ref DataParams_t pDataParams, byte[] aRegAddr, byte bRegAddrLen, byte[] aValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_RC_WriteRegister(ref DataParams_t pDataParams, byte[] aData, byte bDataLen);

        /// <summary>
        /// The time is a 16-bit value.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_RC_RFControl(ref DataParams_t pDataParams, ushort wTime);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_RC_Init(ref DataParams_t pDataParams, byte bLoadReg);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_RC_LoadRegisterValueSet(ref DataParams_t pDataParams, byte bStoreReg, byte[] aData, byte bDataLen);

        #endregion

        #region Native imports: ISO/IEC 14443-3 in X mode

        /// <summary>
        /// aAtqa is a 2-byte caller array that the native side fills.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_RequestA_Wakeup(ref DataParams_t pDataParams, byte bCmdCode, byte[] aAtqa);

        /// <summary>
        /// aUid is a 10-byte caller array; bUidLen gives back how many bytes are valid.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_AnticollisionSelect(ref DataParams_t pDataParams, byte[] aSelCodes, byte bSelCodesLen, ref byte bSak,
            byte[] aUid, ref byte bUidLen);

        /// <summary>
        /// The time is a 16-bit value.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_ActivateIdle(ref DataParams_t pDataParams, byte bOption, byte bNumCards, ushort wTime, byte[] aAtqaIn,
            byte[] aSakIn, ref IntPtr pResponse, ref ushort wRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_ActivateWakeUp(ref DataParams_t pDataParams, byte[] aUid, byte bUidLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_HaltA(ref DataParams_t pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_3_TransparentExchange(ref DataParams_t pDataParams, byte[] aTxBuffer, byte bTxBufferLen, byte bTxBitLen,
            ref IntPtr pRxBuffer, ref ushort wRxLength, ref byte bRxBitLen);

        #endregion

        #region Native imports: ISO/IEC 14443-4 in X mode

        /// <summary>
        /// aAts is a 256-byte caller array that the native side fills; its first byte is the ATS
        /// length.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_RATS_PPS(ref DataParams_t pDataParams, byte bCidIn, byte bDsiIn, byte bDriIn, ref byte bCidOut,
            ref byte bDsiOut, ref byte bDriOut, byte[] aAts);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_Init(ref DataParams_t pDataParams, byte bCid, byte bDri, byte bDsi, byte bFwi, byte bFsci);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_Exchange(ref DataParams_t pDataParams, ushort wOption, byte[] aAppDataIn, byte bAppDataInLen,
            ref IntPtr pAppDataOut, ref ushort wAppDataOutLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_PresenceCheck(ref DataParams_t pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_Deselect(ref DataParams_t pDataParams, byte bFreeCid);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_SamAV3_Cmd_X_ISO14443_4_FreeCid(ref DataParams_t pDataParams, byte[] aCid, byte bCidLen);

        #endregion
    }
}
