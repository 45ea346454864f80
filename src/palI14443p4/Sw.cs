using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// Software protocol layer; its native state embeds three 5000-byte block buffers, so the
    /// struct is large.
    /// </summary>
    public class Sw : Generic
    {
        /// <summary>
        /// Layer-specific configuration ids start at 0xe000, so the first is 0xe000 and the next
        /// ones follow in order.
        /// </summary>
        public enum Config
        {
            MAX_WTX_LOOP_TIME = 0xe000, /**< max loop time to process WTX request duration */
            SUPPRESS_DESELECT,          /**< flag to avoid to send the deselect command at the end of execution */
            USED_RETRY_COUNT,           /**< the count of retries used during current data exchange target operation */

            /* PICC concurrent framings */
            FRAME_FORMAT_PCD_2_PICC,    /**< buffer for the PCD to PICC parameter "frame format" */
            FRAME_FORMAT_PICC_2_PCD,    /**< buffer for the PICC to PCD parameter "frame format" */

            /* PICC pragmatic framings */
            FRAMING_OPTIONS_SYNC_SUPPRESSION_PCD_2_PICC,        /**< flag for the PCD to PICC parameter "sync suppression" */
            FRAMING_OPTIONS_SYNC_SUPPRESSION_PICC_2_PCD,        /**< flag for the PICC to PCD parameter "sync suppression" */
            FRAMING_OPTIONS_SOF_EOF_SUPPRESSION_PCD_2_PICC,     /**< flag for the PCD to PICC parameter "SOF EOF suppression" */
            FRAMING_OPTIONS_SOF_EOF_SUPPRESSION_PICC_2_PCD,     /**< flag for the PICC to PCD parameter "SOF EOF suppression" */
            FRAMING_OPTIONS_START_STOP_BIT_SUPPRESSION_PCD_2_PICC,    /**< flag for the PCD to PICC parameter "Start and stop bit suppression" */
            FRAMING_OPTIONS_START_STOP_BIT_SUPPRESSION_PICC_2_PCD     /**< flag for the PICC to PCD parameter "Start and stop bit suppression" */

        };

        /// <summary>
        /// Pack = 1 with the large embedded buffers; every byte must line up with the native
        /// struct, whose size is checked on init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalDataParams;
            public byte bStateNow;
            public byte bCidEnabled;
            public byte bCid;
            public byte bNadEnabled;
            public byte bNad;
            public byte bFwi;
            public byte bFsdi;
            public byte bFsci;
            public byte bPcbBlockNum;
            public byte bMaxRetryCount;
            public byte bUsedRetryCount;
            public byte bSuppressDeselect;
            public UInt32 dwWTXLoopTimeLimit;
            public _pbEnhancedBlockBufferTx pbEnhancedBlockBufferTx;
            public _pbEnhancedBlockBufferRx pbEnhancedBlockBufferRx;
            public _pbEnhancedBlockBufferTmp pbEnhancedBlockBufferTmp;
            public UInt16 wTxBufferLength;
            public UInt16 wRxBufferStartPos;
            public byte bEnhancedBlockStateTx;
            public byte bFwecSyncEnabledTx;
            public byte bEnhancedBlockStateRx;
            public byte bFwecSyncEnabledRx;
 
            /// <summary>
            /// Size = 5000 reserves the full buffer inline, while only the first byte is named.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 5000), UnsafeValueType()]
            public struct _pbEnhancedBlockBufferTx
            {
                public byte FixedElementField;
            }

            [StructLayout(LayoutKind.Sequential, Size = 5000), UnsafeValueType()]
            public struct _pbEnhancedBlockBufferRx
            {
                public byte FixedElementField;
            }

            [StructLayout(LayoutKind.Sequential, Size = 5000), UnsafeValueType()]
            public struct _pbEnhancedBlockBufferTmp
            {
                public byte FixedElementField;
            }

        }

        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.Generic pHal)
        {

            // The size passed includes the three 5000-byte buffers, so changing Size changes what
            // native init accepts.
            return (Status_t)phpalI14443p4_Sw_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }


        public Status_t Init(Int32 wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalI14443p4_Sw_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }


        public Sw()
        {
            // Pinned single-element array keeps this large struct at a fixed address for native
            // code.
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            // Releases the pin only when finalized, matching native code's reference to the
            // struct.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


        /// <summary>
        /// Get copies the whole struct including the 15000 buffer bytes, so reading it often is
        /// costly.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }

    }
}
