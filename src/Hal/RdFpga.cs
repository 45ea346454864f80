using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using BraviNor.Bal;

namespace BraviNor.Hal
{
    /// <summary>
    /// Managed wrapper for the FPGA reader HAL. It pins its parameter struct and its Tx and Rx
    /// buffers for the native driver and unpins them in the finalizer.
    /// </summary>
    public class RdFpga : Generic
    {
        public enum Config
        {
            TARGET_JOINER = 0xe000,                        /**< Supported for the following card types: #RD_FPGA_TYPE_NFCTARGET */
            LOGGING = 0xe001,                        /**< LogData. This function is for Internal purpose. Supported for the following card types: #RD_FPGA_TYPE_NFCTARGET. */
            FIELD_OFF_TIME_CYCLES = 0xE002,          /**< Field off time in Cycles. Supported for the following card types:#RD_FPGA_TYPE_NFCTARGET. */
            FIELD_OFF_TIME_US = 0xE003               /**< Field off time in us. Supported for the following card types:  #RD_FPGA_TYPE_NFCTARGET */
        }

        public enum Joiner : ushort
        {
            I = 0x8000,        /**< I phase status. */
            Q = 0x8001,        /**< Q phase status. */
            BOTH = 0x8002        /**< Both phases are active. */
        }
		
		/// <summary>
		/// Must mirror the native struct exactly with Pack = 1. The nested 26-byte block stands in
		/// for the thirteen 16-bit configuration shadow entries, since 13 × 2 = 26.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DataParams_t
		{
			// Component Id and Index
            public ushort wId;                                  /**< Component ID will be initialized with #PH_COMP_HAL. */

			// *** Parameters/members needed for proper operation of the component
			public IntPtr pBalDataParams;								/**< Pointer to the Bus Abstraction Layer (BAL) to be used for communication.*/
			public IntPtr pTxBuffer;									/**< Pointer to allocated Buffer used for Transmission.*/
            public ushort wTxBufSize;                            /**< Size of allocated Tx buffer. */
            public ushort wTxBufLen;                             /**< No of valid bytes in Tx buffer. */
			public IntPtr pRxBuffer;									/**< Pointer to local Receive Buffer. */
            public ushort wRxBufSize;                            /**< Length of allocated Rx buffer. */
            public ushort wRxBufLen;                             /**< Length of valid bytes in Rx buffer. */
            public ushort wRxBufStartPos;              /**< Start position in the Rx Buffer. */
            public ushort wTxBufStartPos;              /**< Byte position in the Tx Buffer where data to be send starts. */
            public byte bCardType;                           /**< card type. */
            public ushort wJoiner;                     /**< Joiner to be visible in LowPower mode. */
			
			/// <summary>
			/// The explicit Size reserves all 26 bytes, even though only one ushort is declared, so
			/// the fields after it keep their native offsets.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Size = 26)] 
			[UnsafeValueType]
			public struct CfgShadowBuffer
			{
				public ushort FixedElementField;
			}
			
            public CfgShadowBuffer wCfgShadow; /**< Configuration Shadow 13*2*/
            public ushort wTimingMode;                         /**< Timing mode. */
            public uint dwTimeoutUs;  /**< Timeout time in us used when #PH_HAL_RDFPGAV6_TIMING_US is set or if no timing was defined. */
            public uint dwTimeoutETU;       /**< Timeout time in ETUs for timing mode #PH_EXCHANGE_COMPLETION_ETU. */
            public ushort wAdditionalInfo;             /**< Additional status info buffer. */
            public ushort wTxRxStartBackup;            /**< Tx Rx Start Backup. */
            public uint dwFieldOffTimeCycles;                   /**< Field Off Time In Cycles. */
            public ushort wFieldRecoveryTime;                   /**< Field Recovery Time. */
            public byte bSymbolStart;                               /**< Symbol Start Value. */
            public byte bSymbolEnd;                                 /**< Symbol End Value. */
            public byte bRfResetAfterTo;                    /**< Flag for RfReset operation.*/
            public byte bFieldState;                    /**< Current state of the Field.*/
            public byte bTypeBModeActive;                    /**< Flag for Type3 Operation.*/
		};

