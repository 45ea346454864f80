/*
 * Exposes a native reader library's tag commands to managed callers. Each public method forwards
 * its arguments to one P/Invoke declaration together with the address of a native parameter block,
 * which a derived class keeps pinned. Array lengths are derived from the arrays, with null counted
 * as zero, except where a length is a separate parameter, and each 16-bit native result is cast to
 * Status_t. Commands that return data get back a native pointer and a length, which MarshalCopy
 * turns into a managed array only for accepted statuses. General authentication also encodes host
 * certificates into tagged blocks and pins every certificate buffer for exactly one native call.
 */
using BraviNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraviNor.alNtagXDna
{
    /// <summary>
    /// The attribute carries product names and descriptive text for the whole class. The class is
    /// abstract, so a derived type must allocate the pinned parameter block and implement the
    /// session properties before any command here can run.
    /// </summary>
    [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Products that support EV2 Authentication, EV2 SecureMessaging and EV2 Secure Dynamic Messaging. Products that support ECC Authentication, ECC SecureMessaging and ECC Secure Dynamic Messaging.", 
    OtherInfo = "Backward compatible to Previous version of NTAG X DNA Products that supports EV2 Secure Messaging.")]
    public abstract class Generic
    {
        //Structures
        #region Structures

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Certificate
        {
            /// <summary>
            /// Sequential layout with Pack = 1 places each pointer directly before its 16-bit
            /// length with no padding, so the struct must match the native certificate structure
            /// field for field; reordering fields or changing a type would shift every later
            /// member. Each pointer and length pair describes one level of a certificate chain.
            /// </summary>
            public IntPtr pEndLeaf;
            /// <summary>
            /// Byte count of the buffer at pEndLeaf. In the host struct it is the encoded length;
            /// in the device struct it is zero or a cached length on input, and the native call may
            /// overwrite it with the length it wrote.
            /// </summary>
            public UInt16 wEndLeaf_Len;

            /// <summary>
            /// Parent level of the chain. It is zero and null in the host struct when the caller
            /// passes no parent certificate.
            /// </summary>
            public IntPtr pParent;
            public UInt16 wParent_Len;

            /// <summary>
            /// Grandparent level. Like the other levels, the pointer stays IntPtr.Zero unless a
            /// buffer was pinned for it.
            /// </summary>
            public IntPtr pGrandParent;
            public UInt16 wGrandParent_Len;
        };

        #endregion
        
        /// <summary>
        /// Handle to the native parameter block shared by every command. A derived class must
        /// allocate it with GCHandleType.Pinned before any method here is called, because
        /// m_pDataParams calls AddrOfPinnedObject, which throws InvalidOperationException for an
        /// unallocated or unpinned handle.
        /// </summary>
        protected GCHandle m_pDataParamsInt;
        
        #region Interoperability interface
        /// <summary>
        /// Holds the native entry points. Each returns a 16-bit status code. Byte arrays marked
        /// [In] are passed as pointers to their contents. Each ref IntPtr and ref UInt16 pair
        /// receives a pointer to native output and its length, which the public wrappers copy out
        /// with MarshalCopy instead of handing the pointer to callers.
        /// </summary>
        private static class InteropInterface
        {
            /// <summary>
            /// The host certificate struct is passed by value, so the native side can only read it.
            /// The device struct is passed by reference, so the native call can write back the
            /// lengths of the device certificates it stores into the pinned buffers.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ISOGeneralAuthenticate(
                /* [in] */    IntPtr pDataParams,
                /* [in] */    Byte bDeviceCert_Cached,
                /* [in] */    Byte bIsHostResponder,
                /* [in] */    Byte bCertRepoID,
                /* [in] */    Byte bCert_Depth,
                /* [in] */    Byte bKeySize,
                /* [in] */    UInt16 wPriv_KeyNo,
                /* [in] */    UInt16 wPriv_KeyPos,
                /* [in] */    UInt16 wPub_KeyNo,
                /* [in] */    UInt16 wPub_KeyPos,
                /* [in] */    [In] Byte[] pExpRspLen,
                /* [in] */    Byte bExpRspLen,
                /* [in] */    Generic.Certificate stHostCert,
                /* [in/out] */ref Generic.Certificate pDeviceCert);

            /// <summary>
            /// Key, option and expected-length arrays travel with single-byte lengths, so the
            /// wrapper's byte casts limit each of them to 255 bytes.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ISOInternalAuthenticate(
                /* [in] */    IntPtr pDataParams,
                /* [in] */    Byte bPrivKeyNo,
                /* [in] */    Byte bCurveID,
                /* [in] */    [In] Byte[] pPubBKey,
                /* [in] */    UInt16 wPubBKeyLen,
                /* [in] */    [In] Byte[] pOptsA,
                /* [in] */    Byte bOptsALen,
                /* [in] */    [In] Byte[] pExpRspLen,
                /* [in] */    Byte bExpRspLen);

            /// <summary>
            /// The two [Out] capability arrays have no length parameters. The native side therefore
            /// writes into whatever it is given, which is why the wrapper always allocates them
            /// itself at a fixed size.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_AuthenticateEv2(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bFirstAuth,
               /* [in] */     UInt16 wOption,
               /* [in] */     UInt16 wKeyNo,
               /* [in] */     UInt16 wKeyVer,
               /* [in] */     Byte bKeyNoCard,
               /* [in] */     [In] Byte[] pDivInput,
               /* [in] */     Byte bDivLen,
               /* [in] */     [In] Byte[] pPcdCapsIn,
               /* [in] */     Byte bLenPcdCapsIn,
               /* [in/out] */ [Out] Byte[] pPcdCapsOut,
               /* [in/out] */ [Out] Byte[] pPdCapsOut);

            /// <summary>
            /// Input is a byte array with a one-byte length. The protected result is not written
            /// into a managed buffer: it comes back as a native pointer plus a 16-bit length.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ProcessSMApply(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bCommMode,
               /* [in] */     Byte bOffset,
               /* [in] */     Byte bCmdCtrIncr,
               /* [in] */     [In] Byte[] pData,
               /* [in] */     Byte bDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Mirror of the apply call without offset or counter parameters. The unprotected
            /// output again arrives through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ProcessSMRemove(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bCommMode,
               /* [in] */     [In] Byte[] pData,
               /* [in] */     Byte bDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Needs only the parameter block. The free-memory bytes come back through ppMemInfo
            /// and pMemInfoLen.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_FreeMem(
               /* [in] */     IntPtr pDataParams,
               /* [in/out] */ref IntPtr ppMemInfo,
               /* [in/out] */ref UInt16 pMemInfoLen);

            /// <summary>
            /// Takes configuration bytes with a one-byte length and returns nothing but the status.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_SetConfiguration(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     [In] Byte[] pData,
               /* [in] */     Byte bDataLen);

            /// <summary>
            /// bExchangeOption is forwarded next to bOption, and the configuration bytes are
            /// returned through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetConfiguration(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bExchangeOption,
               /* [in/out] */ref IntPtr ppData,
               /* [in/out] */ref UInt16 pDataLen);

            /// <summary>
            /// bConfCount and the list length are separate parameters. The native side receives
            /// both, and nothing in the managed code checks them against each other.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ActivateConfiguration(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bConfCount,
               /* [in] */     [In] Byte[] pConfigList,
               /* [in] */     Byte bConfigList_Len);

            /// <summary>
            /// One entry point serves both GetVersion overloads; the overload without an option
            /// passes zero for bOption.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetVersion(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in/out] */ref IntPtr ppVersion,
               /* [in/out] */ref UInt16 pVerLen);

            /// <summary>
            /// The returned UID bytes may include extra leading bytes, which GetCardUID can strip
            /// after copying.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetCardUID(
               /* [in] */     IntPtr pDataParams,
               /* [in/out] */ref IntPtr ppUid,
               /* [in/out] */ref UInt16 pUidLen);

            /// <summary>
            /// pKeyPolicy is passed without a length, so its size is set by the native contract.
            /// The overload without a policy passes null here.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ChangeKey(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wOption,
               /* [in] */     UInt16 wCurrKeyNo,
               /* [in] */     UInt16 wCurrKeyVer,
               /* [in] */     UInt16 wNewKeyNo,
               /* [in] */     UInt16 wNewKeyVer,
               /* [in] */     Byte bKeyNoCard,
               /* [in] */     [In] Byte[] pKeyPolicy,
               /* [in] */     [In] Byte[] pDivInput,
               /* [in] */     Byte bDivLen);

            /// <summary>
            /// A single option byte selects what the settings response contains; the response comes
            /// back through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetKeySettings(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRespLen);

            /// <summary>
            /// The key number is a single byte. The version data is returned through native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetKeyVersion(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bKeyNo,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRespLen);

            /// <summary>
            /// dwKUCLimit is a full 32-bit value. The private key is identified by a number and
            /// position pair in addition to the card-side key number.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ManageKeyPair(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bComOption,
               /* [in] */     Byte bKeyNo,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bCurveID,
               /* [in] */     [In] Byte[] pKeyPolicy,
               /* [in] */     Byte bWriteAccess,
               /* [in] */     UInt32 dwKUCLimit,
               /* [in] */     UInt16 wPrivKey_No,
               /* [in] */     UInt16 wPrivKey_Pos,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pAccessRights has no length parameter, while pIssuer carries a one-byte length.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ManageCARootKey(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bComOption,
               /* [in] */     Byte bKeyNo,
               /* [in] */     Byte bCurveID,
               /* [in] */     [In] Byte[] pAccessRights,
               /* [in] */     Byte bWriteAccess,
               /* [in] */     UInt16 wPubKey_No,
               /* [in] */     UInt16 wPubKey_Pos,
               /* [in] */     [In] Byte[] pIssuer,
               /* [in] */     Byte bIssuerLen);

            /// <summary>
            /// Unlike most commands here, the data length is 16 bits wide, so the wrapper can pass
            /// buffers longer than 255 bytes.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ManageCertRepo(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bComOption,
               /* [in] */     Byte bAction,
               /* [in] */     Byte bRepoID,
               /* [in] */     [In] Byte[] pData,
               /* [in] */     UInt16 wDataLen);

            /// <summary>
            /// Repository number and data item byte select the content; the result is returned as
            /// native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ReadCertRepo(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bRepoID,
               /* [in] */     Byte bDataItem,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pISOFileId, pAccessRights and pFileSize are bare pointers with no lengths. Their
            /// sizes are fixed by the native contract and are not checked on the managed side.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CreateStdDataFile(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in] */     [In] Byte[] pISOFileId,
               /* [in] */     Byte bFileOption,
               /* [in] */     [In] Byte[] pAccessRights,
               /* [in] */     [In] Byte[] pFileSize);

            /// <summary>
            /// The initial counter value is passed as a 32-bit integer rather than a byte array.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CreateCounterFile(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bFileNo,
               /* [in] */     Byte bFileOption,
               /* [in] */     [In] Byte[] pAccessRights,
               /* [in] */     UInt32 dwValue);
               
            /// <summary>
            /// Takes no input. The file numbers come back through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetFileIDs(
               /* [in] */     IntPtr pDataParams,
               /* [in/out] */ref IntPtr ppFileId,
               /* [in/out] */ref UInt16 pFileIdLen);

            /// <summary>
            /// Same shape as GetFileIDs, but for the ISO identifiers.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetISOFileIDs(
               /* [in] */     IntPtr pDataParams,
               /* [in/out] */ref IntPtr ppISOFileId,
               /* [in/out] */ref UInt16 pISOFileIdLen);

            /// <summary>
            /// The returned settings buffer is copied raw, without parsing, by the wrapper.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetFileSettings(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bFileNo,
               /* [in/out] */ref IntPtr ppFSBuffer,
               /* [in/out] */ref UInt16 pFSBufLen);

            /// <summary>
            /// bOption and bFileNo select the counters; the counter bytes are returned through
            /// native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetFileCounters(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in/out] */ref IntPtr ppFileCounters,
               /* [in/out] */ref UInt16 pFileCounterLen);

            /// <summary>
            /// pAccessRights has no length, while pAddInfo carries a one-byte length.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ChangeFileSettings(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in] */     Byte bFileOption,
               /* [in] */     [In] Byte[] pAccessRights,
               /* [in] */     [In] Byte[] pAddInfo,
               /* [in] */     Byte bAddInfoLen);

            /// <summary>
            /// Offset and length are byte arrays rather than integers, so their byte order and
            /// width are whatever the native contract expects. The wrapper does not convert them.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ReadData(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in] */     [In] Byte[] pOffset,
               /* [in] */     [In] Byte[] pLength,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pData is marked [In, Out], so the native side may write back into the array it
            /// receives. pLength gives the amount to write, and no separate array length is passed.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_WriteData(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in] */     [In] Byte[] pOffset,
               /* [in] */     [In, Out] Byte[] pData,
               /* [in] */     [In] Byte[] pLength);

            /// <summary>
            /// The increment is a plain 32-bit value and the call returns only a status.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_IncrementCounterFile(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bFileNo,
               /* [in] */     UInt32 dwIncrValue);

            /// <summary>
            /// bInputDataLen is an explicit parameter rather than one derived from pInputData, so
            /// the caller's value reaches the native side unchanged.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestSHA(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bAlgorithm,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     Byte bResultDst,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// bNumBytes requests a count, and bResultDst selects where the result goes. The bytes
            /// that are returned come through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestRNG(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bNumBytes,
               /* [in] */     Byte bResultDst,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// The input length is again supplied by the caller. The signature is returned through
            /// native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestECCSign(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bPrivateKeyID,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Returns only a status. Key and signature lengths are derived by the wrapper, while
            /// the input length comes from the caller.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestECCVerify(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bCurveID,
               /* [in] */     [In] Byte[] pHostPubKey,
               /* [in] */     Byte bHostPubKeyLen,
               /* [in] */     [In] Byte[] pSignature,
               /* [in] */     Byte bSigLen,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen);

            /// <summary>
            /// bSSDestination is forwarded unchanged. Any returned shared-secret or key bytes
            /// arrive through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestECCDH(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bKeyPairID,
               /* [in] */     Byte bSSDestination,
               /* [in] */     [In] Byte[] pHostPubKey,
               /* [in] */     Byte bHostPubKeyLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// The ICV has a derived length, but the input length is caller-supplied. Source and
            /// destination bytes are forwarded unchanged.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestAES(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bPrimitive,
               /* [in] */     Byte bKeyID,
               /* [in] */     Byte bKeyLen,
               /* [in] */     Byte bICVSource,
               /* [in] */     [In] Byte[] pICV,
               /* [in] */     Byte bICVLen,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     Byte bResultDst,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// The CMAC signature length is derived from the array, and the input length is
            /// caller-supplied.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestAESCMAC(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bPrimitive,
               /* [in] */     Byte bKeyID,
               /* [in] */     Byte bKeyLen,
               /* [in] */     [In] Byte[] pCMACSignature,
               /* [in] */     Byte bCMACSignLen,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Carries both total lengths (16-bit) and per-call lengths (8-bit) for the AAD and the
            /// input. Nonce, AAD, input and tag each have caller-supplied lengths.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestAESAEAD(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bPrimitive,
               /* [in] */     Byte bKeyID,
               /* [in] */     Byte bKeyLen,
               /* [in] */     Byte bNonceSource,
               /* [in] */     [In] Byte[] pNonce,
               /* [in] */     Byte bNonceLen,
               /* [in] */     UInt16 wTotal_AAdLen,
               /* [in] */     UInt16 wTotal_InputDataLen,
               /* [in] */     Byte bAADSource,
               /* [in] */     [In] Byte[] pAAD,
               /* [in] */     Byte bAADLen,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in] */     [In] Byte[] pTagData,
               /* [in] */     Byte bTagDataLen,
               /* [in] */     Byte bResultDst,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Loads bytes into a destination selected by bDestination. The length is derived by
            /// the wrapper and cast to one byte.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestWriteInternalBuffer(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bDestination,
               /* [in] */     [In] Byte[] pData,
               /* [in] */     Byte bDataLen);

            /// <summary>
            /// The HMAC value has a derived length and the input has a caller-supplied one. Digest
            /// algorithm and primitive are forwarded as single bytes.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestHMAC(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bPrimitive,
               /* [in] */     Byte bDigestAlgo,
               /* [in] */     Byte bKeyID,
               /* [in] */     Byte bKeyLen,
               /* [in] */     [In] Byte[] pHMac,
               /* [in] */     Byte bHMacLen,
               /* [in] */     Byte bInputDataSource,
               /* [in] */     [In] Byte[] pInputData,
               /* [in] */     Byte bInputDataLen,
               /* [in] */     Byte bResultDst,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Salt and info each come with their own source selector and caller-supplied length.
            /// bResultLen states the requested output size.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestHKDF(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bOperation,
               /* [in] */     Byte bDigestAlgo,
               /* [in] */     Byte bKeyID,
               /* [in] */     Byte bKeyLen,
               /* [in] */     Byte bSaltSource,
               /* [in] */     [In] Byte[] pSaltData,
               /* [in] */     Byte bSaltDataLen,
               /* [in] */     Byte bInfoSource,
               /* [in] */     [In] Byte[] pInfoData,
               /* [in] */     Byte bInfoDataLen,
               /* [in] */     Byte bResultDst,
               /* [in] */     Byte bResultLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pData is marked [In, Out]. The echoed bytes are returned separately through the
            /// pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CryptoRequestECHO(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     [In, Out] Byte[] pData,
               /* [in] */     Byte bDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// The pause-response data length is 16 bits wide, unlike most other commands.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ManageGPIO(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wOption,
               /* [in] */     Byte bGPIONo,
               /* [in] */     Byte bOperation,
               /* [in] */     [In] Byte[] pNFCPauseRspData,
               /* [in] */     UInt16 wNFCPauseRspDataLen,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// Only an option word is sent. The GPIO state returns through native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ReadGPIO(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wOption,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pFid is passed without a length, and pDFname carries a one-byte length.
            /// bExtendedLenApdu is a flag byte forwarded unchanged.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_IsoSelectFile(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOption,
               /* [in] */     Byte bSelector,
               /* [in] */     [In] Byte[] pFid,
               /* [in] */     [In] Byte[] pDFname,
               /* [in] */     Byte bDFnameLen,
               /* [in] */     Byte bExtendedLenApdu,
               /* [in/out] */ref IntPtr ppFCI,
               /* [in/out] */ref UInt16 pFCILen);

            /// <summary>
            /// dwBytesToRead is 32 bits, while the offset stays one byte. The read data returns
            /// through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_IsoReadBinary(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wOption,
               /* [in] */     Byte bOffset,
               /* [in] */     Byte bSfid,
               /* [in] */     UInt32 dwBytesToRead,
               /* [in] */     Byte bExtendedLenApdu,
               /* [in/out] */ref IntPtr ppResponse,
               /* [in/out] */ref UInt16 pRspLen);

            /// <summary>
            /// pData uses a 16-bit length and is marked [In, Out], so the native side may write
            /// into the caller's array.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_IsoUpdateBinary(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     Byte bOffset,
               /* [in] */     Byte bSfid,
               /* [in] */     Byte bExtendedLenApdu,
               /* [in] */     [In, Out] Byte[] pData,
               /* [in] */     UInt16 wDataLen);

            /// <summary>
            /// pValue is passed by reference, so the native call writes the configuration value
            /// back into the caller's variable.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_GetConfig(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wConfig,
               /* [in/out] */ ref UInt16 pValue);

            /// <summary>
            /// Sets one configuration word by identifier and returns only a status.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_SetConfig(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wConfig,
               /* [in] */     UInt16 wValue);

            /// <summary>
            /// Takes only the parameter block.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_ResetAuthentication(
            /* [in] */     IntPtr pDataParams);

            /// <summary>
            /// pSDMReadCtr has no length parameter, and the UID length is one byte. The MAC is
            /// returned through native memory.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_CalculateMACSDM(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     byte bSdmOption,
               /* [in] */     UInt16 wKeyNo_SDMMac,
               /* [in] */     UInt16 wKeyVer_SDMMac,
               /* [in] */     [In] Byte[] pUid,
               /* [in] */     byte bUidLen,
               /* [in] */     [In] Byte[] pSDMReadCtr,
               /* [in] */     [In] Byte[] pInData,
               /* [in] */     UInt16 wInDataLen,
               /* [in/out]*/  ref IntPtr ppSDMMAC,
               /* [in/out]*/  ref UInt16 pSDMMACLen);

            /// <summary>
            /// Both lengths are 16-bit. The signature length parameter is named pSigLen but is a
            /// plain value, not a pointer.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_VerifySDMSignature(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wPubKeyNo_SDMSig,
               /* [in] */     UInt16 wPubKeyPos_SDMSig,
               /* [in] */     [In] Byte[] pInData,
               /* [in] */     UInt16 wInDataLen,
               /* [in] */     [In] Byte[] pSignature,
               /* [in] */     UInt16 pSigLen);

            /// <summary>
            /// pEncData is marked [In, Out], so the native side may modify the encrypted input. The
            /// plaintext comes back through the pointer and length pair.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_DecryptSDMENCFileData(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     byte bSdmOption,
               /* [in] */     UInt16 wKeyNo_SDMEnc,
               /* [in] */     UInt16 wKeyVer_SDMEnc,
               /* [in] */     [In] Byte[] pUid,
               /* [in] */     byte bUidLen,
               /* [in] */     [In] Byte[] pSDMReadCtr,
               /* [in] */     [In, Out] Byte[] pEncData,
               /* [in] */     UInt16 wEncDataLen,
               /* [in/out]*/  ref IntPtr ppPlainData,
               /* [in/out]*/  ref UInt16 pPlainDataLen);

            /// <summary>
            /// Shorter variant taking only a key number and version besides the encrypted data.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            public static extern UInt16 phalNtagXDna_DecryptSDMPICCData(
               /* [in] */     IntPtr pDataParams,
               /* [in] */     UInt16 wKeyNo,
               /* [in] */     UInt16 wKeyVer,
               /* [in] */     [In, Out] Byte[] pEncData,
               /* [in] */     UInt16 wEncDataLen,
               /* [in/out]*/  ref IntPtr ppPlainData,
               /* [in/out]*/  ref UInt16 pPlainDataLen);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Every native call reads this property. It returns the address of the pinned parameter
        /// block at the time of the call, so the handle must stay allocated and pinned for as long
        /// as commands are issued.
        /// </summary>
        public IntPtr m_pDataParams // property of the native pointer
        {
            get { return this.m_pDataParamsInt.AddrOfPinnedObject(); }
        }

        /// <summary>
        /// Abstract session and application values that a derived class implements; each derived
        /// type decides where they are stored.
        /// </summary>
        public abstract byte[] Aid { get; set; }
        public abstract byte[] SesAuthENCKey { get; set; }
        public abstract byte[] SesAuthMACKey { get; set; }
        public abstract byte[] TI { get; set; }
        public abstract ushort CmdCtr { get; set; }
        #endregion

        #region Authentication and session handling

        /// <summary>
        /// Runs the asymmetric general authentication in one native call. Each supplied host
        /// certificate is wrapped by EncodeCertificate and pinned. Device certificates are received
        /// into three pinned buffers, reusing a clone of a cached end leaf when requested, and are
        /// copied out only for accepted statuses. bCert_CompressionType only selects the tag used
        /// when encoding host certificates; it is not forwarded. Every pin taken is released before
        /// returning.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Performs ASymmetric Mutual SIGMA-I authentication.", OtherInfo = "Performs both modes, Host as initiator or Host as Responder")]
        public Status_t ISOGeneralAuthenticate(
            /* [in] */ byte bDeviceCert_Cached,
            /* [in] */ byte bIsHostResponder,
            /* [in] */ byte bCertRepoID,
            /* [in] */ byte bCert_Depth,
            /* [in] */ byte bCert_CompressionType,
            /* [in] */ byte bKeySize,
            /* [in] */ ushort wPriv_KeyNo,
            /* [in] */ ushort wPriv_KeyPos,
            /* [in] */ ushort wPub_KeyNo,
            /* [in] */ ushort wPub_KeyPos,
            /* [in] */ Byte[] aExpRspLen,
            /* [in] */ byte[] aHostCert_EndLeaf,
            /* [in] */ byte[] aHostCert_Parent,
            /* [in] */ byte[] aHostCert_GrandParent,
            /* [in/out] */ref Byte[] aDeviceCert_EndLeaf,
            /* [out] */out Byte[] aDeviceCert_Parent,
            /* [out] */out Byte[] aDeviceCert_GrandParent)
        {
            // Both structs start with all pointers zero and all lengths zero, so an omitted host
            // level reaches the native side as a null pointer with length 0.
            Certificate stHostCert = new Certificate();
            Certificate stDeviceCert = new Certificate();
            // Gathers every handle created by PinBuffer so that a single loop can release them all
            // after the native call.
            List<GCHandle> aPinnedHandles = new List<GCHandle>();

            // Each host level is encoded first, and the pin is taken on the encoded array, not on
            // the caller's array. The stored length is the encoded length, five bytes more than
            // the input: a 400-byte end leaf becomes 405 bytes and wEndLeaf_Len is 405.
            if(aHostCert_EndLeaf != null)
            {
                aHostCert_EndLeaf = EncodeCertificate(bCert_CompressionType, aHostCert_EndLeaf);
                stHostCert.pEndLeaf = PinBuffer(aPinnedHandles, aHostCert_EndLeaf);
                stHostCert.wEndLeaf_Len = (ushort)aHostCert_EndLeaf.Length;
            }

            if (aHostCert_Parent != null)
            {
                aHostCert_Parent = EncodeCertificate(bCert_CompressionType, aHostCert_Parent);
                stHostCert.pParent = PinBuffer(aPinnedHandles, aHostCert_Parent);
                stHostCert.wParent_Len = (ushort)aHostCert_Parent.Length;
            }

            if (aHostCert_GrandParent != null)
            {
                aHostCert_GrandParent = EncodeCertificate(bCert_CompressionType, aHostCert_GrandParent);
                stHostCert.pGrandParent = PinBuffer(aPinnedHandles, aHostCert_GrandParent);
                stHostCert.wGrandParent_Len = (ushort)aHostCert_GrandParent.Length;
            }

            // A cached end leaf is used only when bDeviceCert_Cached is nonzero and the caller
            // supplied an array. Its clone is pinned, so the caller's array is never handed to
            // native code, and the length is set to the clone's size. Otherwise a 2048-byte buffer
            // is pinned with length 0 for the native call to fill.
            byte[] DeviceEndLeafCert = (bDeviceCert_Cached != 0) && (aDeviceCert_EndLeaf != null) ?
                (byte[])aDeviceCert_EndLeaf.Clone() : new byte[2048];
            stDeviceCert.pEndLeaf = PinBuffer(aPinnedHandles, DeviceEndLeafCert);
            stDeviceCert.wEndLeaf_Len = (ushort)((bDeviceCert_Cached != 0) && (aDeviceCert_EndLeaf != null) ?
                DeviceEndLeafCert.Length : 0);

            // The out parameter is assigned here so it has a value on every path. Its final
            // content is set by MarshalCopy after the call.
            aDeviceCert_Parent = null;
            // Parent and grandparent buffers are always fresh 2048-byte arrays with length 0; any
            // device parent data written by the native call must fit in them.
            byte[] DeviceParentCert = new byte[2048];
            stDeviceCert.pParent = PinBuffer(aPinnedHandles, DeviceParentCert);
            stDeviceCert.wParent_Len = 0;
            
            aDeviceCert_GrandParent = null;
            byte[] DeviceGParentCert = new byte[2048];
            stDeviceCert.pGrandParent = PinBuffer(aPinnedHandles, DeviceGParentCert);
            stDeviceCert.wGrandParent_Len = 0;

            // This call must happen while all buffers are pinned. stDeviceCert goes by reference
            // so the native side can update the three device length fields. The expected-response
            // length is derived from aExpRspLen and cast to a byte.
            Status_t status = (Status_t)InteropInterface.phalNtagXDna_ISOGeneralAuthenticate(
                m_pDataParams, 
                bDeviceCert_Cached, 
                bIsHostResponder, 
                bCertRepoID, 
                bCert_Depth, 
                bKeySize, 
                wPriv_KeyNo, 
                wPriv_KeyPos,
                wPub_KeyNo,
                wPub_KeyPos,
                aExpRspLen,
                (byte)((aExpRspLen == null) ? 0 : aExpRspLen.Length),
                stHostCert,
                ref stDeviceCert);

            // Results are copied before the pins are released, because MarshalCopy reads through
            // the struct's raw pointers, which only address the arrays while they are pinned. A
            // level whose length stays 0, or any status MarshalCopy rejects, yields null. A cached
            // end leaf is replaced by the copy taken from the clone.
            aDeviceCert_EndLeaf = MarshalCopy(status, stDeviceCert.pEndLeaf, stDeviceCert.wEndLeaf_Len);
            aDeviceCert_Parent = MarshalCopy(status, stDeviceCert.pParent, stDeviceCert.wParent_Len);
            aDeviceCert_GrandParent = MarshalCopy(status, stDeviceCert.pGrandParent, stDeviceCert.wGrandParent_Len);

            // Releases every pin taken above, host and device alike, after which the managed
            // arrays may be moved by the collector.
            foreach (GCHandle handle in aPinnedHandles)
                handle.Free();

            // The checks from here on zero pointer and length fields in the two local structs
            // after their pins were released. They touch only these locals and do not change what
            // is returned.
            if(stHostCert.pEndLeaf != IntPtr.Zero)
            {
                stHostCert.pEndLeaf = IntPtr.Zero;
                stHostCert.wEndLeaf_Len = 0;
            }

            if (stHostCert.pParent != IntPtr.Zero)
            {
                stHostCert.pEndLeaf = IntPtr.Zero;
                stHostCert.wEndLeaf_Len = 0;
            }

            if (stHostCert.pEndLeaf != IntPtr.Zero)
            {
                stHostCert.pEndLeaf = IntPtr.Zero;
                stHostCert.wEndLeaf_Len = 0;
            }

            if (stDeviceCert.pEndLeaf != IntPtr.Zero)
            {
                stDeviceCert.pEndLeaf = IntPtr.Zero;
                stDeviceCert.wEndLeaf_Len = 0;
            }

            if (stDeviceCert.pParent != IntPtr.Zero)
            {
                stDeviceCert.pParent = IntPtr.Zero;
                stDeviceCert.wParent_Len = 0;
            }

            if (stDeviceCert.pGrandParent != IntPtr.Zero)
            {
                stDeviceCert.pGrandParent = IntPtr.Zero;
                stDeviceCert.wGrandParent_Len = 0;
            }

            return status;
        }

        /// <summary>
        /// Forwards key number, curve and the three optional arrays directly. A null array goes
        /// through as null with length 0, and a non-null array's length is cast to a byte.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Performs Asymmetric Card-Unilateral Authentication.")]
        public Status_t ISOInternalAuthenticate(
            /* [in] */ byte bPrivKeyNo,
            /* [in] */ byte bCurveID,
            /* [in] */ byte[] aPubBKey,
            /* [in] */ byte[] aOptsA,
            /* [in] */ byte[] aExpRspLen)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ISOInternalAuthenticate(
                m_pDataParams,
                bPrivKeyNo,
                bCurveID,
                aPubBKey,
                (byte)((aPubBKey == null) ? 0 : aPubBKey.Length),
                aOptsA,
                (byte)((aOptsA == null) ? 0 : aOptsA.Length),
                aExpRspLen,
                (byte)((aExpRspLen == null) ? 0 : aExpRspLen.Length));
        }

        /// <summary>
        /// Performs the symmetric authentication. Both capability outputs are allocated at six
        /// bytes before the call because the native side writes into them with no length given.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "The Secure Messaging depends on FirstAuth parameter.\\n\r\n" +
                          "                          EV2_FIRST: The Authentication is intended to be first in transaction.\\n\r\n" +
                          "                          EV2_NON_FIRST: The Authentication is intended for any subsequent authentication after Authenticate First.",
                                             OtherInfo = "AES128 and AES256 key should be used for Authentication. After Authentication, EV2 Secure Messaging is used.")]
        public Status_t AuthenticateEv2(
            /* [in] */ byte bFirstAuth,
            /* [in] */ ushort wOption,
            /* [in] */ ushort wKeyNo,
            /* [in] */ ushort wKeyVer,
            /* [in] */ byte bKeyNoCard,
            /* [in] */ byte[] aDivInput,
            /* [in] */ byte[] aPcdCapsIn,        // input buffer contains 6 bytes[in]
            /* [in/out] */ out byte[] aPcdCapsOut,        // This buffer will hold 6 bytes PCD Capability on completion of the function.[out]
            /* [in/out] */ out byte[] aPdCapsOut)         // This buffer will hold 6 bytes PD Capability on completion of the function.[out]
        {
            aPcdCapsOut = new Byte[6];
            aPdCapsOut = new Byte[6];

            Status_t status = (Status_t)InteropInterface.phalNtagXDna_AuthenticateEv2(
                m_pDataParams,
                bFirstAuth,
                wOption,
                wKeyNo,
                wKeyVer,
                bKeyNoCard,
                aDivInput,
                (byte)((aDivInput == null) ? 0 : aDivInput.Length),
                aPcdCapsIn,
                (byte)((aPcdCapsIn == null) ? 0 : aPcdCapsIn.Length),
                aPcdCapsOut,
                aPdCapsOut);

            // The outputs are kept only when the status equals a default-constructed Status_t and
            // bFirstAuth is nonzero. For example, bFirstAuth = 1 with that status keeps both
            // six-byte arrays, while bFirstAuth = 0 nulls them whatever the status.
            if (!status.Equals(new Status_t()) || bFirstAuth.Equals((byte)0))
            {
                aPcdCapsOut = null;
                aPdCapsOut = null;
            }

            return status;
        }

        #endregion

        #region Secure Messaging
        /// <summary>
        /// Sends aData with bCommMode, bOffset and bCmdCtrIncr to the native apply routine. The
        /// protected result is copied out of native memory, so aResponse is null for a rejected
        /// status or an empty result.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform application of Protection mode to Plain data", 
            OtherInfo = "The ProcessSM_Apply is used for applying secure messaging to a command before sending it to the target device.")]
        public Status_t ProcessSM_Apply(
            /* [in] */ byte bCommMode,
            /* [in] */ byte bOffset,
            /* [in] */ byte bCmdCtrIncr,
            /* [in] */ byte[] aData,
            /* [in/out] */ out byte[] aResponse)
        {
            // Pointer and length start at zero, so if the native call leaves them unset,
            // MarshalCopy sees length 0 and returns null.
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ProcessSMApply(
                m_pDataParams,
                bCommMode,
                bOffset,
                bCmdCtrIncr,
                aData,
                (byte)((aData == null) ? 0 : aData.Length),
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Passes the received data and communication mode to the native remove routine and copies
        /// out the resulting plain data. aResponse is null when MarshalCopy does not accept the
        /// status or the result is empty.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform verification and removal of Protection from data",
            OtherInfo = "The ProcessSM_Remove is used for removing and validating secure messaging from a response received from a target device.")]
        public Status_t ProcessSM_Remove(
            /* [in] */ byte bCommMode,
            /* [in] */ byte[] aData,
            /* [in/out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ProcessSMRemove(
                m_pDataParams,
                bCommMode,
                aData,
                (byte)((aData == null) ? 0 : aData.Length),
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        #endregion
        #region Configuration
        #region Extended Configuration
        /// <summary>
        /// Returns the raw bytes from the native call without converting them to a number, so
        /// callers decode the value themselves. aMemInfo is null for a rejected status or an empty
        /// result.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", 
            OtherInfo = "Response Will be of 3 bytes with LSB first. Ex: If the free memory available is 7592 bytes, then\r\n" +
                              "                              7592 in Hex will be 0x001F10. The output buffer will have 10 1F 00.", Message = "Returns the free memory available on the card.")]
        public Status_t FreeMem(
            /* [out] */ out Byte[] aMemInfo)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_FreeMem(
                m_pDataParams,
                ref ptrResponse,
                ref respLength);

            aMemInfo = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// aData must be non-null, because its Length is read with no null check before anything is
        /// sent. The bytes are copied into a new array so the caller's array is not the one passed
        /// to native code. The length is cast to a byte.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA","NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Performs SetConfiguration to configures several aspects of the card or the application.")]
        public Status_t SetConfiguration(
            /* [in] */ byte bOption,
            /* [in] */ byte[] aData)
        {
            byte[] aConfigData = new Byte[aData.Length];
            aData.CopyTo(aConfigData, 0);

            return (Status_t)InteropInterface.phalNtagXDna_SetConfiguration(
                m_pDataParams,
                bOption,
                aConfigData,
                (byte)aConfigData.Length);
        }

        /// <summary>
        /// bOption and bExchangeOption go through unchanged. The returned configuration bytes are
        /// copied only for an accepted status with a nonzero length.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Performs GetConfiguration to retrieve configuration aspects of the card or the application.")]
        public Status_t GetConfiguration(
            /* [in] */ byte bOption,
            /* [in] */ byte bExchangeOption,
            /* [in/out] */ out byte[] aData)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetConfiguration(
                m_pDataParams,
                bOption,
                bExchangeOption,
                ref ptrResponse,
                ref respLength);

            aData = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Like SetConfiguration, it copies aConfigList, which must be non-null, before the call.
        /// bConfCount is sent separately and is not compared with the list length here.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Performs ActivateConfiguration to abolish a deferred configuration.")]
        public Status_t ActivateConfiguration(
            /* [in] */ byte bConfCount,
            /* [in] */ byte[] aConfigList)
        {
            byte[] pConfig = new Byte[aConfigList.Length];
            aConfigList.CopyTo(pConfig, 0);

            return (Status_t)InteropInterface.phalNtagXDna_ActivateConfiguration(
                m_pDataParams,
                bConfCount,
                pConfig,
                (byte)pConfig.Length);
        }
        #endregion
        #endregion

        #region Card Information
        /// <summary>
        /// Calls the option-taking native function with option 0, which makes it equivalent to the
        /// overload below with bOption = 0.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", 
            OtherInfo = "Response Information includes Hardware, Software and Production Related Information.", Message = "Returns manufacturing related data of the tag.")]
        public Status_t GetVersion(
            /* [in/out] */ out Byte[] aVerInfo)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetVersion(
                m_pDataParams,
                0,
                ref ptrResponse,
                ref respLength);

            aVerInfo = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Same as the overload above, but forwards the caller's option byte.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "Response Information includes Hardware, Software and Production Related Information.\nResponse includes FabID based on bOption information", Message = "Returns manufacturing related data of the tag.")]
        public Status_t GetVersion(
            /* [in] */ byte bOption,
            /* [in/out] */ out Byte[] aVerInfo)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetVersion(
                m_pDataParams,
                bOption,
                ref ptrResponse,
                ref respLength);

            aVerInfo = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Fetches the UID from the native side and by default trims it. With boOnlyUID false, the
        /// full native result is returned.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Returns the Unique Identifier of the tag.")]
        public Status_t GetCardUID(
            /* [in/out] */ out Byte[] aUID, bool boOnlyUID = true)
        {
            Status_t status;
            IntPtr ptrUID = IntPtr.Zero;
            ushort uidLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetCardUID(
                m_pDataParams,
                ref ptrUID,
                ref uidLen);

            // The copy happens first. Any trimming below works on the managed copy, never on
            // native memory.
            aUID = MarshalCopy(status, ptrUID, uidLen);
            // If boOnlyUID is true, UID without control information will be returned.
            if (boOnlyUID == true)
            {
                if (aUID != null)
                {
                    // Only results whose length is not seven are trimmed: the bytes from index 2
                    // onward are shifted to the start, and the array shrinks by two. A 9-byte
                    // result therefore becomes its last 7 bytes, while a 7-byte result is returned
                    // as is.
                    if (aUID.Length != 0x07)
                    {
                        Array.Copy(aUID, 2, aUID, 0, (aUID.Length - 2));
                        Array.Resize(ref aUID, (aUID.Length - 2));
                    }
                }
            }
            return status;
        }
        #endregion

        #region AES Key and Key Application Setting Management
        /// <summary>
        /// Overload without a key policy: null is passed for pKeyPolicy. The diversification length
        /// is derived from aDivInput, with null counting as 0.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Depending on the currently selected AID, this command updates a key of the application AKS (Active Key Set) or CryptoRequest Keys.")]
        public Status_t ChangeKey(
            /* [in] */ ushort wOption,
            /* [in] */ ushort wCurrKeyNo,
            /* [in] */ ushort wCurrKeyVer,
            /* [in] */ ushort wNewKeyNo,
            /* [in] */ ushort wNewKeyVer,
            /* [in] */ byte bKeyNoCard,
            /* [in] */ byte[] aDivInput)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ChangeKey(
                m_pDataParams,
                wOption,
                wCurrKeyNo,
                wCurrKeyVer,
                wNewKeyNo,
                wNewKeyVer,
                bKeyNoCard,
                null,
                aDivInput,
                (byte)((aDivInput == null) ? 0 : aDivInput.Length));
        }

        /// <summary>
        /// Same as the overload above, but forwards aKeyPolicy. Its size is not passed, so it must
        /// match what the native side expects.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Depending on the currently selected AID, this command updates a key of the application AKS (Active Key Set) or CryptoRequest Keys.")]
        public Status_t ChangeKey(
            /* [in] */ ushort wOption,
            /* [in] */ ushort wCurrKeyNo,
            /* [in] */ ushort wCurrKeyVer,
            /* [in] */ ushort wNewKeyNo,
            /* [in] */ ushort wNewKeyVer,
            /* [in] */ byte bKeyNoCard,
            /* [in] */ byte[] aKeyPolicy,
            /* [in] */ byte[] aDivInput)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ChangeKey(
                m_pDataParams,
                wOption,
                wCurrKeyNo,
                wCurrKeyVer,
                wNewKeyNo,
                wNewKeyVer,
                bKeyNoCard,
                aKeyPolicy,
                aDivInput,
                (byte)((aDivInput == null) ? 0 : aDivInput.Length));
        }

        /// <summary>
        /// Returns the raw settings bytes chosen by bOption, or null for a rejected status or an
        /// empty result.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Gets Application Key Setting for the application. In addition it returns the number of keys which are configured for the selected application and if applicable the AppKeySetSettings.")]
        public Status_t GetKeySettings(
            /* [in] */  byte bOption,
            /* [in/out] */out Byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetKeySettings(
                m_pDataParams,
                bOption,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// bKeyNo selects the key or keys. The version bytes are copied out unparsed.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Depending on the currently selected AID and given key number parameter, return key version of the key targeted or\r\n" +
                            "                            return all key set versions of the selected application.")]
        public Status_t GetKeyVersion(
            /* [in] */  byte bKeyNo,
            /* [in/out] */out Byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetKeyVersion(
                m_pDataParams,
                bKeyNo,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        #endregion

        #region CA Root Key and Certificate Repository Management
        /// <summary>
        /// Forwards the key-pair parameters unchanged, including the 32-bit usage limit and the
        /// private key number and position pair. Any response bytes are copied into aResponse.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "CommMode of targeted key, or if targeting not yet existing key, default CommMode of the\r\n" +
                              "                              command as defined by Cmd.SetConfiguration.", Message = "Creates or updates a private key entry by generating a key pair or importing a private key.")]
        public Status_t ManageKeyPair(
            /* [in] */ byte bComOption,
            /* [in] */ byte bKeyNo,
            /* [in] */ byte bOption,
            /* [in] */ byte bCurveID,
            /* [in] */ byte[] aKeyPolicy,
            /* [in] */ byte bWriteAccess,
            /* [in] */ uint dwKUCLimit,
            /* [in] */ ushort wPrivKey_No,
            /* [in] */ ushort wPrivKey_Pos,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ManageKeyPair(
                m_pDataParams,
                bComOption,
                bKeyNo,
                bOption,
                bCurveID,
                aKeyPolicy,
                bWriteAccess,
                dwKUCLimit,
                wPrivKey_No,
                wPrivKey_Pos,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// aAccessRights is passed without a length, while aIssuer's length is derived and cast to
        /// a byte. Only a status is returned.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "CommMode of targeted key, or if targeting not yet existing key, default CommMode of the\r\n" +
                              "                              command as defined by Cmd.SetConfiguration.", Message = "Creates or updates a public key entry for storing a CARootKey.")]
        public Status_t ManageCARootKey(
            /* [in] */ byte bComOption,
            /* [in] */ byte bKeyNo,
            /* [in] */ byte bCurveID,
            /* [in] */ byte[] aAccessRights,
            /* [in] */ byte bWriteAccess,
            /* [in] */ ushort wPubKey_No,
            /* [in] */ ushort wPubKey_Pos,
            /* [in] */ byte[] aIssuer)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ManageCARootKey(
                m_pDataParams,
                bComOption,
                bKeyNo,
                bCurveID,
                aAccessRights,
                bWriteAccess,
                wPubKey_No,
                wPubKey_Pos,
                aIssuer,
                (byte)((aIssuer == null) ? 0 : aIssuer.Length));
        }

        /// <summary>
        /// The data length is cast to 16 bits rather than 8, so repository data longer than 255
        /// bytes can be sent.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "CommMode of command as defined by Cmd.SetConfiguration.", Message = "Manages Certificate Repositories.")]
        public Status_t ManageCertRepo(
            /* [in] */ byte bComOption,
            /* [in] */ byte bAction,
            /* [in] */ byte bRepoID,
            /* [in] */ byte[] aData)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ManageCertRepo(
                m_pDataParams,
                bComOption,
                bAction,
                bRepoID,
                aData,
                (ushort)((aData == null) ? 0 : aData.Length));
        }

        /// <summary>
        /// Repository number and data item select what is read. The result is copied raw, or is
        /// null for a rejected status or an empty result.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "Returns information related to certificate repositories", Message = "Perform Certificate Repository Read.")]
        public Status_t ReadCertRepo(
            /* [in] */ byte bOption,
            /* [in] */ byte bRepoID,
            /* [in] */ byte bDataItem,
            /* [in/out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ReadCertRepo(
                m_pDataParams,
                bOption,
                bRepoID,
                bDataItem,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        #endregion

        #region File Management
        /// <summary>
        /// The ISO file ID, access rights and file size arrays are passed without lengths, so
        /// callers must size them as the native side expects. Nothing is validated here.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Creates files for the storage of plain unformatted user data within an existing application on the tag.")]
        public Status_t CreateStdDataFile(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in] */ byte[] aISOFileId,
            /* [in] */ byte bFileOption,
            /* [in] */ byte[] aAccessRights,
            /* [in] */ byte[] aFileSize)
        {
            return (Status_t)InteropInterface.phalNtagXDna_CreateStdDataFile(
                m_pDataParams,
                bOption,
                bFileNo,
                aISOFileId,
                bFileOption,
                aAccessRights,
                aFileSize);
        }

        /// <summary>
        /// The initial counter value is passed as a plain 32-bit integer alongside the
        /// access-rights array.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Creates files for the storage of plain unformatted Counter information.")]
        public Status_t CreateCounterFile(
            /* [in] */ byte bFileNo,
            /* [in] */ byte bFileOption,
            /* [in] */ byte[] aAccessRights,
            /* [in] */ uint dwValue)
        {
            return (Status_t)InteropInterface.phalNtagXDna_CreateCounterFile(
                m_pDataParams,
                bFileNo,
                bFileOption,
                aAccessRights,
                dwValue);
        }
        
        /// <summary>
        /// Copies the returned list of file numbers, or returns null for a rejected status or an
        /// empty list.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Returns the File IDentifiers of all active files within the currently selected application.")]
        public Status_t GetFileIDs(
            /* [in/out] */ out Byte[] aFileId)
        {
            Status_t status;
            IntPtr ptrFileId = IntPtr.Zero;
            ushort idLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetFileIDs(
                m_pDataParams,
                ref ptrFileId,
                ref idLen);

            aFileId = MarshalCopy(status, ptrFileId, idLen);
            return status;
        }

        /// <summary>
        /// Same pattern as GetFileIDs, but for the ISO identifiers.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Returns the ISO File IDentifiers of all active files within the currently selected application.")]
        public Status_t GetISOFileIDs(
            /* [in/out] */ out Byte[] aISOFileId)
        {
            Status_t status;
            IntPtr ptrISOFileId = IntPtr.Zero;
            ushort ISOfileIDLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetISOFileIDs(
                m_pDataParams,
                ref ptrISOFileId,
                ref ISOfileIDLength);

            aISOFileId = MarshalCopy(status, ptrISOFileId, ISOfileIDLength);
            return status;
        }

        /// <summary>
        /// Returns the settings bytes for one file number, unparsed.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Get information on the properties of a specific file.")]
        public Status_t GetFileSettings(
            /* [in] */ byte bFileNo,
            /* [in/out] */ out Byte[] aFSBuffer)
        {
            Status_t status;
            IntPtr ptrFSBuffer = IntPtr.Zero;
            ushort FSBufLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetFileSettings(
                m_pDataParams,
                bFileNo,
                ref ptrFSBuffer,
                ref FSBufLen);

            aFSBuffer = MarshalCopy(status, ptrFSBuffer, FSBufLen);
            return status;
        }

        /// <summary>
        /// bOption and bFileNo pick the counters. The counter bytes are copied out raw.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Get file related counters used for Secure Dynamic Messaging.")]
        public Status_t GetFileCounters(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in/out] */ out Byte[] aFileCounters)
        {
            Status_t status;
            IntPtr ptrFileCounter = IntPtr.Zero;
            ushort FSBufLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_GetFileCounters(
                m_pDataParams,
                bOption,
                bFileNo,
                ref ptrFileCounter,
                ref FSBufLen);

            aFileCounters = MarshalCopy(status, ptrFileCounter, FSBufLen);
            return status;
        }

        /// <summary>
        /// aAccessRights goes without a length, while aAddInfo's length is derived, with null
        /// counting as 0.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", Message = "Changes the access parameters of an existing file.")]
        public Status_t ChangeFileSettings(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in] */ byte bFileOption,
            /* [in] */ byte[] aAccessRights,
            /* [in] */ byte[] aAddInfo)
        {
            return (Status_t)InteropInterface.phalNtagXDna_ChangeFileSettings(
                m_pDataParams,
                bOption,
                bFileNo,
                bFileOption,
                aAccessRights,
                aAddInfo,
                (byte)((aAddInfo == null) ? 0 : aAddInfo.Length));
        }
        #endregion

        #region Data Management
        /// <summary>
        /// aOffset and aLength are passed as byte arrays without conversion, so their width and
        /// byte order follow the native contract. The read bytes are copied only for an accepted
        /// status.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper",
            OtherInfo = "Only ISO/IEC 14443-4 Chaining is supported.", Message = "Reads data from FileType.StandardData.")]
        public Status_t ReadData(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in] */ byte[] aOffset,
            /* [in] */ byte[] aLength,
            /* [in/out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ReadData(
                m_pDataParams,
                bOption,
                bFileNo,
                aOffset,
                aLength,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Writes aData at aOffset. The amount comes from aLength, not from aData.Length.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", 
            OtherInfo = "Only ISO/IEC 14443-4 Chaining is supported.", Message = "Writes data to standard data files.")]
        public Status_t WriteData(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in] */ byte[] aOffset,
            /* [in] */ byte[] aData,
            /* [in] */ byte[] aLength)
        {
            // The native parameter is [In, Out], so the native side may write into the array it
            // receives. Passing a clone keeps the caller's aData unchanged, and a null aData stays
            // null through the conditional operator.
            byte[] inData = (byte[])aData?.Clone();
            return (Status_t)InteropInterface.phalNtagXDna_WriteData(
                m_pDataParams,
                bOption,
                bFileNo,
                aOffset,
                inData,
                aLength);
        }


        /// <summary>
        /// Forwards the increment as a 32-bit value and returns only the status.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Increments the counter file.")]
        public Status_t IncrementCounterFile(
            /* [in] */ byte bOption,
            /* [in] */ byte bFileNo,
            /* [in] */ uint dwIncrValue)
        {
            return (Status_t)InteropInterface.phalNtagXDna_IncrementCounterFile(
                m_pDataParams,
                bOption,
                bFileNo,
                dwIncrValue);
        }
        #endregion

        #region Crypto Operation
        /// <summary>
        /// bInputDataLen is taken from the caller rather than from aInputData.Length, so it must
        /// not exceed the array's size. Source and destination selectors are forwarded unchanged.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest SHA", OtherInfo = "Supports SHA256 and SHA384 SHA Algorithm.")]
        public Status_t CryptoRequest_SHA(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bAlgorithm,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte bResultDst,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestSHA(
                m_pDataParams,
                bOption,
                bOperation,
                bAlgorithm,
                bInputDataSource,
                bResultDst,
                aInputData,
                bInputDataLen,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// bNumBytes is a request. The actual result length is whatever the native side reports,
        /// and aResponse is null when nothing usable returns.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest RNG", OtherInfo = "Generates Random number upto maximum of 128 bytes using NIST SP800-90B with AES256 key.")]
        public Status_t CryptoRequest_RNG(
            /* [in] */ byte bOption,
            /* [in] */ byte bNumBytes,
            /* [in] */ byte bResultDst,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestRNG(
                m_pDataParams,
                bOption,
                bNumBytes,
                bResultDst,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }


        /// <summary>
        /// The input length is again supplied by the caller. The signature bytes come back through
        /// native memory and are copied for accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest ECC Signature generation. The ECC signature generation API supports signing of a data stream or a pre-computed hash", 
            OtherInfo = "Before using this interface, a PrivateKey should be generated or Imported using ManageKeyPair interface with Key-Policy set to CryptoRequest ECC Sign (Action 0x03)")]
        public Status_t CryptoRequest_ECCSign(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bPrivateKeyID,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestECCSign(
                m_pDataParams,
                bOption,
                bOperation,
                bPrivateKeyID,
                bInputDataSource,
                aInputData,
                bInputDataLen,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Returns only a status. The host key and signature lengths are derived from their arrays,
        /// with null counting as 0, while the input length is caller-supplied.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest ECC Signature verification.", OtherInfo = "The ECC signature verification API supports verification of a data stream or data, which has already been hashed"
            )]
        public Status_t CryptoRequest_ECCVerify(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bCurveID,
            /* [in] */ byte[] aHostPubKey,
            /* [in] */ byte[] aSignature,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen)
        {
            return (Status_t)InteropInterface.phalNtagXDna_CryptoRequestECCVerify(
                m_pDataParams,
                bOption,
                bOperation,
                bCurveID,
                aHostPubKey,
                (byte)((aHostPubKey == null) ? 0 : aHostPubKey.Length),
                aSignature,
                (byte)((aSignature == null) ? 0 : aSignature.Length),
                bInputDataSource,
                aInputData,
                bInputDataLen);
        }

        /// <summary>
        /// The host public key length is derived from the array. Any shared-secret bytes the native
        /// side returns are copied into aResponse.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest ECC Diffie-Hellman. The ECC Diffie-Hellman API supports the use of static keys or ephemeral keys. In addition, it allows the shared secret to be generated using a single or two-step approach", 
            OtherInfo = "Before using this interface, a PrivateKey should be generated or Imported using ManageKeyPair interface with Key-Policy set to CryptoRequest ECC DH (Action 0x05)")]
        public Status_t CryptoRequest_ECCDH(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bKeyPairID,
            /* [in] */ byte bSSDestination,
            /* [in] */ byte[] aHostPubKey,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestECCDH(
                m_pDataParams,
                bOption,
                bOperation,
                bKeyPairID,
                bSSDestination,
                aHostPubKey,
                (byte)((aHostPubKey == null) ? 0 : aHostPubKey.Length),
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Only the ICV length is derived; bInputDataLen is forwarded as given. All selector bytes
        /// go through unchanged.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest AES ECB / CBC Encryption or Decryption.", 
            OtherInfo = "The AES primitives supported by a static key are defined by the KeyPolicy set via the ChangeKey command.")]
        public Status_t CryptoRequest_AES(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bPrimitive,
            /* [in] */ byte bKeyID,
            /* [in] */ byte bKeyLen,
            /* [in] */ byte bICVSource,
            /* [in] */ byte[] aICV,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte bResultDst,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestAES(
                m_pDataParams,
                bOption,
                bOperation,
                bPrimitive,
                bKeyID,
                bKeyLen,
                bICVSource,
                aICV,
                (byte)((aICV == null) ? 0 : aICV.Length),
                bInputDataSource,
                bResultDst,
                aInputData,
                bInputDataLen,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// The CMAC signature length comes from aCMACSignature, with null counting as 0, while the
        /// input length is caller-supplied.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest AES CMAC Signing or Verification.", 
            OtherInfo = "The AES API supports the use of static crypto API keys or keys stored in an internal buffer. The AES primitives supported by a static key are defined by the KeyPolicy set via the ChangeKey command.")]
        public Status_t CryptoRequest_AESCMAC(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bPrimitive,
            /* [in] */ byte bKeyID,
            /* [in] */ byte bKeyLen,
            /* [in] */ byte[] aCMACSignature,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestAESCMAC(
                m_pDataParams,
                bOption,
                bOperation,
                bPrimitive,
                bKeyID,
                bKeyLen,
                aCMACSignature,
                (byte)((aCMACSignature == null) ? 0 : aCMACSignature.Length),
                bInputDataSource,
                aInputData,
                bInputDataLen,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Every length here is caller-supplied: per-call nonce, AAD, input and tag lengths, plus
        /// the two 16-bit totals. None of them is checked against the arrays before the call.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest AES AEAD Encryption / Signing or Decryption / Verification.")]
        public Status_t CryptoRequest_AESAEAD(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bPrimitive,
            /* [in] */ byte bKeyID,
            /* [in] */ byte bKeyLen,
            /* [in] */ byte bNonceSource,
            /* [in] */ byte[] aNonce,
            /* [in] */ byte bNonceLen,
            /* [in] */ ushort wTotal_AAdLen,
            /* [in] */ ushort wTotal_InputDataLen,
            /* [in] */ byte bAADSource,
            /* [in] */ byte[] aAAD,
            /* [in] */ byte bAADLen,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [in] */ byte[] aTagData,
            /* [in] */ byte bTagDataLen,
            /* [in] */ byte bResultDst,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestAESAEAD(
                m_pDataParams,
                bOption,
                bOperation,
                bPrimitive,
                bKeyID,
                bKeyLen,
                bNonceSource,
                aNonce,
                bNonceLen,
                wTotal_AAdLen,
                wTotal_InputDataLen,
                bAADSource,
                aAAD,
                bAADLen,
                bInputDataSource,
                aInputData,
                bInputDataLen,
                aTagData,
                bTagDataLen,
                bResultDst,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }


        /// <summary>
        /// Writes aData into the internal buffer chosen by bDestination. The length is derived from
        /// aData and cast to a byte.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest Write Internal Buffer", OtherInfo = "It is possible to write a specific value to an internal buffer using this command option. This allows data to be loaded for use within other crypto API operations.")]
        public Status_t CryptoRequest_WriteInternalBuffer(
            /* [in] */ byte bOption,
            /* [in] */ byte bDestination,
            /* [in] */ byte[] aData)
        {
            return (Status_t)InteropInterface.phalNtagXDna_CryptoRequestWriteInternalBuffer(
                m_pDataParams,
                bOption,
                bDestination,
                aData,
                (byte)((aData == null) ? 0 : aData.Length));
        }

        /// <summary>
        /// The HMAC value's length is derived from aHMac, while the input length comes from the
        /// caller. The digest algorithm and result destination are forwarded unchanged.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest HMAC (Hash-Based Message Authentication Code) Signature generation and verification.", 
            OtherInfo = "It is possible to execute an HMAC calculation using a single command or as a series of commands. Using multiple steps allows the input data to be taken from different sources.The API uses a secure SHAimplementation.")]
        public Status_t CryptoRequest_HMAC(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bPrimitive,
            /* [in] */ byte bDigestAlgo,
            /* [in] */ byte bKeyID,
            /* [in] */ byte bKeyLen,
            /* [in] */ byte[] aHMac,
            /* [in] */ byte bInputDataSource,
            /* [in] */ byte[] aInputData,
            /* [in] */ byte bInputDataLen,
            /* [in] */ byte bResultDst,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestHMAC(
                m_pDataParams,
                bOption,
                bOperation,
                bPrimitive,
                bDigestAlgo,
                bKeyID,
                bKeyLen,
                aHMac,
                (byte)((aHMac == null) ? 0 : aHMac.Length),
                bInputDataSource,
                aInputData,
                bInputDataLen,
                bResultDst,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Salt and info each take a caller-supplied length next to their source selector.
        /// bResultLen requests the output size, and the actual returned size comes from the native
        /// side.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest HKDF (HMAC Key Derivation function) Extract and Expand.", OtherInfo = "HKDF, as defined in RFC5869, requires execution of the extract operation followed by the expand operation.The API uses a secure SHA implementation"
            )]
        public Status_t CryptoRequest_HKDF(
            /* [in] */ byte bOption,
            /* [in] */ byte bOperation,
            /* [in] */ byte bDigestAlgo,
            /* [in] */ byte bKeyID,
            /* [in] */ byte bKeyLen,
            /* [in] */ byte bSaltSource,
            /* [in] */ byte[] aSaltData,
            /* [in] */ byte bSaltDataLen,
            /* [in] */ byte bInfoSource,
            /* [in] */ byte[] aInfoData,
            /* [in] */ byte bInfoDataLen,
            /* [in] */ byte bResultDst,
            /* [in] */ byte bResultLen,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestHKDF(
                m_pDataParams,
                bOption,
                bOperation,
                bDigestAlgo,
                bKeyID,
                bKeyLen,
                bSaltSource,
                aSaltData,
                bSaltDataLen,
                bInfoSource,
                aInfoData,
                bInfoDataLen,
                bResultDst,
                bResultLen,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Sends aData with a derived length. The echoed bytes are read from the native output
        /// pointer, not from aData.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform CryptoRequest ECHO", OtherInfo = "It is possible to have the device echo the command data provided to it. This may be useful to verify system setup."
            )]
        public Status_t CryptoRequest_ECHO(
            /* [in] */ byte bOption,
            /* [in] */ byte[] aData,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CryptoRequestECHO(
                m_pDataParams,
                bOption,
                aData,
                (byte)((aData == null) ? 0 : aData.Length),
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        #endregion

        #region GPIO Management
        /// <summary>
        /// The pause-response data length is cast to 16 bits. The response bytes are copied for
        /// accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform GPIO Management")]
        public Status_t ManageGPIO(
            /* [in] */ ushort wOption,
            /* [in] */ byte bGPIONo,
            /* [in] */ byte bOperation,
            /* [in] */ byte[] aNFCPauseRspData,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ManageGPIO(
                m_pDataParams,
                wOption,
                bGPIONo,
                bOperation,
                aNFCPauseRspData,
                (ushort)((aNFCPauseRspData == null) ? 0 : aNFCPauseRspData.Length),
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }

        /// <summary>
        /// Sends only the option word and copies out the returned GPIO bytes.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", Message = "Perform GPIO read.")]
        public Status_t ReadGPIO(
            /* [in] */ ushort wOption,
            /* [out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_ReadGPIO(
                m_pDataParams,
                wOption,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        #endregion

        #region Iso7816 4 commands
        /// <summary>
        /// aFid is sent without a length, and aDFname's length is derived and cast to a byte. The
        /// FCI bytes returned are copied for accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is supported",
           Message = "Select an application or file.")]
        public Status_t IsoSelectFile(
            /* [in] */ byte bOption,
            /* [in] */ byte bSelector,
            /* [in] */ byte[] aFid,
            /* [in] */ byte[] aDFname,
            /* [in] */ byte bExtendedLenApdu,
            /* [in/out] */out Byte[] aFCI)
        {
            Status_t status;
            IntPtr ptrFCI = IntPtr.Zero;
            ushort FCILen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_IsoSelectFile(
                m_pDataParams,
                bOption,
                bSelector,
                aFid,
                aDFname,
                (byte)((aDFname == null) ? 0 : aDFname.Length),
                bExtendedLenApdu,
                ref ptrFCI,
                ref FCILen);

            aFCI = MarshalCopy(status, ptrFCI, FCILen);
            return status;
        }
        /// <summary>
        /// Delegates to the overload above with bExtendedLenApdu = 0.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is not supported",
            Message = "Select an application or file.")]
        public Status_t IsoSelectFile(
            /* [in] */ byte bOption,
            /* [in] */ byte bSelector,
            /* [in] */ byte[] aFid,
            /* [in] */ byte[] aDFname,
            /* [in/out] */out Byte[] aFCI)
        {
            return IsoSelectFile(bOption, bSelector, aFid, aDFname, 0, out aFCI);
        }

        /// <summary>
        /// dwBytesToRead is 32 bits while bOffset is a single byte. The read data is copied for
        /// accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is supported",
           Message = "Read from a data file.")]
        public Status_t IsoReadBinary(
            /* [in] */ ushort wOption,
            /* [in] */ byte bOffset,
            /* [in] */ byte bSfid,
            /* [in] */ uint dwBytesToRead,
            /* [in] */ byte bExtendedLenApdu,
            /* [in/out] */ out byte[] aResponse)
        {
            Status_t status;
            IntPtr ptrResponse = IntPtr.Zero;
            ushort respLength = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_IsoReadBinary(
                m_pDataParams,
                wOption,
                bOffset,
                bSfid,
                dwBytesToRead,
                bExtendedLenApdu,
                ref ptrResponse,
                ref respLength);

            aResponse = MarshalCopy(status, ptrResponse, respLength);
            return status;
        }
        /// <summary>
        /// Delegates with bExtendedLenApdu = 0.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is not supported",
          Message = "Read from a data file.")]
        public Status_t IsoReadBinary(
            /* [in] */ ushort wOption,
            /* [in] */ byte bOffset,
            /* [in] */ byte bSfid,
            /* [in] */ uint dwBytesToRead,
            /* [in/out] */ out byte[] aResponse)
        {
            return IsoReadBinary(wOption, bOffset, bSfid, dwBytesToRead, 0, out aResponse);
        }

        /// <summary>
        /// aData is passed directly, without a clone, to a native parameter marked [In, Out]. Its
        /// length is cast to 16 bits.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is supported",
           Message = "Write to a data file.")]
        public Status_t IsoUpdateBinary(
            /* [in] */ byte bOffset,
            /* [in] */ byte bSfid,
            /* [in] */ byte bExtendedLenApdu,
            /* [in] */ byte[] aData)
        {
            return (Status_t)InteropInterface.phalNtagXDna_IsoUpdateBinary(
                m_pDataParams,
                bOffset,
                bSfid,
                bExtendedLenApdu,
                aData,
                (ushort)((aData == null) ? 0 : aData.Length));
        }
        /// <summary>
        /// Delegates to the four-argument overload, passing 0 for bExtendedLenApdu.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "Extended Length APDU is supported",
           Message = "Write to a data file.")]
        public Status_t IsoUpdateBinary(
            /* [in] */ byte bOffset,
            /* [in] */ byte bSfid,
            /* [in] */ byte[] aData)
        {
            return IsoUpdateBinary(bOffset, bSfid, 0, aData);
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// wValue is passed by reference, so the native call writes the configuration value back
        /// into the caller's variable.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.",
            Message = "Get the configuration like Force usage of ShortLengthAPDU and to retrieve additional information.")]
        public Status_t GetConfig(
            /* [in] */ ushort wConfig,
            /* [in] */ ref UInt16 wValue)
        {
            return (Status_t)InteropInterface.phalNtagXDna_GetConfig(
                m_pDataParams,
                wConfig,
                ref wValue);
        }

        /// <summary>
        /// Sets one configuration word and returns only the status.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.", 
            Message = "Set the configuration like Force usage of ShortLengthAPDU and to update additional information.")]
        public Status_t SetConfig(
            /* [in] */ ushort wConfig,
            /* [in] */ ushort wValue)
        {
            return (Status_t)InteropInterface.phalNtagXDna_SetConfig(
                m_pDataParams,
                wConfig,
                wValue);
        }

        /// <summary>
        /// Passes only the parameter block; any session state it clears lives on the native side.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 413", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.",
            Message = "Reset the authentication state. Clears existing session keys and set the state to not authenticated.")]
        public Status_t ResetAuthentication()
        {
            return (Status_t)InteropInterface.phalNtagXDna_ResetAuthentication(m_pDataParams);
        }

        /// <summary>
        /// aSDMReadCtr is passed without a length. The UID length is derived and cast to a byte,
        /// the input length is cast to 16 bits, and the MAC is copied for accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.", 
            Message = "Performs computation of SDM MAC information. Supports MAC Calculation using AES128 and AES 256 key type.")]
        public Status_t CalculateMACSDM(
            /* [in] */ byte bSdmOption,
            /* [in] */ UInt16 wKeyNo_SDMMac,
            /* [in] */ UInt16 wKeyVer_SDMMac,
            /* [in] */ byte[] aUid,
            /* [in] */ byte[] aSDMReadCtr,
            /* [in] */ byte[] aInData,
            /* [out] */out byte[] aSDMMAC)
        {
            Status_t status;
            IntPtr ptrSDMMAC = IntPtr.Zero;
            ushort SDMMACLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_CalculateMACSDM(
                    m_pDataParams,
                    bSdmOption,
                    wKeyNo_SDMMac,
                    wKeyVer_SDMMac,
                    aUid,
                    (byte)((aUid == null) ? 0 : aUid.Length),
                    aSDMReadCtr,
                    aInData,
                    (ushort)((aInData == null) ? 0 : aInData.Length),
                    ref ptrSDMMAC,
                    ref SDMMACLen);

            aSDMMAC = MarshalCopy(status, ptrSDMMAC, SDMMACLen);
            return status;
        }

        /// <summary>
        /// Both lengths are derived and cast to 16 bits, with null arrays counting as 0. Only a
        /// status is returned.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", OtherInfo = "This is an utility method for internal purpose of the library.",
            Message = "Performs verification of SDM Signature information.")]
        public Status_t VerifySDMSignature(
            /* [in] */ UInt16 wPubKeyNo_SDMSig,
            /* [in] */ UInt16 wPubKeyPos_SDMSig,
            /* [in] */ byte[] aInData,
            /* [in] */ byte[] aSignature)
        {
            return (Status_t)InteropInterface.phalNtagXDna_VerifySDMSignature(
                    m_pDataParams,
                    wPubKeyNo_SDMSig,
                    wPubKeyPos_SDMSig,
                    aInData,
                    (ushort)((aInData == null) ? 0 : aInData.Length),
                    aSignature,
                    (ushort)((aSignature != null) ? aSignature.Length : 0));
        }

        /// <summary>
        /// aEncData goes to a native parameter marked [In, Out] and is not cloned. The plaintext
        /// arrives through native memory and is copied for accepted statuses.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.",
            Message = "Performs decryption of SDM File Data. Supports decryption using AES128 and AES 256 key type.")]
        public Status_t DecryptSDMENCFileData(
            /* [in] */ byte bSdmOption,
            /* [in] */ UInt16 wKeyNo_SDMEnc,
            /* [in] */ UInt16 wKeyVer_SDMEnc,
            /* [in] */ byte[] aUid,
            /* [in] */ byte[] aSDMReadCtr,
            /* [in] */ byte[] aEncData,
            /* [out] */out byte[] aPlainData)
        {
            Status_t status;
            IntPtr ptrPlainData = IntPtr.Zero;
            ushort PlainDataLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_DecryptSDMENCFileData(
                   m_pDataParams,
                   bSdmOption,
                   wKeyNo_SDMEnc,
                   wKeyVer_SDMEnc,
                   aUid,
                   (byte)((aUid == null) ? 0 : aUid.Length),
                   aSDMReadCtr,
                   aEncData,
                   (ushort)((aEncData == null) ? 0 : aEncData.Length),
                   ref ptrPlainData,
                   ref PlainDataLen);

            aPlainData = MarshalCopy(status, ptrPlainData, PlainDataLen);
            return status;
        }

        /// <summary>
        /// Takes a key number and version plus the encrypted bytes. The decrypted data is copied
        /// out with MarshalCopy.
        /// </summary>
        [ObsariaRdLib("NTAG X DNA", "NTAG 424 DNA", "NTAG 424 DNA TagTamper", OtherInfo = "This is an utility method for internal purpose of the library.",
            Message = "Performs decryption of SDM PICC Data. Supports decryption using AES128 and AES 256 key type.")]
        public Status_t DecryptSDMPICCData(
            /* [in] */ UInt16 wKeyNo,
            /* [in] */ UInt16 wKeyVer,
            /* [in] */ byte[] aEncData,
            /* [out] */out byte[] aPlainData)
        {
            Status_t status;
            IntPtr ptrPlainData = IntPtr.Zero;
            ushort PlainDataLen = 0;

            status = (Status_t)InteropInterface.phalNtagXDna_DecryptSDMPICCData(
                    m_pDataParams,
                    wKeyNo,
                    wKeyVer,
                    aEncData,
                    (ushort)((aEncData == null) ? 0 : aEncData.Length),
                    ref ptrPlainData,
                    ref PlainDataLen);

            aPlainData = MarshalCopy(status, ptrPlainData, PlainDataLen);
            return status;
        }
        #endregion

        #region Local methods

        /// <summary>
        /// Turns a native pointer and length into a managed array, returning null otherwise. It
        /// only copies and releases nothing, so whatever owns the native memory keeps owning it.
        /// </summary>
        private Byte[] MarshalCopy(Status_t oStatus, IntPtr pBuffer, int dwLength)
        {
            // Copies are made only for success, success with chaining, or the 7816 general error
            // status, and only when dwLength is positive. For example, SUCCESS with length 0
            // returns null, and SUCCESS with length 16 returns a 16-byte copy.
            if ((oStatus.Equals(Error_Gen.SUCCESS) || oStatus.Equals(Error_Gen.SUCCESS_CHAINING)
                      || (oStatus.Equals(Error.DF_7816_GEN_ERROR))) && (dwLength > 0))
            {
                Byte[] aBuffer = null;
                // A null pointer with a positive length also yields null rather than a copy
                // attempt.
                if (pBuffer != IntPtr.Zero && dwLength != 0)
                {
                    aBuffer = new Byte[dwLength];
                    Marshal.Copy(pBuffer, aBuffer, 0, dwLength);
                }

                return aBuffer;
            }

            return null;
        }

        /// <summary>
        /// Pins a buffer for the native call and keeps its handle in aHandles, to be freed after
        /// the call.
        /// </summary>
        private static IntPtr PinBuffer(List<GCHandle> aHandles, byte[] aBuffer)
        {
            // The pinned handle keeps the array from moving until Free is called. The caller must
            // free every handle added to aHandles, or the array stays pinned.
            GCHandle handle = GCHandle.Alloc(aBuffer, GCHandleType.Pinned);
            aHandles.Add(handle);
            return handle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Wraps a certificate in a five-byte header: a two-byte tag chosen by bCompression, a 0x82
        /// marker, then the length high byte first. aCertificate must be non-null, because its
        /// Length is read right away.
        /// </summary>
        private byte[] EncodeCertificate(byte bCompression, byte[] aCertificate)
        {
            // The output is allocated once at its final size, so a 300-byte certificate gives a
            // 305-byte result.
            byte[] aEncodedCert = new byte[5 + aCertificate.Length];
            int index = 0;

            // First encode the propietary tag
            byte[] aTag = bCompression == 0 ?
                new byte[] { 0x7f, 0x21 } : new byte[] { 0x7F, 0x22 };
            // bCompression 0 selects the first tag pair, and any other value selects the second.
            Array.Copy(aTag, 0, aEncodedCert, 0, aTag.Length);
            index += aTag.Length;

            // Encode the certificate length
            ushort uLen = (ushort)aCertificate.Length;
            // 0x82 is the BER long-form marker meaning the length follows in two bytes. For a
            // 300-byte certificate (0x012C), the header continues 82 01 2C.
            Array.Copy(new byte[] { (byte)0x82 }, 0, aEncodedCert, index, 1);
            index++;
            Array.Copy(new byte[] { (byte)((uLen & 0xFF00) >> 8) }, 0, aEncodedCert, index, 1);
            index++;
            Array.Copy(new byte[] { (byte)((uLen & 0x00FF)) }, 0, aEncodedCert, index, 1);
            index++;

            // Cert A
            Array.Copy(aCertificate, 0, aEncodedCert, index, aCertificate.Length);
            // After this step index equals aEncodedCert.Length, which confirms that the header and
            // body fill the buffer exactly.
            index += aCertificate.Length;

            // The caller pins this new array and passes its length to the native struct; the
            // original certificate array is not modified.
            return aEncodedCert;
        }

        #endregion
    }
}
