using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.Hal
{
    /// <summary>
    /// This is a generic class of HAL function to communicate with NFC and Contact Reader IC
    /// </summary>
    public class DUT : Generic
    {
        /// <summary>
        /// Pack = 1 and sequential layout make this struct mirror the native byte layout with no
        /// padding. Changing field order or types breaks the size check done by native init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// HAL ID .Not used
            /// </summary>
            public ushort wId;
            /// <summary>
            /// points to the BAL Init params.Not used
            /// </summary>
            public IntPtr pBalDataParams;
            /// <summary>
            /// slot number of the reader
            /// </summary>
            public byte bSlotNumber;
            /// <summary>
            /// Not used
            /// </summary>
            public byte bTxLastBits;
            /// <summary>
            /// pointer where the data to be transmitted is stored
            /// </summary>
            public IntPtr pTxBuffer;
            /// <summary>
            /// Size of transmit buffer
            /// </summary>
            public ushort wTxBufSize;
            /// <summary>
            /// length of the data to be transmitted
            /// </summary>
            public ushort wTxBufLen;
            /// <summary>
            /// Not used
            /// </summary>
            public ushort wTxBufStart;
            /// <summary>
            /// pointer to receive the response from reader
            /// </summary>
            public IntPtr pRxBuffer;
            /// <summary>
            /// Size of the rx buffer
            /// </summary>
            public ushort wRxBufSize;
            /// <summary>
            /// length of the data received
            /// </summary>
            public ushort wRxBufLen;
            /// <summary>
            /// starting address of the rx buffer
            /// </summary>
            public ushort wRxBufStartPos;
            /// <summary>
            /// Not used
            /// </summary>
            public ushort wTxBufStartPos;
            /// <summary>
            /// HAL passes this information to PHBAL to handle either sam/iso7816 smartcards.
            /// </summary>
            public byte bCardType;
            /// <summary>
            /// internal variable. Used only when 10.591 MBd communication speed is used.
            /// </summary>
            public ushort wFdtPc;
        }

        /// <summary>
        /// Used to decide the reader IC type
        /// </summary>
        public enum ReaderType : int
        {
            UNKNOWN = 0,
            PN7462AU = 1,
            PN7640 = 2,
            PN7642 = 3,
            RC663 = 0x80,
            PN5180 = 0x81,
            PN5190 = 0x82
        }

        /// <summary>
        /// Used by DUT_InitReader
        /// </summary>
        public enum Init_Reader : int
        {
            /// <summary>
            /// This shares the value 0xb001 with CONTACTLESS, so both names send the same command
            /// code.
            /// </summary>
            [Obsolete("the current flag is obsolete and will be removed. Use CONTACTLESS flag.")]
            DUT_HAL_INIT = 0xb001,
            /// <summary>
            /// Contactless interface
            /// </summary>
            CONTACTLESS = 0xb001,
            /// <summary>
            /// ISO7816 contact interface
            /// </summary>
            CONTACT_CARD = 0xb010,
            /// <summary>
            /// I2C interface
            /// </summary>
            I2C = 0x6001,
        }

        /// <summary>
        /// The tag processing that is to be performed
        /// </summary>
        public enum TsProcesing
        {
            /// <summary>
            /// Get maximum responses
            /// </summary>
            GET_MAX_RESPS = 0,
            /// <summary>
            /// Resolve only 1 TS
            /// </summary>
            ONE_TS_ONLY = 1,
            /// <summary>
            /// Return the tag handle
            /// </summary>
            GET_TAG_HANDLE = 2,
        }

        /// <summary>
        /// Valid EEPROM Tags/Area
        /// </summary>
        public enum EEPROM_Tag : ushort
        {
            /// <summary>
            /// User area of EEPROM
            /// </summary>
            USER_AREA = 0x10,
            /// <summary>
            /// Secure Lib. area of EEPROM
            /// </summary>
            SECURE_LIB_AREA = 0x11,
            /// <summary>
            /// IC Configuration area of EEPROM
            /// </summary>
            IC_CONFIGURATION_AREA = 0x12,
            /// <summary>
            /// RF configuration area of EEPROM
            /// </summary>
            RF_CONFIGURATION_AREA = 0x20,
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Init(IntPtr pDataParams, ushort wSizeOfDataParams, IntPtr pBalDataParams, byte bSlotNumber, IntPtr pTxBuffer, ushort wTxBufSize, IntPtr pRxBuffer, ushort wRxBufSize);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_InitReader(IntPtr pDataParams, ushort Cmd);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_GetVersion(IntPtr pDataParams, ref byte pProductVer, ref ushort pMajor, ref byte pMinor, ref ushort pPatch_Dev, IntPtr pVersionString, ref ushort pVersionLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_GetVersion_NFC(IntPtr pDataParams, ref byte pProductVer, ref ushort pMajor, ref byte pMinor, ref ushort pPatch_Dev, IntPtr pVersionString, ref ushort pVersionLen);


        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_GetVersion_CompiledInfo(IntPtr pDataParams, IntPtr pResponse, ref ushort pRspLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_GetVersion_ReaderIcType(IntPtr pDataParams, IntPtr pResponse, ref ushort pRspLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_GetReaderStatus(IntPtr pDataParams, ref IntPtr ppReaderStatus, ref ushort pReaderStatusLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_Read_Register(IntPtr pDataParams, UInt32 dwRegAddr, ref UInt32 pRegData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_Write_Register(IntPtr pDataParams, UInt32 dwRegAddr, UInt32 dwRegData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_FieldOn(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_FieldOff(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_FieldReset(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_Read_EEPROM(IntPtr pDataParams, ushort wOption, UInt32 dwAddr_ProtIndex, UInt32 dwNoOfBytesToRead, ref IntPtr ppResponse, ref ushort pRespLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_RdOps_Write_EEPROM(IntPtr pDataParams, ushort wOption, UInt32 dwStartAddr, Byte[] pData, ushort wDataLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_Exchange(IntPtr pDataParams, ushort wOption, Byte[] pTxBuff, ushort wTxLen, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_SetConfig(IntPtr pDataParams, ushort wConfig, ushort wValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_GetConfig(IntPtr pDataParams, ushort wConfig, ref ushort pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_ApplyProtocolSettings(IntPtr pDataParams, Byte bCardType);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_Wait(IntPtr pDataParams, Byte bUnit, ushort wTimeout);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_MfcAuthenticate(IntPtr pDataParams, Byte bBlockNo, Byte bKeyType, Byte[] pKey, Byte[] pUid);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_Execute(IntPtr pDataParams, Byte bCmd, ushort wOption, Byte[] pTxBuff, ushort wTxLen, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_MfcAuthenticateKeyNo(IntPtr pDataParams, Byte bBlockNo, Byte bKeyType, ushort wKeyNo, ushort wKeyVer, Byte[] pUid);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_Transmit(IntPtr pDataParams, ushort wOption, Byte[] pTxBuff, ushort wTxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_Receive(IntPtr pDataParams, ushort wOption,ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_I18000p3m3Inventory(IntPtr pDataParams, Byte[] pSelCmd, Byte bSelCmdLen, Byte bNumValidBitsinLastByte, Byte[] pBeginRndCmd, Byte bTSprocessing, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_HAL_I18000p3m3ResumeInventory(IntPtr pDataParams, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_Activate(IntPtr pDataParams, IntPtr pAtr, ref ushort usAtrLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_ColdReset(IntPtr pDataParams, IntPtr pAtr, ref ushort usAtrLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_WarmReset(IntPtr pDataParams, IntPtr pAtr, ref ushort usAtrLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_StopClock(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_StartClock(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_Deactivate(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_PresenceCheck(IntPtr pDataParams, ref Byte pCardInserted);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_TransmitData(IntPtr pDataParams, Byte[] pTxBuff, ushort wTxLen, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_CC_SendPPS(IntPtr pDataParams, Byte bOption, Byte[] pPPS, IntPtr pRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_Exchange(IntPtr pDataParams, ushort wOption, ushort wSlaveAddr, Byte[] pTxBuff, ushort wTxLen, ushort wBytesToRead, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_Transmit(IntPtr pDataParams, ushort wOption, ushort wSlaveAddr, Byte[] pTxBuff, ushort wTxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_Receive(IntPtr pDataParams, ushort wOption, ushort wSlaveAddr, ushort wBytesToRead, ref IntPtr ppRxBuff, ref ushort pRxLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_Start(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_Stop(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_DUT_Cmd_I2C_RepeatedStart(IntPtr pDataParams);

        private Byte[] aTxBuffer;
        private GCHandle pTxBuffer;
        private Byte[] aRxBuffer;
        private GCHandle pRxBuffer;
        private const int RESERVED_BUFFER_LEN = 11;

        /// <summary>
        /// Initializes the reader object
        /// </summary>
        /// <param name="oBal">BAL communication object</param>
        /// <param name="bSlotNumber">Reader slot number</param>
        /// <param name="wTxBufferSize">tx buffer size</param>
        /// <param name="wRxBufferSize">rx buffer size</param>
        /// <returns></returns>
        public Status_t Init(Bal.Generic oBal, byte bSlotNumber, int wTxBufferSize, int wRxBufferSize)
        {
            // Every buffer gets RESERVED_BUFFER_LEN extra bytes on top of the requested size,
            // capped at 65535 because the native size parameter is a ushort. For example, 256
            // requested becomes 267, while 65530 requested becomes 65535, not 65541.
            if ((wTxBufferSize + RESERVED_BUFFER_LEN) > 65535)
                wTxBufferSize = 65535;
            else
                wTxBufferSize += RESERVED_BUFFER_LEN;

            // The receive size follows the same rule: add the reserved bytes, then cap at 65535 so
            // the ushort cast below cannot wrap.
            if ((wRxBufferSize + RESERVED_BUFFER_LEN) > 65535)
                wRxBufferSize = 65535;
            else
                wRxBufferSize += RESERVED_BUFFER_LEN;

            // Handles from an earlier Init are released before new arrays are pinned. Calling Init
            // again therefore does not leak pinned memory, but native code must no longer use the
            // old addresses.
            if (pTxBuffer.IsAllocated) pTxBuffer.Free();
            if (pRxBuffer.IsAllocated) pRxBuffer.Free();

            aTxBuffer = new byte[wTxBufferSize];
            aRxBuffer = new byte[wRxBufferSize];

            // The arrays stay pinned for the life of this object, or until the next Init, because
            // native code keeps these addresses in its data params and writes to them during later
            // calls.
            pTxBuffer = GCHandle.Alloc(aTxBuffer, GCHandleType.Pinned);
            pRxBuffer = GCHandle.Alloc(aRxBuffer, GCHandleType.Pinned);

            // The size passed is the managed Pack = 1 layout of DataParams_t, which lets native
            // code check it against its own struct size.
            return new Status_t(phhalHw_DUT_Init(m_pDataParams, (ushort)Marshal.SizeOf(typeof(DataParams_t)), oBal.m_pDataParams, bSlotNumber, pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize, pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize));
        }

        /// <summary>
        /// Initializes the reader object
        /// </summary>
        /// <param name="wDataParamSize">size of the DatraParams_t structure</param>
        /// <param name="oBal">BAL communication object</param>
        /// <param name="bSlotNumber">Reader slot number</param>
        /// <param name="wTxBufferSize">Number of bytes to be allocated to transmit buffer</param>
        /// <param name="aTxBuffer">pointer to the transmit buffer</param>
        /// <param name="wRxBufferSize">Number of bytes to be allocated to receive buffer</param>
        /// <param name="aRxBuffer">pointer to the receive buffer</param>
        /// <returns></returns>
        public Status_t Init(int wDataParamSize, Bal.Generic oBal, byte bSlotNumber, int wTxBufferSize, byte[] aTxBuffer, int wRxBufferSize, byte[] aRxBuffer)
        {
            // This overload uses arrays supplied by the caller with no reserved bytes added and no
            // size check. The sizes passed must not exceed the real array lengths, and are
            // truncated to ushort.
            if (pTxBuffer.IsAllocated) pTxBuffer.Free();
            if (pRxBuffer.IsAllocated) pRxBuffer.Free();
            // The caller's arrays are pinned here and stay pinned until the next Init or
            // finalization, so the caller must not expect them to move or be freed earlier.
            pTxBuffer = GCHandle.Alloc(aTxBuffer, GCHandleType.Pinned);
            pRxBuffer = GCHandle.Alloc(aRxBuffer, GCHandleType.Pinned);
            // wDataParamSize is passed as given, not taken from Marshal.SizeOf, so the caller is
            // responsible for matching the native struct size.
            return new Status_t(phhalHw_DUT_Init(m_pDataParams, (ushort)wDataParamSize, oBal.m_pDataParams, bSlotNumber, pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize, pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize));
        }

        /// <summary>
        /// Initializes the selected reader interface
        /// </summary>
        /// <param name="eInitCmd">selected reader interface</param>
        /// <returns>STATUS_SUCCESS if initialization succeeds, reader status error otherwise</returns>
        public Status_t DUT_InitReader(Init_Reader eInitCmd)
        {
            return new Status_t(phhalHw_DUT_InitReader(m_pDataParams, (ushort)eInitCmd));
        }

        /// <summary>
        /// Gets the version number of the reader library embedded
        /// </summary>
        /// <param name="bProductVer">"P" or "D" if secured SQ reader library is embedded, "R" otherwise</param>
        /// <param name="wMajor">Major version number of the reader library </param>
        /// <param name="bMinor">Minor version number of the reader library</param>
        /// <param name="wPatch_Dev">Patch version number of the reader library</param>
        /// <param name="aVersionString">Reader library version string</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        [Obsolete("The current method is obsolete and will be removed. Use GetVersion method.")]
        public Status_t DUT_GetVersion(out byte bProductVer, out ushort wMajor, out byte bMinor, out ushort wPatch_Dev, out byte[] aVersionString)
        {
            // 255 is both the managed buffer size and the in/out capacity given to native code. On
            // return it holds the real string length, and only that many bytes are copied out.
            ushort wVersionLength = 255;
            bProductVer = 0;
            wMajor = 0;
            bMinor = 0;
            wPatch_Dev = 0;
            aVersionString = new byte[wVersionLength];
            GCHandle pBuffer = GCHandle.Alloc(aVersionString, GCHandleType.Pinned);
            IntPtr pVersionString = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_GetVersion(m_pDataParams, ref bProductVer, ref wMajor, ref bMinor, ref wPatch_Dev, pVersionString, ref wVersionLength));
            // The pinned 255-byte array is replaced by a fresh copy trimmed to the returned
            // length, or by null on failure or zero length.
            aVersionString = MarshalCopy(oStatus, pVersionString, wVersionLength);

            pVersionString = IntPtr.Zero;
            // The handle is freed only after the copy, since the native call wrote straight into
            // the pinned array.
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Gets the version number of the reader library embedded
        /// </summary>
        /// <param name="bProductVer">"P" or "D" if secured SQ reader library is embedded, "R" otherwise</param>
        /// <param name="wMajor">Major version number of the reader library </param>
        /// <param name="bMinor">Minor version number of the reader library</param>
        /// <param name="wPatch_Dev">Patch version number of the reader library</param>
        /// <param name="aVersionString">Reader library version string</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t GetVersion(out byte bProductVer, out ushort wMajor, out byte bMinor, out ushort wPatch_Dev, out byte[] aVersionString)
        {
            // Same capacity contract as the obsolete DUT_GetVersion: the value goes in as 255 and
            // comes back as the actual length.
            ushort wVersionLength = 255;
            bProductVer = 0;
            wMajor = 0;
            bMinor = 0;
            wPatch_Dev = 0;
            aVersionString = new byte[wVersionLength];
            GCHandle pBuffer = GCHandle.Alloc(aVersionString, GCHandleType.Pinned);
            IntPtr pVersionString = pBuffer.AddrOfPinnedObject();

            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_GetVersion(m_pDataParams, ref bProductVer, ref wMajor, ref bMinor, ref wPatch_Dev, pVersionString, ref wVersionLength));
            aVersionString = MarshalCopy(oStatus, pVersionString, wVersionLength);

            pVersionString = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Gets the version number of the nfc part of reader library embedded
        /// </summary>
        /// <param name="bProductVer">"P" or "D" if secured SQ nfc part of reader library is embedded, "R" otherwise</param>
        /// <param name="wMajor">Major version number of the nfc part of reader library </param>
        /// <param name="bMinor">Minor version number of the nfc part of reader library</param>
        /// <param name="wPatch_Dev">Patch version number of the nfc part of reader library</param>
        /// <param name="aVersionString">Nfc part of reader library version string</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t GetVersion_NFC(out byte bProductVer, out ushort wMajor, out byte bMinor, out ushort wPatch_Dev, out byte[] aVersionString)
        {
            // The capacity is 255 in and the real length out. The output is null if the call fails
            // or returns nothing.
            ushort wVersionLength = 255;
            bProductVer = 0;
            wMajor = 0;
            bMinor = 0;
            wPatch_Dev = 0;
            aVersionString = new byte[wVersionLength];
            GCHandle pBuffer = GCHandle.Alloc(aVersionString, GCHandleType.Pinned);
            IntPtr pVersionString = pBuffer.AddrOfPinnedObject();

            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_GetVersion_NFC(m_pDataParams, ref bProductVer, ref wMajor, ref bMinor, ref wPatch_Dev, pVersionString, ref wVersionLength));
            aVersionString = MarshalCopy(oStatus, pVersionString, wVersionLength);

            pVersionString = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Gets the version number of the compiled information embedded
        /// </summary>
        /// <param name="aResponse">Contains compiled information string</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t GetVersion_CompiledInfo(out byte[] aResponse)
        {
            // 255 is the capacity given to native code, and the returned length limits what is
            // copied.
            ushort wResponseLen = 255;
            aResponse = new byte[wResponseLen];
            GCHandle pBuffer = GCHandle.Alloc(aResponse, GCHandleType.Pinned);
            IntPtr pResponse = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_GetVersion_CompiledInfo(m_pDataParams, pResponse, ref wResponseLen));
            aResponse = MarshalCopy(oStatus, pResponse, wResponseLen);

            pResponse = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Used to get the reader IC type
        /// </summary>
        /// <param name="aReaderType">ASCII string of the reader IC type like PR512/ RC663/ PN5180/ PN5190</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t GetVersion_ReaderIcType(out byte[] aReaderType)
        {
            // Capacity in, real length out, so aReaderType holds only the returned ASCII bytes or
            // null.
            UInt16 wResponseLen = 255;
            aReaderType = new byte[wResponseLen];
            GCHandle pBuffer = GCHandle.Alloc(aReaderType, GCHandleType.Pinned);
            IntPtr pReaderType = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_GetVersion_ReaderIcType(m_pDataParams, pReaderType, ref wResponseLen));
            aReaderType = MarshalCopy(oStatus, pReaderType, wResponseLen);

            pReaderType = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Returns the reader status information
        /// </summary>
        /// <param name="aReaderStatus">pointer to the reader status data</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_GetReaderStatus(out byte[] aReaderStatus)
        {
            // The length starts at zero, and the native call replaces the pointer, so the pinned
            // 20-byte array may not be where the data ends up. The copy follows whatever pointer
            // and length come back.
            ushort wResponseLen = 0;
            aReaderStatus = new byte[20];
            GCHandle pBuffer = GCHandle.Alloc(aReaderStatus, GCHandleType.Pinned);
            IntPtr pReaderStatus = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_RdOps_GetReaderStatus(m_pDataParams, ref pReaderStatus, ref wResponseLen));
            // pReaderStatus may now point into native memory rather than the pinned array, so the
            // data is copied before anything else happens.
            aReaderStatus = MarshalCopy(oStatus, pReaderStatus, wResponseLen);

            pReaderStatus = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Reads the reader status register
        /// </summary>
        /// <param name="dwRegAddr">Register address to be read</param>
        /// <param name="dwRegData">Register value</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_Read_Register(UInt32 dwRegAddr, out UInt32 dwRegData)
        {
            // Set to zero first so the out value is defined even if the native call does not write
            // it.
            dwRegData = 0;
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_RdOps_Read_Register(m_pDataParams, dwRegAddr, ref dwRegData));

            return oStatus;
        }

        /// <summary>
        /// Writes the reader status register
        /// </summary>
        /// <param name="dwRegAddr">Register address to be written</param>
        /// <param name="dwRegData">Register value to be written</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_Write_Register(UInt32 dwRegAddr, UInt32 dwRegData)
        {
            return new Status_t(phhalHw_DUT_Cmd_RdOps_Write_Register(m_pDataParams, dwRegAddr, dwRegData));
        }

        /// <summary>
        /// Switches on the RF field
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_FieldOn()
        {
            return new Status_t(phhalHw_DUT_Cmd_RdOps_FieldOn(m_pDataParams));
        }

        /// <summary>
        /// Switches off the RF field
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_FieldOff()
        {
            return new Status_t(phhalHw_DUT_Cmd_RdOps_FieldOff(m_pDataParams));
        }

        /// <summary>
        /// switches off and switches on the RF field
        /// </summary>
        /// <returns></returns>
        public Status_t RdOps_FieldReset()
        {
            return new Status_t(phhalHw_DUT_Cmd_RdOps_FieldReset(m_pDataParams));
        }

        /// <summary>
        /// Reads the production info/ PICC info/ Secure lib info in plain text format stored in EEPROM
        /// </summary>
        /// <param name="wOption">EEPROM_Tag. Use one of the following tags 
        ///                       USER_AREA = 0x10,
        ///                       SECURE_LIB_AREA = 0x11,
        ///                       IC_CONFIGURATION_AREA = 0x12,
        ///                       RF_CONFIGURATION_AREA = 0x20,</param>
        /// <param name="dwAddr_ProtIndex">Offset address of the EEPROOM from where the data has to be read</param>
        /// <param name="dwNoOfBytesToRead">Number of bytes to be read</param>
        /// <param name="aResponse">output response</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_Read_EEPROM(ushort wOption, UInt32 dwAddr_ProtIndex, UInt32 dwNoOfBytesToRead, out byte[] aResponse)
        {
            // Native code returns a pointer to its own response buffer, and the bytes are copied
            // out at once. The pointer is not kept, because later calls may reuse that storage.
            IntPtr pResponse = IntPtr.Zero;
            ushort wRespLen = 0;
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_RdOps_Read_EEPROM(m_pDataParams, wOption, dwAddr_ProtIndex, dwNoOfBytesToRead, ref pResponse, ref wRespLen));
            aResponse = MarshalCopy(oStatus, pResponse, wRespLen);

            return oStatus;
        }

        /// <summary>
        /// writes the ascii data of serial no/ PICC info/ Secure lib info to the EEPROM
        /// </summary>
        /// <param name="wOption">EEPROM_Tag. Use one of the following tags 
        ///                       USER_AREA = 0x10,
        ///                       SECURE_LIB_AREA = 0x11,
        ///                       IC_CONFIGURATION_AREA = 0x12,
        ///                       RF_CONFIGURATION_AREA = 0x20,</param>
        /// <param name="dwStartAddr">Offset address to EEPROM from where the data is to be written</param>
        /// <param name="aData">Input data to be stored in the given EEPROM Tag</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t RdOps_Write_EEPROM(ushort wOption, UInt32 dwStartAddr, byte[] aData)
        {
            // The length goes to native code as a ushort, so arrays longer than 0xFFFF are
            // rejected instead of being silently truncated. A null array is sent with length zero.
            if (aData != null && aData.Length > 0xFFFF) return new Status_t(Error_CompCode.HAL, Error_Param.PARAMETER_SIZE);
            return new Status_t(phhalHw_DUT_Cmd_RdOps_Write_EEPROM(m_pDataParams, wOption, dwStartAddr, aData, (ushort)(aData == null ? 0 : aData.Length)));
        }

        /// <summary>
        /// executes the command to the reader based on the parameter given 
        /// </summary>
        /// <param name="wOption">HalExchangeCmds_t. Use one of the following commands
        ///                       HAL_TRANSMIT = 0x0CC1U,
        ///                       HAL_RECEIVE = 0x78A0U,
        ///                       HAL_TRANSCEIVE = 0x8CAAU,
        ///                       HAL_CHIP_InitReader = 0xB001U (Contactless reader IC),
        ///                       HAL_CONTACT_InitReader = 0xB010U (Contact reader IC),
        ///                       HAL_I2C_InitReader = 0x6001U </param>
        /// <param name="aTxBuff">Byte array of the data to be transmitted </param>        
        /// <param name="aRxBuff">Buffer array to store the response from the reader</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_Exchange(ushort wOption, Byte[] aTxBuff, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // A null aTxBuff is sent as length zero. An array longer than 65535 wraps in the
            // ushort cast.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_HAL_Exchange(m_pDataParams, wOption, aTxBuff, (ushort)(aTxBuff == null ? 0 : aTxBuff.Length), ref pResponse, ref wRxLen));
            // The response pointer refers to native storage, so it is copied immediately. It is
            // null on error or an empty reply.
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);
            return oStatus;
        }

        /// <summary>
        /// sets the configuration on to the reader
        /// </summary>
        /// <param name="wConfig">Configuration type. Use one of the following options
        ///                      [ISO14443-3 Type A predefined values]
        ///                      HAL_CONFIG_1443_3_A_TXCRCENABLE = 0x2001;
        ///                      HAL_CONFIG_1443_3_A_RXLASTBITS = 0x2002;
        ///                      HAL_CONFIG_1443_3_A_RXALIGN = 0x2003;
        ///                      HAL_CONFIG_1443_3_A_RF_LEVEL = 0x2005;
        ///                      HAL_CONFIG_1443_3_A_TX_DRIVER_SETTING = 0x2007;
        ///                      
        ///                      [ISO14443-3 Type B predefined values]
        ///                      HAL_CONFIG_1443_3_B_TXCRCENABLE = 0x2101;
        ///                      HAL_CONFIG_1443_3_B_RXLASTBITS = 0x2102;
        ///                      HAL_CONFIG_1443_3_B_RXALIGN = 0x2103;
        ///                      HAL_CONFIG_1443_3_B_RF_LEVEL = 0x2105;
        ///                      HAL_CONFIG_1443_3_B_TX_DRIVER_SETTING = 0x2107;
        ///                      
        ///                      [ISO18000 - 3 Mode 3 predefined values]
        ///                      HAL_CONFIG_18000p3m3_TXCRCENABLE = 0x6401;
        ///                      HAL_CONFIG_18000p3m3_RXLASTBITS = 0x6402;
        ///                      HAL_CONFIG_18000p3m3_RXALIGN = 0x6403;
        ///                      HAL_CONFIG_18000p3m3_RF_LEVEL = 0x6405;
        ///                      HAL_CONFIG_18000p3m3_TX_DRIVER_SETTINGS = 0x6407</param>
        /// <param name="wValue">corresponding value to set</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_SetConfig(ushort wConfig, ushort wValue)
        {
            return new Status_t(phhalHw_DUT_Cmd_HAL_SetConfig(m_pDataParams, wConfig, wValue));
        }

        /// <summary>
        /// gets the current configuration settings from the reader
        /// </summary>
        /// <param name="wConfig">configuration parameter</param>
        /// <param name="wValue">value received</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_GetConfig(ushort wConfig, out ushort wValue)
        {
            // Starts at zero. It is read back from native code only through the ref parameter.
            wValue = 0;
            return new Status_t(phhalHw_DUT_Cmd_HAL_GetConfig(m_pDataParams, wConfig, ref wValue));
        }

        /// <summary>
        /// Sets the RF protocol selection
        /// </summary>
        /// <param name="bCardType">RF protocol value to be selected. Use one of the following predefined RF protocol or the values defined in the Contactless reader IC data sheets
        ///                       HAL_NO_CARD = 0x00,
        ///                       HAL_NFC_FORUM_T1T = 0x01U, 
        ///                       HAL_NFC_FORUM_T2T = 0x02U,
        ///                       HAL_NFC_FORUM_T3T = 0x03U,
        ///                       HAL_NFC_FORUM_T4T = 0x04U</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_ApplyProtocolSettings(Byte bCardType)
        {
            return new Status_t(phhalHw_DUT_Cmd_HAL_ApplyProtocolSettings(m_pDataParams, bCardType));
        }

        /// <summary>
        /// Reader waits for the given time interval before performing the requested operation
        /// </summary>
        /// <param name="bUnit">Unit of time measurement. Use one of the following values 
        ///                      Milli-seconds = 1, Seconds = 2, Minutes = 3, Micro-seconds = 4</param>
        /// <param name="wTimeout">Number of waiting interval</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_Wait(Byte bUnit, ushort wTimeout)
        {
            return new Status_t(phhalHw_DUT_Cmd_HAL_Wait(m_pDataParams, bUnit, wTimeout));
        }

        /// <summary>
        /// Performs authentication to a given block number
        /// </summary>
        /// <param name="bBlockNo">Block number to perform authentication</param>
        /// <param name="bKeyType">Card key type</param>
        /// <param name="aKey">6 byte MIFARE key value</param>
        /// <param name="aUid">4 byte UID sent by tag</param>
        /// <returns></returns>
        public Status_t HAL_MfcAuthenticate(Byte bBlockNo, Byte bKeyType, Byte[] aKey, Byte[] aUid)
        {
            return new Status_t(phhalHw_DUT_Cmd_HAL_MfcAuthenticate(m_pDataParams, bBlockNo, bKeyType, aKey, aUid));
        }

        /// <summary>
        /// executes the given commands on the reader
        /// </summary>
        /// <param name="bCmd">Command code</param>
        /// <param name="wOption">Reader library switch option</param>
        /// <param name="aTxBuff">Byte array of data to be sent to command execution</param>
        /// <param name="aRxBuff">Byte array of response data</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_Execute(Byte bCmd, ushort wOption, Byte[] aTxBuff, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // A null aTxBuff gives length zero. The response comes back as a native pointer and is
            // copied out right away.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_HAL_Execute(m_pDataParams, bCmd, wOption, aTxBuff, (ushort)(aTxBuff == null ? 0 : aTxBuff.Length), ref pResponse, ref wRxLen));
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);

            return oStatus;
        }

        /// <summary>
        /// Performs authentication to a given block number
        /// </summary>
        /// <param name="bBlockNo">Block number to perform authentication</param>
        /// <param name="bKeyType">Card key type</param>
        /// <param name="wKeyNo">MIFARE key number, given by the tag</param>
        /// <param name="wKeyVer">MIFARE key version, given by the tag</param>
        /// <param name="aUid">4 byte UID sent by tag</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_MfcAuthenticateKeyNo(Byte bBlockNo, Byte bKeyType, ushort wKeyNo, ushort wKeyVer, Byte[] aUid)
        {
            return new Status_t(phhalHw_DUT_Cmd_HAL_MfcAuthenticateKeyNo(m_pDataParams, bBlockNo, bKeyType, wKeyNo, wKeyVer, aUid));
        }

        /// <summary>
        /// Transmits the data to the communication peer
        /// </summary>
        /// <param name="wOption">Transmit option. Use on of the following
        ///                        NORMAL_TRANSMIT = 0x0000U,
        ///                        BUFFERED_TRANSMIT = 0x0001U</param>
        /// <param name="aTxBuff">Byte array of the data to be transmitted</param>
        /// <param name="wTxLen"></param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_Transmit(ushort wOption, Byte[] aTxBuff, ushort wTxLen)
        {
            // The length sent is wTxLen, or zero for null.
            return new Status_t(phhalHw_DUT_Cmd_HAL_Transmit(m_pDataParams, wOption, aTxBuff, (ushort)(aTxBuff == null ? 0 : wTxLen)));
        }

        /// <summary>
        /// receives the response from the tag
        /// </summary>
        /// <param name="wOption">Not used. Can be JUST_RECEIVE = 0x78A0U</param>
        /// <param name="aRxBuff">received response from the tag</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_Recieve(ushort wOption, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // The native call supplies both the pointer and the length. The result is null unless
            // the status is success and the length is nonzero.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_HAL_Receive(m_pDataParams, wOption, ref pResponse, ref wRxLen));
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);
            return oStatus;
        }

        /// <summary>
        /// Perform anticollision loop for Gen2 tags and returns the tag handles for the tags present in the RF field
        /// </summary>
        /// <param name="aSelCmd">Select command</param>
        /// <param name="bSelCmdLen">Length of select command sent</param>
        /// <param name="bNumValidBitsinLastByte">Number of valid bits in last byte</param>
        /// <param name="aBeginRndCmd">Begin round command bytes sent</param>
        /// <param name="bTSprocessing">Use one of the following commands
        ///                             GET_MAX_RESPS = 0x00U, ///< Get maximum responses
        ///                             ONE_TS_ONLY = 0x01U, ///< Resolve only 1 TS
        ///                             GET_TAG_HANDLE = 0x02U ///< Return the tag handle</param>
        /// <param name="aRxBuff">Buffer array in which the response will be stored</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_I18000p3m3Inventory(Byte[] aSelCmd, Byte bSelCmdLen, Byte bNumValidBitsinLastByte, Byte[] aBeginRndCmd, Byte bTSprocessing, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // bSelCmdLen is passed through as given and is not checked against aSelCmd.Length.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_HAL_I18000p3m3Inventory(m_pDataParams, aSelCmd, bSelCmdLen, bNumValidBitsinLastByte, aBeginRndCmd, bTSprocessing, ref pResponse, ref wRxLen));
            // With SUCCESS_CHAINING the partial inventory data is still returned, and
            // HAL_I18000p3m3ResumeInventory continues from there.
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);
            return oStatus;
        }

        /// <summary>
        /// Resume anticollision loop for Gen2 tags
        /// </summary>
        /// <param name="aRxBuff">Buffer array in which response is stored</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t HAL_I18000p3m3ResumeInventory(out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // This continues the inventory started by HAL_I18000p3m3Inventory. The output follows
            // the same copy-on-success rule.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_HAL_I18000p3m3ResumeInventory(m_pDataParams, ref pResponse, ref wRxLen));
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);
            return oStatus;
        }

        /// <summary>
        /// Activates the card that is powered up completely
        /// </summary>
        /// <param name="aAtr">Byte array in which the reset response is stored.</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_Activate(out Byte[] aAtr)
        {
            // Unlike the reset methods, the length goes in as zero rather than 128, so native code
            // gets no capacity for the 128-byte pinned buffer through this value.
            UInt16 wAtrLen = 0;
            aAtr = new Byte[128];
            GCHandle pBuffer = GCHandle.Alloc(aAtr, GCHandleType.Pinned);
            IntPtr pResponse = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_CC_Activate(m_pDataParams, pResponse, ref wAtrLen));
            aAtr = MarshalCopy(oStatus, pResponse, wAtrLen);

            pResponse = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Performs cold reset of the card that is powered up completely
        /// </summary>
        /// <param name="aAtr">Byte array in which the reset response is stored.</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_ColdReset(out Byte[] aAtr)
        {
            // 128 is both the size of the pinned ATR buffer and the capacity given in. On return
            // it holds the real ATR length.
            UInt16 wAtrLen = 128;
            aAtr = new Byte[wAtrLen];
            GCHandle pBuffer = GCHandle.Alloc(aAtr, GCHandleType.Pinned);
            IntPtr pResponse = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_CC_ColdReset(m_pDataParams, pResponse, ref wAtrLen));
            aAtr = MarshalCopy(oStatus, pResponse, wAtrLen);

            pResponse = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Performs warm reset of the card that is powered up completely
        /// </summary>
        /// <param name="aAtr">Byte array in which the reset response is stored.</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_WarmReset(out Byte[] aAtr)
        {
            // Same contract as cold reset: capacity 128 in, actual ATR length out.
            UInt16 wAtrLen = 128;
            aAtr = new Byte[wAtrLen];
            GCHandle pBuffer = GCHandle.Alloc(aAtr, GCHandleType.Pinned);
            IntPtr pResponse = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_CC_WarmReset(m_pDataParams, pResponse, ref wAtrLen));
            aAtr = MarshalCopy(oStatus, pResponse, wAtrLen);

            pResponse = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Stops the clock provided to the card
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_StopClock()
        {
            return new Status_t(phhalHw_DUT_Cmd_CC_StopClock(m_pDataParams));
        }

        /// <summary>
        /// Starts Card Clock
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_StartClock()
        {
            return new Status_t(phhalHw_DUT_Cmd_CC_StartClock(m_pDataParams));
        }

        /// <summary>
        /// Performs card de-activation sequence
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_Deactivate()
        {
            return new Status_t(phhalHw_DUT_Cmd_CC_Deactivate(m_pDataParams));
        }

        /// <summary>
        /// Performs presence detection for contact card
        /// </summary>
        /// <param name="bCardInserted">Sets as '1' if card is inserted, '0' if not</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_PresenceCheck(out Byte bCardInserted)
        {
            // Set to zero first, because the out parameter must be assigned before it is passed by
            // ref.
            bCardInserted = 0;
            return new Status_t(phhalHw_DUT_Cmd_CC_PresenceCheck(m_pDataParams, ref bCardInserted));
        }

        /// <summary>
        /// Performs card transmit and receive operation
        /// </summary>
        /// <param name="aTxBuffer">Byte array containing the APDU trasnmit command</param>
        /// <param name="aRxBuffer">Byte array of the APDU receive command</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t CC_TransmitData(Byte[] aTxBuffer, out Byte[] aRxBuffer)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // Unlike the other exchanges, there is no null guard here, so a null aTxBuffer throws
            // NullReferenceException before the native call.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_CC_TransmitData(m_pDataParams, aTxBuffer, (ushort)aTxBuffer.Length, ref pResponse, ref wRxLen));
            aRxBuffer = MarshalCopy(oStatus, pResponse, wRxLen);
            return oStatus;
        }

        /// <summary>
        /// Sends a PPS request with bOption and aPPS, and returns the card's reply trimmed to the
        /// length the native call reports. Capacity is 128 bytes, the same as the ATR buffers.
        /// </summary>
        public Status_t CC_SendPPS(Byte bOption, Byte[] aPPS, out Byte[] aResponse)
        {
            // 128 goes in as the receive capacity and comes back as the reply length.
            UInt16 wRxLen = 128;
            aResponse = new Byte[wRxLen];
            GCHandle pBuffer = GCHandle.Alloc(aResponse, GCHandleType.Pinned);
            IntPtr pResponse = pBuffer.AddrOfPinnedObject();
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_CC_SendPPS(m_pDataParams, bOption, aPPS, pResponse, ref wRxLen));
            aResponse = MarshalCopy(oStatus, pResponse, wRxLen);
            pResponse = IntPtr.Zero;
            pBuffer.Free();
            return oStatus;
        }

        /// <summary>
        /// Performs I2C send / recieve operations
        /// </summary>
        /// <param name="wOption">Use one of the following
        ///                       FOR_READ = 0x0001,
        ///                       FOR_WRITE = 0x0002</param>
        /// <param name="wSlaveAddr">I2C slave address</param>
        /// <param name="aTxBuff">byte array fo the buffer to transmit</param>
        /// <param name="wBytesToRead">Bytes to read. Pass zero if no read operations</param>
        /// <param name="aRxBuff">received data</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_Exchange(ushort wOption, ushort wSlaveAddr, Byte[] aTxBuff, ushort wBytesToRead, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // A null aTxBuff is sent with length zero. With wBytesToRead set to zero, only a write
            // takes place.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_I2C_Exchange(m_pDataParams, wOption, wSlaveAddr, aTxBuff, (ushort)(aTxBuff == null ? 0 : aTxBuff.Length), wBytesToRead, ref pResponse, ref wRxLen));
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);

            return oStatus;
        }

        /// <summary>
        /// sends the data to I2C slave address
        /// </summary>
        /// <param name="wOption">Register data passing method.Use one of the following categories 
        ///                       FOR_DATA_TRANSMIT = 0x0000U,	   		   Data only
        ///                       FOR_DATA_TRANSMIT_DASR_NASR = 0x0001U,	   Data + Dynamic condition + Additional slave address
        ///                       FOR_DATA_TRANSMIT_DASR_NSSR = 0x0002U,	   Data + Dynamic condition + No additional slave address
        ///                       FOR_DATA_TRANSMIT_DSASR = 0x0003U,           Data + Dynamic condition + Separate additional slave address
        ///                       FOR_DATA_TRANSMIT_NSASR = 0x0004U,	       Data + No dynamic condition + Additional slave address
        ///                       FOR_DATA_TRANSMIT_NSSR = 0x0005U,	       Data + No dynamic condition + No additional slave address
        ///                       FOR_DATA_TRANSMIT_SASR = 0x0006U,	       Data + Separate additional slave address
        /// </param>
        /// <param name="wSlaveAddr">Slave address to send the data to</param>
        /// <param name="aTxBuff">data to be sent</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_Transmit(ushort wOption, ushort wSlaveAddr, Byte[] aTxBuff)
        {
            // A null aTxBuff is sent with length zero, and lengths over 65535 wrap in the ushort
            // cast.
            return new Status_t(phhalHw_DUT_Cmd_I2C_Transmit(m_pDataParams, wOption, wSlaveAddr, aTxBuff, (ushort)(aTxBuff == null ? 0 : aTxBuff.Length)));
        }

        /// <summary>
        /// receives the data from the slave address
        /// </summary>
        /// <param name="wOption">Register data passing method.Use one of the following categories 
        ///                       FOR_DATA_TRANSMIT = 0x0000U,	   		   Data only
        ///                       FOR_DATA_TRANSMIT_DASR_NASR = 0x0001U,	   Data + Dynamic condition + Additional slave address
        ///                       FOR_DATA_TRANSMIT_DASR_NSSR = 0x0002U,	   Data + Dynamic condition + No additional slave address
        ///                       FOR_DATA_TRANSMIT_DSASR = 0x0003U,           Data + Dynamic condition + Separate additional slave address
        ///                       FOR_DATA_TRANSMIT_NSASR = 0x0004U,	       Data + No dynamic condition + Additional slave address
        ///                       FOR_DATA_TRANSMIT_NSSR = 0x0005U,	       Data + No dynamic condition + No additional slave address
        ///                       FOR_DATA_TRANSMIT_SASR = 0x0006U,	       Data + Separate additional slave address
        /// </param>
        /// <param name="wSlaveAddr">Slave address to receive the data from</param>
        /// <param name="wBytesToRead">Number of bytes to receive</param>
        /// <param name="aRxBuff">received data</param>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_Receive(ushort wOption, ushort wSlaveAddr, ushort wBytesToRead, out Byte[] aRxBuff)
        {
            IntPtr pResponse = IntPtr.Zero;
            ushort wRxLen = 0;
            // wBytesToRead is the number of bytes requested. The returned array is sized by the
            // length native code reports, which may differ.
            Status_t oStatus = new Status_t(phhalHw_DUT_Cmd_I2C_Receive(m_pDataParams, wOption, wSlaveAddr, wBytesToRead, ref pResponse, ref wRxLen));
            aRxBuff = MarshalCopy(oStatus, pResponse, wRxLen);

            return oStatus;
        }

        /// <summary>
        /// Sends Start-condition + SlaveWriteAddress
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_Start()
        {
            return new Status_t(phhalHw_DUT_Cmd_I2C_Start(m_pDataParams));
        }

        /// <summary>
        /// Sends Stop-condition
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_Stop()
        {
            return new Status_t(phhalHw_DUT_Cmd_I2C_Stop(m_pDataParams));
        }

        /// <summary>
        /// sends Repeat-Start-condition
        /// </summary>
        /// <returns>STATUS_SUCCESS if successful, reader error otherwise</returns>
        public Status_t I2C_RepeatedStart()
        {
            return new Status_t(phhalHw_DUT_Cmd_I2C_RepeatedStart(m_pDataParams));
        }

        /// <summary>
        /// This is a one-element array, not a plain struct field, so it can be pinned with
        /// GCHandle. Native code keeps the pinned address as m_pDataParams.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// Constructor of HAL class
        /// </summary>
        public DUT()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinned in the constructor and freed only in the finalizer, so the address handed to
            // native code stays valid for the object's whole life.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor of HAL class
        /// </summary>
        ~DUT() // finalizer
        {
            //  Release resources allocated in Init method
            if (pTxBuffer.IsAllocated) pTxBuffer.Free();
            if (pRxBuffer.IsAllocated) pRxBuffer.Free();
            // Release happens only at finalization. Native code must not be called through this
            // object after it is collected.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }

        /// <summary>
        /// Public accessor to return the populated paramater structure
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                // This returns a copy of the struct. Changes to the returned value do not reach
                // native memory unless they are written back through the setter.
                return m_DataParamsInt[0];
            }
            set
            {
                // The setter overwrites the pinned memory that native code uses, including its
                // buffer pointers and lengths.
                m_DataParamsInt[0] = value;
            }
        }

        /// <summary>
        /// Turns a native (pointer, length) result into a managed array. The result is null unless
        /// the status is SUCCESS or SUCCESS_CHAINING, the length is above zero and the pointer is
        /// non-zero, so callers must handle a null array even on success.
        /// </summary>
        private Byte[] MarshalCopy(Status_t oStatus, IntPtr pBuffer, int dwLength)
        {
            // SUCCESS_CHAINING counts as success here, so the bytes of a partial, chained response
            // are still copied out to the caller.
            if ((oStatus.Equals(Error_Gen.SUCCESS) || oStatus.Equals(Error_Gen.SUCCESS_CHAINING)) && dwLength > 0)
            {
                Byte[] buff = null;
                // Native calls that return their data through a ref IntPtr can leave it at
                // IntPtr.Zero. The check keeps Marshal.Copy from reading address zero.
                if (pBuffer != IntPtr.Zero)
                {
                    buff = new byte[dwLength];
                    // The copy takes exactly dwLength bytes. The length reported by native code is
                    // trusted as the number of readable bytes at pBuffer.
                    Marshal.Copy(pBuffer, buff, 0, dwLength);
                }
                return buff;
            }
            return null;
        }
    }
}