		/// <summary>
		/// Returns and assigns a copy of element 0. Edits must be written back as a whole struct.
		/// </summary>
		public RdFpga.DataParams_t DataParams
		{
			get { return m_DataParamsInt[0]; }
			set { m_DataParamsInt[0] = value; }
		}

		public const int DEFAULT_TIMEOUT_MS = 5;
		private const int SHADOW_COUNT = 13;

		private byte[] m_bTxBuffer;
		private GCHandle m_pTxBuffer;
		private byte[] m_bRxBuffer;
		private GCHandle m_pRxBuffer;

		/// <summary>
		/// One-element array pinned in the constructor so the driver can keep a stable pointer to
		/// element 0.
		/// </summary>
		private RdFpga.DataParams_t[] m_DataParamsInt;        

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phhalHw_RdFpgaV6_Init(ref RdFpga.DataParams_t pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalDataParams, IntPtr pTxBuffer, UInt16 wTxBufSize, IntPtr pRxBuffer, UInt16 wRxBufSize);

		/// <summary>
		/// Sizes above 0xFFFF are clamped so that the UInt16 casts below cannot wrap. For example,
		/// 100000 becomes 65535 for both the array and the size given to the driver. Negative sizes
		/// are not clamped, and new byte[] throws on them.
		/// </summary>
		public Status_t Init(BraviNor.Bal.RdFpga pBal, int wTxBufferSize, int wRxBufferSize)
		{			
			if( wTxBufferSize > 0xFFFF) {
				wTxBufferSize = 0xFFFF;
			}
            if (wRxBufferSize > 0xFFFF)
            {
                wRxBufferSize = 0xFFFF;
            }
            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];

            // Previous pins are released before the new arrays are pinned, so repeated Init calls
            // do not leak pinned buffers.
            if (m_pTxBuffer.IsAllocated)
                m_pTxBuffer.Free();

            if (m_pRxBuffer.IsAllocated)
                m_pRxBuffer.Free();

            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
			
            return (Status_t)phhalHw_RdFpgaV6_Init(ref m_DataParamsInt[0], 
                    (UInt16)Marshal.SizeOf(typeof(RdFpga.DataParams_t)), 
                    pBal.m_pDataParams,
					m_pTxBuffer.AddrOfPinnedObject(), (UInt16)wTxBufferSize,
					m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize
					);
        }

        /// <summary>
        /// Clamps the sizes to 0xFFFF the same way, then delegates to the buffer-taking overload
        /// with newly allocated arrays.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, int wTxBufferSize, int wRxBufferSize)
        {
            if (wTxBufferSize > 0xFFFF)
            {
                wTxBufferSize = 0xFFFF;
            }
            if (wRxBufferSize > 0xFFFF)
            {
                wRxBufferSize = 0xFFFF;
            }
            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];

            return Init(wDataParamSize, pBal, wTxBufferSize, m_bTxBuffer, wRxBufferSize, m_bRxBuffer);
        }

        /// <summary>
        /// Pins caller-supplied arrays. The sizes are cast to UInt16 without clamping and must not
        /// exceed the arrays' lengths, or the driver may write past them.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, int wTxBufferSize, byte[] bTxBuffer, int wRxBufferSize, byte[] bRxBuffer)
        {

            if (m_pTxBuffer.IsAllocated)
                m_pTxBuffer.Free();

            if (m_pRxBuffer.IsAllocated)
                m_pRxBuffer.Free();

            m_pTxBuffer = GCHandle.Alloc(bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(bRxBuffer, GCHandleType.Pinned);

            return (Status_t)phhalHw_RdFpgaV6_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pBal.m_pDataParams,
                m_pTxBuffer.AddrOfPinnedObject(), (UInt16)wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize);
        }

		public RdFpga()
		{
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		/// <summary>
		/// The only release point for the pins, because there is no Dispose.
		/// </summary>
		~RdFpga()
		{
			if(m_pTxBuffer.IsAllocated)
				m_pTxBuffer.Free();

			if(m_pRxBuffer.IsAllocated)
				m_pRxBuffer.Free();

			if(m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}
    }
}
