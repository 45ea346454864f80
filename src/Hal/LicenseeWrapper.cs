namespace BraviNor.Hal
{
    using System;
    using System.Runtime;
    using System.Runtime.InteropServices;


    using System.IO.Ports;

    #pragma warning disable 1591    // Disable warning missing xml for public member

	///*! Parameter Structure For phhalHw_LicenseeWrapper. */
    public partial class LicenseeWrapper : Generic
    {
        /// <summary>
        /// The array has a single element so that it can be pinned; index 0 is the structure handed
        /// to the native calls by reference.
        /// </summary>
        LicenseeWrapper.DataParams_t[] m_DataParamsInt;
        byte[] m_bTxBuffer;				/*!< Pointer to buffer for transmission. */
        GCHandle m_pTxBuffer;
        byte[] m_bRxBuffer;				/*!< Pointer to buffer for reception. */
        /// <summary>
        /// Both buffers are pinned in Init because the native side keeps their addresses after Init
        /// returns.
        /// </summary>
        GCHandle m_pRxBuffer;

		/// <summary>
		/// Field layout and Pack = 1 must match the native structure, whose size is passed to Init
		/// so the native side can check it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct DataParams_t {
            UInt16 wId;
			public IntPtr pTxBuffer;                /*!< Pointer to buffer for transmission. */
            public UInt16 wTxBufSize;               /*!< The size of the transmit buffer in number of bytes. */
            public UInt16 wTxBufLen;                /*!< The actual number of valid bytes in the transmit buffer. */
            public IntPtr pRxBuffer;                /*!< Pointer to buffer for reception. */
            public UInt16 wRxBufSize;               /*!< The size of the receive buffer in number of bytes. */
            public UInt16 wRxBufLen;                /*!< The actual number of valid bytes in the receive buffer. */
            IntPtr pCbInit;                         /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbInit". */
            IntPtr pCbTerm;                         /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbTerm". */
            IntPtr pCbSetConfig;                    /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbSetConfig". */
            IntPtr pCbGetConfig;                    /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbGetConfig". */
            IntPtr pCbFieldReset;                   /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbFieldReset". */
            IntPtr pCbWait;                         /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbWait". */
            IntPtr pCbExchange;                     /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbExchange". */
            IntPtr pCbApplyProtocolSettings;        /*!< Function pointer to callback function "phhalHw_LicenseeWrapper_CbApplyProtocolSettings". */
            UInt32 LicenseeHalDll;                  /*!< Name of the licensee DLL to be loaded. */
            IntPtr pCbContext;                      /*!< Pointer to a client context which is given by reference to the different called callback functions. */
        };

        public LicenseeWrapper(){
            m_DataParamsInt = new LicenseeWrapper.DataParams_t[1];
            // The structure is pinned for the whole life of the object so that its address stays
            // fixed between native calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// The handles are freed only here, so the pinned memory stays in place until the object is
        /// finalized.
        /// </summary>
        ~LicenseeWrapper() {
            if(m_pDataParamsInt.IsAllocated){
                m_pDataParamsInt.Free();
            }
            if(m_pRxBuffer.IsAllocated){
                m_pRxBuffer.Free();
            }
            if(m_pTxBuffer.IsAllocated){
                m_pTxBuffer.Free();
            }
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_LicenseeWrapper_Init(
            ref LicenseeWrapper.DataParams_t pDataParams, 
            UInt16 wSizeOfDataParams, 
            IntPtr pTxBuffer, 
            UInt16 wTxBufSize, 
            IntPtr pRxBuffer, 
            UInt16 wRxBufSize, 
            char[] cLicenseeHalDll
        );

        public Status_t Init(int wTxBufferSize, int wRxBufferSize, string sLicenseeHalDll) {
            // This array is replaced by the null-terminated copy built further down.
            char[] cLicenseeHalDll = new char[(sLicenseeHalDll.Length + 1)];
            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];
            // Calling Init a second time replaces these handles without freeing the earlier ones.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            
            // The native side reads the library name up to a terminating zero, so one is appended
            // before conversion.
            sLicenseeHalDll = sLicenseeHalDll + "\0";
            cLicenseeHalDll = sLicenseeHalDll.ToCharArray();

            // The buffer sizes are cast to UInt16, so sizes of 65536 or more wrap around; for
            // example 70000 would be sent as 4464.
            return (Status_t)phhalHw_LicenseeWrapper_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(LicenseeWrapper.DataParams_t)), m_pTxBuffer.AddrOfPinnedObject(), (UInt16)wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize, cLicenseeHalDll);
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_LicenseeWrapper_Term(
            ref LicenseeWrapper.DataParams_t pDataParams
        );

        public Status_t Term() {
            return (Status_t)phhalHw_LicenseeWrapper_Term(ref m_DataParamsInt[0]);
        }

    }
}
