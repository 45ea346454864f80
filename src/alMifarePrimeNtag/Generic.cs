using System;
using System.Runtime.InteropServices;


namespace BraviNor.alMifarePrimeNtag
{
    public abstract class Generic
    {
        /// <summary>
        /// The block lengths below are public constants for callers and are not used by the methods
        /// shown; only SIG_LENGTH sizes a buffer here.
        /// </summary>
        public const byte    READ_BLOCK_LENGTH                       = 16;
        public const byte    WRITE_BLOCK_LENGTH                      = 4;
        public const byte    COMPWRITE_BLOCK_LENGTH                  = 16;
        /// <summary>
        /// This must equal the number of bytes ReadSign copies out of the native signature buffer.
        /// </summary>
        public const byte    SIG_LENGTH                              = 56;
        public const byte    DES_BLOCK_SIZE                          = 8;        
        public const byte    DES_KEY_LENGTH                          = 16;

        /// <summary>
        /// Holds the pinned native parameter block that m_pDataParams exposes; a derived class is
        /// expected to allocate it before any command method is called.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_AuthenticateEv2")]
        private static extern ushort
        phalMfprimeNtag_AuthenticateEv2(
            IntPtr pDataParams,
            byte bFirstAuth,
            ushort wOption,
            ushort wKeyNo,
            ushort wKeyVer,
            byte bKeyNoCard,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 8)] byte[] pDivInput,
            byte bDivLen,
            byte bLenPcdCapsIn,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)] byte[] bPcdCapsIn,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] [Out] byte[] bPcdCapsOut,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] [Out] byte[] bPdCapsOut
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_SetConfiguration")]
        private static extern ushort
        phalMfprimeNtag_SetConfiguration(
            IntPtr pDataParams,
            byte bOption,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pData,
            byte bDataLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_GetVersion")]
        private static extern ushort
        phalMfprimeNtag_GetVersion(
            IntPtr pDataParams,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 28)] [Out] byte[] pVerInfo
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ChangeKey")]
        private static extern ushort
        phalMfprimeNtag_ChangeKey(
            IntPtr pDataParams,
            ushort wOption,
            ushort wOldKeyNo,
            ushort wOldKeyVer,
            ushort wNewKeyNo,
            ushort wNewKeyVer,
            byte bKeyNoCard,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 8)] byte[] pDivInput,
            byte bDivLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_GetKeyVersion")]
        private static extern ushort
        phalMfprimeNtag_GetKeyVersion(
            IntPtr pDataParams,
            byte bKeyNo,           
            byte bKeySetNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] [Out] byte[] pKeyVersion,
            ref byte bRxLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_GetFileSettings")]
        private static extern ushort
        phalMfprimeNtag_GetFileSettings(
            IntPtr pDataParams,
            byte bFileNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 35)] [Out] byte[] pFSBuffer,
            ref byte bBufferLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_GetFileCountersSDM")]
        private static extern ushort
        phalMfprimeNtag_GetFileCountersSDM(
            IntPtr pDataParams,
            byte bOption,
            byte bFileNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 10)] [Out] byte[] pFSBuffer,
            ref byte bBufferLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ChangeFileSettings")]
        private static extern ushort
        phalMfprimeNtag_ChangeFileSettings(
            IntPtr pDataParams,
            byte bCommMode,
            byte bFileNo,
            byte bFileOption,
            byte[] pAccessRights,
            byte bNumAddARs,
            byte[] pAddARs
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ChangeFileSettingsSDM")]
        private static extern ushort
        phalMfprimeNtag_ChangeFileSettingsSDM(
            IntPtr pDataParams,
            byte bOption,
            byte bFileNo,
            byte bFileOption,
            byte[] pAccessRights,
            byte bSdmOptions,
            byte[] pSdmAccessRights,
            byte[] pVCUIDOffset,
            byte[] pSDMReadCtrOffset,
            byte[] pSDMMACInputOffset,
            byte[] pSDMMACOffset
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ReadData")]
        private static extern ushort
        phalMfprimeNtag_ReadData(
            IntPtr pDataParams,
            byte bOption,
            byte bIns,
            byte bFileNo,
            byte[] pOffset,
            byte[] pLength,
            ref IntPtr ppRxdata,
            ref UInt16 pRxdataLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_WriteData")]
        private static extern ushort
        phalMfprimeNtag_WriteData(
            IntPtr pDataParams,
            byte bOption,
            byte bIns,
            byte bFileNo,
            byte[] pOffset,
            byte[] pTxData,
            byte[] pTxDataLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_IsoSelectFile")]
        private static extern ushort
        phalMfprimeNtag_IsoSelectFile(
            IntPtr pDataParams,
            byte bOption,
            byte bSelector,
            byte[] pFid,
            byte[] pDFname,
            byte bDFnameLen,
            byte bExtendedLenApdu,
            ref IntPtr ppFCI,
            ref ushort pwFCILen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_IsoReadBinary")]
        private static extern ushort
        phalMfprimeNtag_IsoReadBinary(
            IntPtr pDataParams,
            ushort  wOption,
            byte bOffset,
            byte bSfid,
            UInt32 dwBytesToRead,
            byte bExtendedLenApdu,
            ref IntPtr pRxBuffer,
            ref UInt32 pBytesRead
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_IsoUpdateBinary")]
        private static extern ushort
        phalMfprimeNtag_IsoUpdateBinary(
            IntPtr pDataParams,
            byte bOffset,
            byte bSfid,
            byte bExtendedLenApdu,
            byte[] pData,
            UInt32 dwDataLen
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ReadSign")]
        private static extern ushort
        phalMfprimeNtag_ReadSign(
            IntPtr pDataParams,
            byte    bAddr,
            ref IntPtr pSignature
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_GetConfig")]
        private static extern ushort
        phalMfprimeNtag_GetConfig(
            IntPtr pDataParams,
            [MarshalAs(UnmanagedType.U2)] ushort wConfig,
            ref UInt16 pValue
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_SetConfig")]
        private static extern ushort
        phalMfprimeNtag_SetConfig(
            IntPtr pDataParams,
            [MarshalAs(UnmanagedType.U2)] ushort wConfig,
            [MarshalAs(UnmanagedType.U2)] ushort wValue
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_ResetAuthentication")]
        private static extern ushort
        phalMfprimeNtag_ResetAuthentication(
            IntPtr pDataParams
            );

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_CalculateMACSDM")]
        private static extern ushort
        phalMfprimeNtag_CalculateMACSDM(
            IntPtr pDataParams,
            ushort wOption,
            byte bSdmOption,
            [MarshalAs(UnmanagedType.U2)] ushort wSDMFileReadKeyNo,
            [MarshalAs(UnmanagedType.U2)] ushort wSDMFileReadKeyVer,
            [MarshalAs(UnmanagedType.U2)] ushort wRamKeyNo,
            [MarshalAs(UnmanagedType.U2)] ushort wRamKeyVer,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 10)] byte[] pDivInput,
            byte bDivInputLen,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 12)] byte[] pUid,
            byte bUidLen,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 8)] byte[] pSDMReadCtr,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 14)] byte[] pIndata,
            [MarshalAs(UnmanagedType.U2)] ushort wInDataLen,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 8)] [Out] byte[] pRespMac
            );

        /// <summary>
        /// This command performs the authentication with Mifare primeNtag and thus enables encrypted communication between the Terminal and the IC. In case it was requested from the Card it also retrieves the Encrypted
        /// PDcap2 and PCDcap2 and decrypts both.
        /// </summary>
        /// <param name="bFirstAuth">Indicates whether this is the first authentication or a consequent one</param>
        /// <param name="wOption">Send Option</param>
        /// <param name="wKeyNo">Authentication Key Number</param>
        /// <param name="wKeyVer">Authentication Key Version</param>
        /// <param name="bKeyNoCard">Card Key Nummber</param>
        /// <param name="pDivInput">KDF input</param>
        /// <param name="bPcdCapsIn">Capability vector of the PCD, length of the array determines the number of bytes in the capability vector.</param>
        /// <param name="bPcdCapsOut">Capability vector of the PCD</param>
        /// <param name="bPdCapsOut">Capability vector of the PD</param>
        /// <returns></returns>
        public Status_t AuthenticateEv2(
            byte bFirstAuth,
            UInt16 wOption,
            UInt16 wKeyNo,
            UInt16 wKeyVer,
            byte bKeyNoCard,
            byte[] pDivInput,
            byte[] bPcdCapsIn,
            out byte[] bPcdCapsOut,
            out byte[] bPdCapsOut
            )
        {
            // The two capability outputs are allocated at 6 bytes to match the SizeConst of the
            // native out arrays; they are returned even when authentication fails.
            bPcdCapsOut = new byte[6];
            bPdCapsOut = new byte[6];
            // The diversification and PCD capability lengths come from the arrays and are cast to
            // byte, with null sent as length 0; arrays over 255 bytes would wrap.
            return (Status_t)phalMfprimeNtag_AuthenticateEv2((m_pDataParams), bFirstAuth, wOption, wKeyNo, wKeyVer, bKeyNoCard, pDivInput, (byte)((pDivInput == null) ? 0 : pDivInput.Length), (byte)((bPcdCapsIn == null) ? 0 : bPcdCapsIn.Length), bPcdCapsIn, bPcdCapsOut, bPdCapsOut);
        }

        /// <summary>
        ///  This command enables the application developer to configure some options of the Mifare primeNtag.
        /// </summary>
        /// <param name="bOption">Option Bit</param>
        /// <param name="pData">Data payload</param>
        /// <returns>Status code</returns>
        public Status_t SetConfiguration(
            byte   bOption,
            byte[] pData
            )
        {
            if (pData != null)
            {
                // The payload is copied before the call, so the native side works on a private
                // array and the caller's array is left as it was.
                byte[] copy = new byte[pData.Length];
                pData.CopyTo(copy, 0);
                // The length is cast to byte, so a payload of 256 bytes or more would be sent with
                // a wrapped length.
                return (Status_t)phalMfprimeNtag_SetConfiguration(m_pDataParams, bOption, copy, (byte)copy.Length);
            }
            else
            {
                // A null payload is sent as a null pointer with length 0.
                return (Status_t)phalMfprimeNtag_SetConfiguration(m_pDataParams, bOption, null, (byte)(0));
            }
        }

        /// <summary>
        /// This command returns manufacturing related data of the Mifare primeNtag.
        /// </summary>
        /// <param name="pVerInfo">Will contain 28 byte long Version Info</param>
        /// <returns>Operation status</returns>
        public Status_t GetVersion(
            out byte[] pVerInfo
            )
        {
            // The version buffer is a fixed 28 bytes, matching the native SizeConst; it is not
            // trimmed afterward.
            pVerInfo = new byte[28];
            return (Status_t)phalMfprimeNtag_GetVersion(m_pDataParams, pVerInfo);
        }

        /// <summary>
        /// This command allows to change the authentication key.
        /// </summary>
        /// <param name="wOption">Send Option</param>
        /// <param name="wKeyNo">Outdated Card Key Index</param>
        /// <param name="wKeyVer">The key version of the outdated key</param>
        /// <param name="wNewKeyNo">New Card Key Index</param>
        /// <param name="wNewKeyVer">New Card Key version</param>
        /// <param name="bKeyNoCard">Target Keyslot</param>
        /// <param name="pDivInput">KDF input</param>
        /// <returns>Status code</returns>
        public Status_t ChangeKey(
            UInt16 wOption,
            UInt16 wKeyNo,
            UInt16 wKeyVer,
            UInt16 wNewKeyNo,
            UInt16 wNewKeyVer,
            byte bKeyNoCard,
            byte[] pDivInput
            )
        {
            // A null diversification input is sent with length 0; otherwise its length is cast to
            // byte.
            return (Status_t)phalMfprimeNtag_ChangeKey(m_pDataParams, wOption, wKeyNo, wKeyVer, wNewKeyNo, wNewKeyVer, bKeyNoCard, pDivInput, (byte)((pDivInput == null) ? 0 : pDivInput.Length));
        }

        /// <summary>
        /// This command returns the current value of the key version for the specified KeyNo.
        /// </summary>
        /// <param name="bKeyNo" > Specifies the Card Key Index whose version shall be retrieved</param >
        /// <param name="bKeySetNo" > Value for check configuration: Must be initialized to ‘0x00’; all other values are invalid for Mifare primeNtag Standard IC.</param >
        /// <param name="pResponse" > Pointer to the Card Key Versions Response. </param >
        /// <returns></returns >
        public Status_t GetKeyVersion(
            byte bKeyNo,
            byte bKeySetNo,
            out byte[] pResponse
            )
        {
            pResponse = new byte[16];
            byte respLen = 0;
            Status_t sts = (Status_t)phalMfprimeNtag_GetKeyVersion(m_pDataParams, bKeyNo, bKeySetNo, pResponse, ref respLen);
            // The native call reports how many of the 16 bytes it filled, and the array is shrunk
            // to that count; when nothing is written, respLen stays 0 and the caller gets an empty
            // array, not null.
            Array.Resize(ref pResponse, respLen);
            return sts;
        }

        /// <summary>
        /// Gets the Settings of a file
        /// </summary>
        /// <param name="bFileNo">File Index</param>
        /// <param name="pFSBuffer">Response data</param>
        /// <returns>Operation status code</returns>
        public Status_t GetFileSettings(
            byte bFileNo,
            out byte[] pFSBuffer
            )
        {
            byte bBufferLen = 0;

            /* Allocate space for the buffer */
            pFSBuffer = new byte[35];

            /* Call Get File Setting API */
            Status_t sts = (Status_t)phalMfprimeNtag_GetFileSettings(m_pDataParams, bFileNo, pFSBuffer, ref bBufferLen);

            // The 35-byte buffer is trimmed to the length the card returned, whatever the status;
            // if the call fails without setting the length, the result is an empty array.
            Array.Resize(ref pFSBuffer, bBufferLen);
            return sts;
        }

        /// <summary>
        /// This command returns the current values of the file counters for the specified file.
        /// </summary>
        /// <param name="bOption" > 
        /// PHAL_MFPRIMENTAG_SDM_READCTR
        /// PHAL_MFPRIMENTAG_SDM_READCTR_NT4H2421Gx
        /// </param >
        /// <param name="bFileNo" >  
        /// File Index
        /// </param >
        /// <param name="pFSBuffer" > Response data</param>
        /// <returns>Operation status code</returns>
        public Status_t GetFileCountersSDM(
            byte bOption,
            byte bFileNo,
            out byte[] pFSBuffer
            )
        {
            byte bBufferLen = 0;

            /* Allocate space for the buffer */
            pFSBuffer = new byte[10];

            /* Call Get File Counter API */
            Status_t sts = (Status_t)phalMfprimeNtag_GetFileCountersSDM(m_pDataParams, bOption, bFileNo, pFSBuffer, ref bBufferLen);

            // The 10-byte buffer is trimmed to the reported counter length, so a failed call that
            // leaves bBufferLen at 0 yields an empty array.
            Array.Resize(ref pFSBuffer, bBufferLen);
            return sts;
        }

        /// <summary>
        /// Changes specific settings of a File.
        /// </summary>
        /// <param name="bCommMode">Specifies the ChangeFileSettings command</param>
        /// <param name="bFileNo">File Number</param>
        /// <param name="bCommSett">Communication settings</param>
        /// <param name="pAccessRights">Access Permissions of the File</param>
        /// <param name="bNumAddArs">Number of additional Access configurations</param>
        /// <param name="pAddArs">Additional Access Permissions of the File</param>
        /// <returns></returns>
        public Status_t ChangeFileSettings(
            byte      bCommMode,
            byte      bFileNo,
            byte      bCommSett,
            byte[]    pAccessRights,
            byte      bNumAddArs,
            byte[]    pAddArs
            )
        {
            /* Initialize new arrays with null */
            byte[] pTxAccessRights = null;
            // Each non-null argument is sent as a fresh copy, and a null one stays null;
            // bNumAddArs is passed as given and is not derived from pAddArs.Length.
            byte[] pAddEntry = null;

            /* Copy contents from input to the newarray */

            if (pAccessRights == null)
            {
                // This branch is reached only when pAccessRights is null, and it reads
                // pAddArs.Length, so pAddArs must be non-null here.
                pAddEntry = new byte[pAddArs.Length];
                pAddArs.CopyTo(pAddEntry, 0);
                return (Status_t)phalMfprimeNtag_ChangeFileSettings(m_pDataParams, bCommMode, bFileNo, bCommSett, pTxAccessRights, bNumAddArs, pAddEntry);
            }
            else if (pAddArs == null)
            {
                pTxAccessRights = new byte[pAccessRights.Length];
                pAccessRights.CopyTo(pTxAccessRights, 0);
                // pAddEntry is still null in this branch, so no additional access rights are sent.
                return (Status_t)phalMfprimeNtag_ChangeFileSettings(m_pDataParams, bCommMode, bFileNo, bCommSett, pTxAccessRights, bNumAddArs, pAddEntry);
            }
            else
            {
                pTxAccessRights = new byte[pAccessRights.Length];
                pAddEntry = new byte[pAddArs.Length];
                pAccessRights.CopyTo(pTxAccessRights, 0);
                pAddArs.CopyTo(pAddEntry, 0);
                return (Status_t)phalMfprimeNtag_ChangeFileSettings(m_pDataParams, bCommMode, bFileNo, bCommSett, pTxAccessRights, bNumAddArs, pAddEntry);
            }
        }


        /// <summary>
        /// Changes the File Settings of a Standard File.
        /// </summary>
        /// <param name="bOption">specifies the command to change the SDM Options</param>
        /// <param name="bFileNo">File Number</param>
        /// <param name="bFileOption">File Command</param>
        /// <param name="pAccessRights">Shall point to the 16-bit standard Access Rights Access Rights</param>
        /// <param name="bSdmOptions">Shall point to a single SDM Options</param>
        /// <param name="pSdmAccessRights">Shall point to the 16-bit SDM Access Rights</param>
        /// <param name="pVCUIDOffset">Shall point to a 3-byte integer that denotes the offset of the UID in the Standard Data File.This field is only present if the UID mirror is enabled</param>
        /// <param name="pSDMReadCtrOffset">Shall point to a 3-byte integer that denotes the offset of the SDMReadCtr mirror in the Standard Data File.This field is only present 
        /// 	if the SDMReadCtr mirror is enabled by SDMOptions.</param>
        /// <param name="pSDMmacInputOffset">Shall point to a 3-byte integer that denotes the offset of the data input string to be used for the SDMMAC calculation in the Standard Data File.
        /// 	This field is only present if SDMOptions.SDMRead. CtrRetrieval = '0b', and if either PICC Data or file data MAC protection are used</param>
        /// <param name="pSDMmacOffset">Shall point to a 3-byte integer that denotes the offset at which to mirror the SDMMAC in the Standard Data File</param>
        /// <returns></returns>
        public Status_t ChangeFileSettingsSDM(
            byte      bOption,
            byte      bFileNo,
            byte      bFileOption,
            byte[]    pAccessRights,
            byte      bSdmOptions,
            byte[]    pSdmAccessRights,
            byte[]    pVCUIDOffset,
            byte[]    pSDMReadCtrOffset,
            byte[]    pSDMmacInputOffset,
            byte[]    pSDMmacOffset
            )
        {
            /* Initialize new arrays with null */
            byte[] pTxAccessRights = null;
            // Each optional field is copied only when present; a null field is passed as a null
            // pointer, which is how an absent offset is sent.
            byte[] pTxSdmAccessRights = null;
            byte[] pTxVCUIDOffset = null;
            byte[] pTxSDMReadCtrOffset = null;
            byte[] pTxSDMmacInputOffset = null;
            byte[] pTxSDMmacOffset = null;

            /* Copy contents from input to the newarray */
            if (pAccessRights != null)
            {
                pTxAccessRights = new byte[pAccessRights.Length];
                pAccessRights.CopyTo(pTxAccessRights, 0);
            }

            if (pSdmAccessRights != null)
            {
                pTxSdmAccessRights = new byte[pSdmAccessRights.Length];
                pSdmAccessRights.CopyTo(pTxSdmAccessRights, 0);
            }

            if (pVCUIDOffset != null)
            {
                pTxVCUIDOffset = new byte[pVCUIDOffset.Length];
                pVCUIDOffset.CopyTo(pTxVCUIDOffset, 0);
            }

            if (pSDMReadCtrOffset != null)
            {
                pTxSDMReadCtrOffset = new byte[pSDMReadCtrOffset.Length];
                pSDMReadCtrOffset.CopyTo(pTxSDMReadCtrOffset, 0);
            }

            if (pSDMmacInputOffset != null)
            {
                pTxSDMmacInputOffset = new byte[pSDMmacInputOffset.Length];
                pSDMmacInputOffset.CopyTo(pTxSDMmacInputOffset, 0);
            }

            if (pSDMmacOffset != null)
            {
                pTxSDMmacOffset = new byte[pSDMmacOffset.Length];
                pSDMmacOffset.CopyTo(pTxSDMmacOffset, 0);
            }

            // The arrays are passed without lengths, so their sizes must match what the native
            // side expects for each field, as the parameter docs above describe.
            return (Status_t)phalMfprimeNtag_ChangeFileSettingsSDM(m_pDataParams, bOption, bFileNo, bFileOption, pTxAccessRights, bSdmOptions, pTxSdmAccessRights, pTxVCUIDOffset, pTxSDMReadCtrOffset, pTxSDMmacInputOffset, pTxSDMmacOffset);
        }


        /*!
         * \brief See phalMfprimeNtag_ReadData
         */
        public Status_t ReadData(
                                    byte bOption,
                                    byte bIns,
                                    byte bFileNo,
                                    byte[] pOffset,
                                    byte[] pLength,
                                    out byte[] pRxdata
                                 )
        {
            IntPtr ppRxdata = IntPtr.Zero;

            UInt16 pRxdataLen = 0;

            /* Call Read Data API */
            Status_t sts = (Status_t)phalMfprimeNtag_ReadData(m_pDataParams, bOption, bIns, bFileNo, pOffset, pLength, ref ppRxdata, ref pRxdataLen);

            // Only the returned length is checked before copying; ppRxdata points into memory held
            // by the native library, so the bytes are copied out at once. When the length is zero,
            // pRxdata is null rather than an empty array.
            if (pRxdataLen != 0)
            {
                pRxdata = new byte[pRxdataLen];
                // The UInt16 length converts implicitly to the int count that Marshal.Copy needs,
                // so at most 65535 bytes are copied.
                Marshal.Copy(ppRxdata, pRxdata, 0, pRxdataLen);
            }
            else
            {
                pRxdata = null;
            }
            
            return sts;
        }

        /*!
         * \brief See phalMfprimeNtag_WriteData
         */
        public Status_t WriteData(
                                   byte bOption,
                                   byte bIns,
                                   byte bFileNo,
                                   byte[] pOffset,
                                   byte[] pTxData,
                                   byte[] pTxDataLen
                                  )
        {
            // The offset, data and length arrays are each sent as a copy, or as null when absent;
            // the length is a caller-supplied byte array, not derived from pTxData.
            byte[] pData = null;
            byte[] pOffset1 = null;
            byte[] pTxDataLen1 = null;

            if (pTxData != null)
            {
                pData = new byte[pTxData.Length];
                pTxData.CopyTo(pData, 0);
            }

            if (pOffset != null)
            {
                pOffset1 = new byte[pOffset.Length];
                pOffset.CopyTo(pOffset1, 0);
            }

            if (pTxDataLen != null)
            {
                pTxDataLen1 = new byte[pTxDataLen.Length];
                pTxDataLen.CopyTo(pTxDataLen1, 0);
            }

            return (Status_t)phalMfprimeNtag_WriteData(m_pDataParams, bOption, bIns, bFileNo, pOffset1, pData, pTxDataLen1);
        }

        /*!
         * \brief See phalMfprimeNtag_IsoSelectFile (without ExtendedLength)
         */
        public Status_t IsoSelectFile(
                                        byte bOption,
                                        byte bSelector,
                                        byte[] pFid,
                                        byte[] pDFname,
                                        out byte[] pFCI
                                      )
        {
            IntPtr ppFCI = IntPtr.Zero;
            ushort pwFCILen = 0;

            // For a null DF name, both the pointer and the length sent are zero, so the native
            // side sees no name.
            byte    bDFnameLen = 0;
            // This overload always uses short-length APDUs; the overload that takes
            // bExtendedLenApdu lets the caller choose.
            byte    bExtendedLenApdu = 0;

            if (pDFname != null)
            {
                // The DF name length is cast to byte, so a name longer than 255 bytes would be
                // sent with a wrapped length.
                bDFnameLen = (byte)pDFname.Length;
            }

            Status_t sts = (Status_t)phalMfprimeNtag_IsoSelectFile(m_pDataParams, bOption, bSelector, pFid, pDFname, bDFnameLen, bExtendedLenApdu, ref ppFCI, ref pwFCILen);

            // Both the pointer and the length must be set before copying; a success status with no
            // FCI returned gives null.
            if (ppFCI != System.IntPtr.Zero && pwFCILen != 0)
            {
                pFCI = new byte[pwFCILen];
                Marshal.Copy(ppFCI, pFCI, 0, pwFCILen);
            }
            else
            {
                pFCI = null;
            }

            return sts;
        }

        /*!
         * \brief See phalMfprimeNtag_IsoSelectFile (with ExtendedLength)
         */
        public Status_t IsoSelectFile(
                                        byte bOption,
                                        byte bSelector,
                                        byte[] pFid,
                                        byte[] pDFname,
                                        byte    bExtendedLenApdu,
                                        out byte[] pFCI
                                      )
        {
            IntPtr ppFCI = IntPtr.Zero;
            UInt16 pwFCILen = 0;
            byte    bDFnameLen = 0;

            if (pDFname != null)
            {
                bDFnameLen = (byte)pDFname.Length;
            }

            Status_t sts = (Status_t)phalMfprimeNtag_IsoSelectFile(m_pDataParams, bOption, bSelector, pFid, pDFname, bDFnameLen, bExtendedLenApdu, ref ppFCI, ref pwFCILen);

            if (ppFCI != System.IntPtr.Zero && pwFCILen != 0)
            {
                pFCI = new byte[pwFCILen];
                Marshal.Copy(ppFCI, pFCI, 0, pwFCILen);
            }
            else
            {
                pFCI = null;
            }

            return sts;
        }

        /*!
         * \brief See phalMfprimeNtag_IsoReadBinary (without ExtendedLength)
         */
        public Status_t IsoReadBinary(
                                        UInt16 wOption,
                                        byte bOffset,
                                        byte bSfid,
                                        byte bBytesToRead,
                                        out byte[] pRxBuffer
                                      )
        {
            IntPtr Buffer = IntPtr.Zero;

            UInt32 pBytesRead = 0;
            // A short APDU is used here, and the byte read count is widened to UInt32 to fit the
            // shared native signature.
            byte    bExtendedLenApdu = 0;

            Status_t sts = (Status_t)phalMfprimeNtag_IsoReadBinary(m_pDataParams, wOption, bOffset, bSfid, bBytesToRead, bExtendedLenApdu, ref Buffer, ref pBytesRead);

            // The native library owns the receive buffer, so the data is copied out only when both
            // the pointer and the count are non-zero; otherwise the result is null.
            if (Buffer != System.IntPtr.Zero && pBytesRead != 0)
            {
                pRxBuffer = new byte[pBytesRead];
                // The UInt32 count is cast to int for Marshal.Copy, so counts above int.MaxValue
                // would not convert correctly; the byte overload can request at most 255 bytes.
                Marshal.Copy(Buffer, pRxBuffer, 0, (int)pBytesRead);
            }
            else
            {
                pRxBuffer = null;
            }

            return sts;
        }

        /*!
         * \brief See phalMfprimeNtag_IsoReadBinary (with ExtendedLength)
         */
        public Status_t IsoReadBinary(
                                        UInt16 wOption,
                                        byte bOffset,
                                        byte bSfid,
                                        UInt32 bBytesToRead,
                                        byte bExtendedLenApdu,
                                        out byte[] pRxBuffer
                                    )
        {
            IntPtr Buffer = IntPtr.Zero;

            UInt32 pBytesRead = 0;

            Status_t sts = (Status_t)phalMfprimeNtag_IsoReadBinary(m_pDataParams, wOption, bOffset, bSfid, bBytesToRead, bExtendedLenApdu, ref Buffer, ref pBytesRead);

            if (Buffer != System.IntPtr.Zero && pBytesRead != 0)
            {
                pRxBuffer = new byte[pBytesRead];
                Marshal.Copy(Buffer, pRxBuffer, 0, (int)pBytesRead);
            }
            else
            {
                pRxBuffer = null;
            }

            return sts;
        }

        /*!
         * \brief See phalMfprimeNtag_IsoUpdateBinary (without ExtendedLength)
         */
        public Status_t IsoUpdateBinary(
                                        byte bOffset,
                                        byte bSfid,
                                        byte[] pData
                                        )
        {
            // A short APDU is always used here; the data length is sent as uint, so null data
            // means a length of 0.
            byte bExtendedLenApdu = 0;
            return (Status_t)phalMfprimeNtag_IsoUpdateBinary(m_pDataParams, bOffset, bSfid, bExtendedLenApdu, pData, (uint)((pData == null) ? 0 : pData.Length));
        }
        

        /*!
         * \brief See phalMfprimeNtag_IsoUpdateBinary (with ExtendedLength)
         */
        public Status_t IsoUpdateBinary(
                                        byte bOffset,
                                        byte bSfid,
                                        byte bExtendedLenApdu,
                                        byte[] pData
                                        )
        {
            return (Status_t)phalMfprimeNtag_IsoUpdateBinary(m_pDataParams, bOffset, bSfid, bExtendedLenApdu, pData, (uint)((pData == null) ? 0 : pData.Length));
        }

        /// <summary>
        /// This command retrieves the plugged NFCSig signature.
        /// </summary>
        /// <param name="bAddr">Address, 0 - Reader 1 - Cloud</param>
        /// <param name="pSignature">ECC signature</param>
        /// <returns></returns>
        public Status_t ReadSign(
            byte bAddr,
            out byte[] pSignature
            )
        {
            IntPtr tempPtr = IntPtr.Zero;
            Status_t sts = (Status_t)phalMfprimeNtag_ReadSign(m_pDataParams, bAddr, ref tempPtr);
            // The pointer is only read on success; on any other status, tempPtr may still be
            // IntPtr.Zero, and copying from it would fault.
            if (sts.Equals(Error_Gen.SUCCESS))
            {
                // The signature bytes belong to native memory, so they are copied into a managed
                // array before the next native call can reuse that memory.
                pSignature = new byte[SIG_LENGTH];
                // The 56 bytes copied here equal SIG_LENGTH, the size of the array allocated on
                // the line above, so the two must change together.
                Marshal.Copy(tempPtr, pSignature, 0, 56);
            }
            else
            {
                pSignature = null;
            }
            return sts;
        }

        /// <summary>
        /// This command gets configuration
        /// </summary>
        /// <param name="wConfig">Config Option</param>
        /// <param name="pValue">Receives the current value of the configuration.</param>
        /// <returns></returns>
        public Status_t GetConfig(
            UInt16 wConfig,
            ref UInt16 pValue
            )
        {
            return (Status_t)phalMfprimeNtag_GetConfig(m_pDataParams, wConfig, ref pValue);
        }


        /*!
         * \brief See phalMfprimeNtag_SetConfig
         */
        public Status_t SetConfig(
                                    UInt16 wConfig,
                                    UInt16 wValue
                                 )
        {
            return (Status_t)phalMfprimeNtag_SetConfig(m_pDataParams, wConfig, wValue);
        }

        /// <summary>
        /// This command is needed to reset the mifareprimeNtag authentication and clear
        /// the internal state from a previously successful authentication.
        /// </summary>
        /// <returns></returns>
        public Status_t ResetAuthentication()
        {
            return (Status_t)phalMfprimeNtag_ResetAuthentication(m_pDataParams);
        }

        /// <summary>
        /// This command calculates SDM MAC after an Anticolllision process.
        /// </summary>
        /// <param name="wOption">Option byte</param>
        /// <param name="bSdmOption">Shall be set to PHAL_MFPRIMENTAG_SDMOption_3</param>
        /// <param name="wSDMFileReadKeyNo">Key number of file key used for SDM mac calculation.</param>
        /// <param name="wSDMFileReadKeyVer">Version number of file key used for SDM</param>
        /// <param name="pDivInput">KDF Input, applieble only if PICC keys are used</param>
        /// <param name="pUid">7 Byte array. In case of Two/Three level Anti collision, lower two/one byte should be set to 0. (Eg: if 7-byte UID is "04 02 02 03 00 00 00"; input bUid argument should be 0x03 0x00 0x00)</param>
        /// <param name="pSDMReadCtr">3 Byte array. SDM file counter</param>
        /// <param name="pIndata">Encoded indata with place holder</param>
        /// <param name="wInDataLen">Length of Encoded indata</param>
        /// <param name="pRespMac">SDM calculated mac</param>
        /// <returns>Operation Status</returns>
        public Status_t CalculateMACSDM(
                            UInt16 wOption,
                            byte    bSdmOption,
                            UInt16 wSDMFileReadKeyNo,
                            UInt16 wSDMFileReadKeyVer,                          
                            byte[] pDivInput,
                            byte[] pUid,
                            byte[] pSDMReadCtr,
                            byte[] pIndata,
                            ushort wInDataLen,                           
                            out byte[] pRespMac)
        {
            // The MAC buffer is a fixed 8 bytes to match the SizeConst of the native out
            // parameter; the native side writes into it and it is returned even when the status is
            // not success.
            pRespMac = new byte[8];
            // The plain overload never uses a RAM key, so both its number and version are fixed at
            // zero; callers needing a RAM key must use the other overload.
            ushort wRamKeyNo = 0x00;
            ushort wRamKeyVer = 0x00;
            // The diversification and UID lengths come from the arrays themselves and are cast to
            // byte, so arrays longer than 255 bytes wrap around; for example, 260 bytes would be
            // sent as length 4. wInDataLen is passed as given and is not checked against
            // pIndata.Length.
            return (Status_t)phalMfprimeNtag_CalculateMACSDM(m_pDataParams, wOption, bSdmOption, wSDMFileReadKeyNo, wSDMFileReadKeyVer, wRamKeyNo, wRamKeyVer, pDivInput, (byte)((pDivInput == null) ? 0 : pDivInput.Length), pUid, (byte)((pUid == null) ? 0 : pUid.Length), pSDMReadCtr, pIndata, wInDataLen, pRespMac);
        }

        /// <summary>
        /// This command calculates SDM MAC after an Anticolllision process with RAM Key
        /// </summary>
        /// <param name="bSdmOption">Shall be set to PHAL_MFPRIMENTAG_SDMOption_3</param>
        /// <param name="wSDMFileReadKeyNo">Key number of file key used for SDM mac calculation.</param>
        /// <param name="wSDMFileReadKeyVer">Version number of file key used for SDM</param>
        /// <param name="wRamKeyNo">Card Key Index</param>
        /// <param name="wRamKeyVer">Card Key version</param>
        /// <param name="pUid">7 Byte array. In case of Two/Three level Anti collision, lower two/one byte should be set to 0. (Eg: if 7-byte UID is "04 02 02 03 00 00 00"; input bUid argument should be 0x03 0x00 0x00)</param>
        /// <param name="pSDMReadCtr">3 Byte array. SDM file counter</param>
        /// <param name="pIndata">Encoded indata with place holder</param>
        /// <param name="wInDataLen">Length of Encoded indata</param>
        /// <param name="pRespMac">SDM calculated mac</param>
        /// <returns>Operation Status</returns>
        public Status_t CalculateMACSDM(
                                            byte bSdmOption,
                                            UInt16 wSDMFileReadKeyNo,
                                            UInt16 wSDMFileReadKeyVer,
                                            UInt16 wRamKeyNo,
                                            UInt16 wRamKeyVer,
                                            byte[] pUid,
                                            byte[] pSDMReadCtr,
                                            byte[] pIndata,
                                            ushort wInDataLen,
                                            out byte[] pRespMac)
        {
            pRespMac = new byte[8];
            // 0xFFFF is the option value this overload sends to mark the RAM-key path, and no
            // diversification input is passed, so pDivInput is null and its length is 0.
            ushort wOption = 0xFFFF;
            // The RAM key number and version are forwarded here, while the other overload always
            // sends zero for both; pUid length is derived from the array, and a null UID is sent
            // with length 0.
            return (Status_t)phalMfprimeNtag_CalculateMACSDM(m_pDataParams, wOption, bSdmOption, wSDMFileReadKeyNo, wSDMFileReadKeyVer, wRamKeyNo, wRamKeyVer, null, 0, pUid, (byte)((pUid == null) ? 0 : pUid.Length), pSDMReadCtr, pIndata, wInDataLen, pRespMac);
        }

        /// <summary>
        /// The native handle passed to every call is the address of the object pinned by
        /// m_pDataParamsInt, so the handle must be allocated as pinned and stay allocated for as
        /// long as any method here can run; a freed or unpinned handle makes this getter throw or
        /// hand the library a stale address.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                // AddrOfPinnedObject is read on every access rather than cached, so each native
                // call receives the current address of the pinned parameter block.
                return m_pDataParamsInt.AddrOfPinnedObject();
            }

        }

    }
}
