using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;
using BraviNor.KeyStore;

namespace BraviNor.Hal
{
	/// <summary>
	/// Managed wrapper for the card simulator HAL. Each instance owns one pinned parameter struct
	/// and three pinned buffers that the native driver keeps pointers to after Init returns, so the
	/// buffers must stay pinned until the object is finalized.
	/// </summary>
	public class RdCardSim : Generic
	{
		/// <summary>
		/// Field order, types and Pack = 1 must match the native parameter struct byte for byte.
		/// Init passes Marshal.SizeOf of this type as the size, so adding, removing or reordering a
		/// field changes what the driver reads and writes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DataParams_t
		{
			// Component Id and Index
			public ushort wId;                                  /**< Component ID will be initialized with #PH_COMP_HAL. */

			// *** Parameters/members needed for proper operation of the component
			public IntPtr pBalDataParams;								/**< Pointer to the Bus Abstraction Layer (BAL) to be used for communication.*/
			public IntPtr pKeyStoreDataParams;							/**< Pointer to the Key Store Data layer to be used for security operations.*/
			public IntPtr pTxBuffer;									/**< Pointer to allocated Buffer used for Transmission.*/
			public ushort wTxBufSize;                            /**< Size of allocated Tx buffer. */
			public ushort wTxBufLen;                             /**< No of valid bytes in Tx buffer. */
			public byte bTxLastBits;                         /**< No of valid bits in last byte of Tx buffer. (0 for complete byte) */
			public IntPtr pRxBuffer;									/**< Pointer to local Receive Buffer. */
			public ushort wRxBufSize;                            /**< Length of allocated Rx buffer. */
			public ushort wRxBufLen;                             /**< Length of valid bytes in Rx buffer. */
			public ushort wRxBufStartPos;              /**< Start position in the Rx Buffer. */
			public byte bRxAlign;                            /**< Bit position for the first bit received. */
			public ushort wAdditionalInfo;             /**< Additional status info buffer. */
			public byte bCardType;                           /**< card type. */
			public ushort wRx2TxWait;                  /**< sync. option for 15693; FrameGap between EOF of tag response and SOF of Reader command. */
			public byte bTxBAUD;                             /**< Transmission card and reader baudrate (same). */
			public byte bRxBAUD;                             /**< Reception card and reader baudrate (same). */
			public byte bTxCrc;                              /**< Transmission CRC operating mode. */
			public byte bRxCrc;                              /**< Reception CRC operating mode. */
			public byte bParity;                             /**< Operating mode for the parity. */
			public uint dwResetWaitTime;   /**< Wait time in ms after ISO 14443 RF Off. */
			public uint dwResetRecoveryTime;               /**< Wait time in ms after RATS. To be defined in any AN. */
			public IntPtr pIntBuffer;                                  /**< Pointer to allocated Buffer used for temporary purposes.*/
			public ushort wIntBufferLen;                         /**< Size of allocated Internal buffer.*/
			public ushort wIntBufferAlloc;            /**< Size of allocated Internal buffer.*/
			public ushort wTimingMode;                         /**< Timing mode. */
			public byte bTimeoutUnit;                        /**< Timeout unit. */
			public uint dwTimingUs;     /**< Customer defined timing in us. */
			public byte bTPactive;                           /**< ISO 7816-3 T=1 Protocol Active flag. */
			public ushort wTimeT1;                            /**< ISO 7816-3 T=1 Protocol BGT(block guard timing). */
			public ushort wTimeT2;                            /**< ISO 7816-3 T=1 Protocol Block Wait Time(BWT). */
			public ushort wTimeT3;                            /**< ISO 7816-3 T=1 Protocol Block Wait Time at 1st byte transmit (BWT_temp). */
			public ushort wTimeT4;                            /**< ISO 7816-3 T=1 Protocol Character Wait time(CWT) */
			public ushort wSyncOption;                 /**< sync. option for ISO15693; Time gap between reader modulation pause and first subcarrier pulse. */
			public byte bEnvEnable;                          /**< Enable ENV frame (used in C-ticket). */
			public byte bC40ModeEnabled;                     /**< C40 mode enabled (transceive and internal authentication as Master Card). */
		};

		public enum Config
		{
		    COMMUNICATION_CONFIG = 0xE000,    /**<
                                                                Supported for the following card types:
                                                                - #RD_CARDSIM_TYPE_MIFARE_PRO_T0,
                                                                - #RD_CARDSIM_TYPE_ISO7816_T0,
                                                                - #RD_CARDSIM_TYPE_ISO7816_T1,
                                                                - #RD_CARDSIM_TYPE_ISO7816_IO3,.
                                                                - #RD_CARDSIM_TYPE_C_TICKET,.
                                                                
                                                                Value of this parameter specifies the Historical Bytes as per ISO 7816 which configures
                                                                communication link between the activated card and the Bus Abstraction Layer.
                                                                The Historical bytes consists of the following items:
                                                                - Category indicator (TB(1)), indicates the format of the historical characters and its contents.
                                                                 Currently defined indicator values:
                                                                 - #RD_CARDSIM_TB_MF_PRO_T0,
                                                                 - #RD_CARDSIM_TB_ISO_T0,
                                                                 - #RD_CARDSIM_TB_ISO_T1,
                                                                 - #RD_CARDSIM_TB_ISO_IO3.
                                                                - Historical Bytes (optional).												
                                                                The Historical bytes of the ATR (ISO 7816-3:Table 7) are not checked in the BAL.
                                                                For Systems compliant with 4 contacts and T=0 protocol the check of historical bytes is
                                                                to be implemented at Application layer.
                                                                For systems that require ATR and PTS compliance to ISO 7816, the check of ATR and PTS
                                                                are to be handled by the Application Layer*/
            TIME_T1             = 0xE001,       /**< ETU's for T1 in IO341 timer 0. Supported for ISO3 card type only.
                                                     - Range: 0 - 0xFFFF. The default timer value needs T1 to be configured. To configure, use pcl_SetPropertyReq. */
            TIME_T2             = 0xE002,       /**< ETU's for T2 in IO341 timer 1. Supported for ISO3 card type only.
                                                     - Range: 0 - 0xFFFF. The default timer value needs T2 to be configured. To configure, use pcl_SetPropertyReq. */
            TIME_T3             = 0xE003,       /**< ETU's for T3 in IO341 timer 2. Supported for ISO3 card type only.
                                                     - Range: 0 - 0xFFFF. The default timer value needs T3 to be configured. To configure, use pcl_SetPropertyReq. */
            TIME_T4             = 0xE004,       /**< ETU's for T4 in IO341 timer 3. Supported for ISO3 card type only.
                                                     - Range: 0 - 0xFFFF. The default timer value needs T4 to be configured. To configure, use pcl_SetPropertyReq. */
            SYNC_OPTION         = 0xE005,       /**< Sync option for ISO15693. Supported for ISO3 card type only.
                                                     - #RD_CARDSIM_SYNC_MODE_STRICT. 
                                                     - #RD_CARDSIM_SYNC_MODE_NORMAL. */
            ENV_ENABLE          = 0xE006,       /**< Used in authentication procedure of C-ticket card type. Send ENV before LA during mutual
                                                    authentication. Not for use in standard ISO7816. Supported for C-ticket card type only
                                                     - #RD_CARDSIM_ENV_DISABLED. 
                                                     - #RD_CARDSIM_ENV_ENABLED. */

            UT_FI               = 0xE007,       /**< Clock rate conversion factor Fi. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - Range: 0 - 0xF. The default timer value needs UT_FI to be configured. To configure, use pcl_SetPropertyReq. */
            UT_DI               = 0xE008,       /**< Baud bit rate adjustment factor Di. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - Range: 0 - 0xF. The default timer value needs UT_DI to be configured. To configure, use pcl_SetPropertyReq. */
            UT_ETU_CLK          = 0xE009,       /**< Number of clock cycles of the ETU. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - Range: 0 - 0xFFFF. The default timer value needs UT_ETU_CLK to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_STOPBITS         = 0xE00A,       /**< Sets number of Stop bits. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_STOPBITS_1 
                                                     - #RD_CARDSIM_STOPBITS_1_5
                                                     - #RD_CARDSIM_STOPBITS_2 */
            UT_CWI              = 0xE00B,       /**< ATR-TA(1): Character Waiting time Integer. Supported for ISO7816_T1 card type only.
                                                     - Range: 0 - 0xF. The default timer value needs UT_CWI to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_BWI              = 0xE00C,       /**< ATR-TA(2) : Block Waiting time Integer. Supported for ISO7816_T1 card type only.
                                                     - Range: 0 - 0xF. The default timer value needs UT_BWI to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_FWI              = 0xE00D,       /**< ATR-TB(1): Maximum waiting time for activating card. Supported for ISO7816_T1 card type only.
                                                     - Range: 0 - 0xF. The default timer value needs UT_FWI to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_WI               = 0xE00E,       /**< Waiting time Factor. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - Range: 0x0A - 0xFF. The default timer value needs UT_WI to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_T0               = 0xE00F,       /**< Supported for ISO7816_T0 card type only. These predefined values configure the card type:
                                                     - #RD_CARDSIM_SFRAME_DISABLE.
                                                     - #RD_CARDSIM_SFRAME_ENABLE. */
            UT_T1               = 0xE010,       /**< Supported for ISO7816_T1 card type only. These predefined values configure the card type:
                                                     - #RD_CARDSIM_SFRAME_DISABLE.
                                                     - #RD_CARDSIM_SFRAME_ENABLE. */
            UT_RSTTYPE          = 0xE011,       /**< Supported for ISO7816_T1 card type only. These predefined values configure the card type:
                                                     - #RD_CARDSIM_RESET_TYPE_SIMULATED_COLD.
                                                     - #RD_CARDSIM_RESET_TYPE_CUSTOMER_COLD. */
            UT_CRC_LRC          = 0xE012,       /**< Supported for ISO7816_T1 card type and RD_CARDSIM_SFRAME_ENABLE only.
                                                     - #RD_CARDSIM_CRC_LRC_CRC. */
            UT_N                = 0xE013,       /**< ATR-TC(1): Guard Time(GT). Supported for ISO7816_T1 card type only.
                                                     - Range: 0x00 - 0xFE. The default timer value needs UT_N to be configured. To configure, use pcl_SetPropertyReq.  */
            UT_PARITY           = 0xE014,       /**< Sets the parity type. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_PARITY_DISTABLE.
                                                     - #RD_CARDSIM_PARITY_EVEN. */
            UT_INV              = 0xE015,       /**< Data convention - direct or inverse. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_CONV_DIRECT.
                                                     - #RD_CARDSIM_CONV_INVERSE. */
            UT_PAROFF           = 0xE016,       /**< For internal use only. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_PAROFF_DISABLE.
                                                     - #RD_CARDSIM_PAROFF_ENABLE.  */
            UT_PARERRCNT        = 0xE017,       /**<  Supported for ISO7816_T0, ISO7816_T1 card types only. */
            UT_PARERR           = 0xE018,       /**< Sets timer to wait for start bit to be rising after error reset.  Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                        - Range: 0 - 0xFF. The default timer value needs UT_PARERR to be configured. To configure, use pcl_SetPropertyReq. */
            UT_SFRAME           = 0xE019,       /**< ISO 7816-3 FIS(S-Frame) Sequence. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_SFRAME_DISABLE. 
                                                     - #RD_CARDSIM_SFRAME_ENABLE. */
            UT_CLKSTOP          = 0xE01A,       /**< ISO 7816-3 clock stop (T=0 and T=1 ONLY).  Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_CLKSTOP_NO_PREF. 
                                                     - #RD_CARDSIM_CLKSTOP_L_LEVEL.
                                                     - #RD_CARDSIM_CLKSTOP_PULSE.
                                                     - #RD_CARDSIM_CLKSTOP_H_LEVEL. */
            UT_CLASS            = 0xE01B,       /**< Supported for ISO7816_T0, ISO7816_T1 card types only. These predefined values configure the card type:
                                                     - #RD_CARDSIM_CLASS_5_0(
                                                     -  #RD_CARDSIM_CLASS_1_8.
                                                     - #RD_CARDSIM_CLASS_3_3.  */
            UT_TB_CLK           = 0xE01C,       /**< User defined ISO7816-3 timing. Supported for ISO7816_T0, ISO7816_T1 card types only.
                                                     - #RD_CARDSIM_TB_CLK_CUSTOMER.
                                                     - #RD_CARDSIM_TB_CLK_PROP. */
            UT_RBSYNC           = 0xE01D,       /**< Supported for ISO7816_T0, ISO7816_T1 card types only. Sets the receive block sync.
                                                     - #RD_CARDSIM_RBSYNC_CUSTOMER. */
            RX2TXWAIT           = 0xE01E,       /**< Supported for ISO15693 card type only. These predefined values configure the synchronisation between tag response and next command:
                                                     - #RD_CARDSIM_RX2TXWAIT_STRICT.
                                                     - #RD_CARDSIM_RX2TXWAIT_NORMAL. */
            ENV_C40_MODE        = 0xE01F,       /**< It controls the behavior of the #phhal_RdCardSim_Sw_IntAuthenticate2CT for Card Simulation Component on the
                                                    Master or Slave side during Intra Sector Transaction.
                                                     - #RD_CARDSIM_ENV_C40_DISABLED.
                                                     - #RD_CARDSIM_ENV_C40_ENABLED. */
        }
		
		/// <summary>
		/// Single-element array so that element 0 has a stable address once the array is pinned in
		/// the constructor. Every native call passes element 0 by reference, and the driver fills
		/// it in place.
		/// </summary>
		private DataParams_t[] m_DataParamsInt;
		private byte[] m_bTxBuffer;
		private byte[] m_bRxBuffer;
		private byte[] m_bHalTmpBuffer;

		/// <summary>
		/// These handles keep the Tx, Rx and temporary buffers pinned while the driver holds their
		/// addresses. They are released before each re-pin and in the finalizer.
		/// </summary>
		private GCHandle m_pHalTmpBuffer;
		private GCHandle m_pTxBuffer;
		private GCHandle m_pRxBuffer;

		[DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phhalHw_RdCardSim_Init(ref RdCardSim.DataParams_t pDataParams,
            UInt16 wSizeOfDataParams,
            IntPtr pBalDataParams,
            IntPtr pKeyStoreDataParams,
            IntPtr pTxBuffer,
            UInt16 wTxBufSize,
            IntPtr pRxBuffer,
            UInt16 wRxBufSize,
            IntPtr pInternalBuffer,
            UInt16 wInternalBufferLen);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phhalHw_RdCardSim_Cmd_DownloadImage(ref RdCardSim.DataParams_t pDataParams, int dAddress, byte bMemType, ref UInt16 pImageLen, byte[] pImage);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phhalHw_RdCardSim_Cmd_WaferTestExchange(ref RdCardSim.DataParams_t pDataParams, UInt16 wOption, byte[] pTxBuffer, UInt16 wTxLength, ref IntPtr ppRxBuffer, ref UInt16 pRxLength);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phhalHw_RdCardSim_Cmd_SetTestPadValue(ref RdCardSim.DataParams_t pDataParams, byte bValue);

        /// <summary>
        /// Allocates fresh buffers of the given sizes, pins them and hands their addresses to the
        /// driver. Calling it again replaces the buffers, and the old pins are released first. A
        /// null key store is passed as a null pointer, while pBal must not be null.
        /// </summary>
        public Status_t Init(BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore, UInt16 wTxBufferLength, UInt16 wRxBufferLength, UInt16 wTmpBufferLength)
		{
			IntPtr iptrKeyStore;
			if (pKeyStore != null) {
				iptrKeyStore = pKeyStore.m_pDataParams;
			} else {
				iptrKeyStore = System.IntPtr.Zero;
			}

			// The lengths are UInt16, so each buffer holds at most 65535 bytes and matches the
			// size field the driver receives. A length of zero gives an empty array that is still
			// pinned and passed.
			m_bTxBuffer = new byte[wTxBufferLength];
			m_bRxBuffer = new byte[wRxBufferLength];
			m_bHalTmpBuffer = new byte[wTmpBufferLength];

			// Old handles are freed only after the new arrays exist, so a repeated Init unpins the
			// previous buffers before pinning the new ones. Otherwise the old arrays would stay
			// pinned and never be collected.
			FreeBufferHandles();

			m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
			m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
			m_pHalTmpBuffer = GCHandle.Alloc(m_bHalTmpBuffer, GCHandleType.Pinned);

			// The size passed is that of the managed struct layout, so it follows whatever
			// DataParams_t declares.
			return (Status_t)phhalHw_RdCardSim_Init(ref m_DataParamsInt[0], 
                    (UInt16)Marshal.SizeOf(typeof(RdCardSim.DataParams_t)), 
                    pBal.m_pDataParams,
					iptrKeyStore,
					m_pTxBuffer.AddrOfPinnedObject(), wTxBufferLength,
					m_pRxBuffer.AddrOfPinnedObject(), wRxBufferLength,
					m_pHalTmpBuffer.AddrOfPinnedObject(), wTmpBufferLength
					);
		}

		/// <summary>
		/// Variant for callers that supply their own buffers and struct size. The int sizes are
		/// cast to UInt16, so a value above 65535 wraps. For example, 70000 is passed as 4464. A
		/// size larger than its array would let the driver write past it, so callers must keep each
		/// size within its array length.
		/// </summary>
		public Status_t Init(UInt16 wDataParamSize, BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore,
			int wTxBufferSize, byte[] bTxBuffer, int wRxBufferSize, byte[] bRxBuffer, int wTmpBufferSize, byte[] bHalTmpBuffer)
		{
			// The handles are freed before the caller's arrays are pinned, so a second Init never
			// leaves the earlier buffers pinned.
			FreeBufferHandles();

			m_pTxBuffer = GCHandle.Alloc(bTxBuffer, GCHandleType.Pinned);
			m_pRxBuffer = GCHandle.Alloc(bRxBuffer, GCHandleType.Pinned);
			m_pHalTmpBuffer = GCHandle.Alloc(bHalTmpBuffer, GCHandleType.Pinned);

			IntPtr iptrKeyStore;
			if (pKeyStore != null) {
				iptrKeyStore = pKeyStore.m_pDataParams;
			} else {
				iptrKeyStore = System.IntPtr.Zero;
			}

			return (Status_t)phhalHw_RdCardSim_Init(ref m_DataParamsInt[0], wDataParamSize, pBal.m_pDataParams, iptrKeyStore,
				m_pTxBuffer.AddrOfPinnedObject(), (UInt16)wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize,
				m_pHalTmpBuffer.AddrOfPinnedObject(), (UInt16)wTmpBufferSize);
		}

		/// <summary>
		/// Safe to call when nothing is pinned yet, because each handle is checked with IsAllocated
		/// before Free.
		/// </summary>
		private void FreeBufferHandles()
		{
			if (m_pRxBuffer.IsAllocated)
				m_pRxBuffer.Free();

			if (m_pTxBuffer.IsAllocated)
				m_pTxBuffer.Free();

			if (m_pHalTmpBuffer.IsAllocated)
				m_pHalTmpBuffer.Free();
		}

		/// <summary>
		/// The parameter array is pinned for the whole object lifetime, because native code keeps
		/// its address between calls. m_pDataParamsInt is declared in the base type.
		/// </summary>
		public RdCardSim()
		{
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);

		}

		/// <summary>
		/// Releases every pin. There is no Dispose, so the buffers stay pinned until the garbage
		/// collector finalizes this object.
		/// </summary>
		~RdCardSim()
		{
			if (m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();

			if (m_pRxBuffer.IsAllocated)
				m_pRxBuffer.Free();

			if (m_pTxBuffer.IsAllocated)
				m_pTxBuffer.Free();

			if (m_pHalTmpBuffer.IsAllocated)
				m_pHalTmpBuffer.Free();
		}

		/// <summary>
		/// Reads and writes a copy of the struct. Changing a field on the returned value does not
		/// reach the driver unless the whole struct is assigned back.
		/// </summary>
		public DataParams_t DataParams
		{
			get { return m_DataParamsInt[0]; }
			set { m_DataParamsInt[0] = value; }
		}

		/// <summary>
		/// imgLen is passed by reference only to satisfy the native signature. Any length the
		/// driver writes back is discarded.
		/// </summary>
		public Status_t DownloadImage(int Addr, byte MemTyp, UInt16 imgLen, byte[] image)
		{
			return (Status_t)phhalHw_RdCardSim_Cmd_DownloadImage(ref m_DataParamsInt[0], Addr, MemTyp, ref imgLen, image);
		}

		/// <summary>
		/// The received data stays in native memory owned by the driver and is copied out before
		/// returning. Throws if pTxBuffer is null. wOption and the Tx length are truncated to
		/// UInt16, so Tx arrays longer than 65535 bytes send a wrapped length.
		/// </summary>
		public Status_t WaferTestExchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
		{
			Status_t Status;
			UInt16 rxLength = 0x0000;
			IntPtr pRxBuf = System.IntPtr.Zero;
			Status = (Status_t)phhalHw_RdCardSim_Cmd_WaferTestExchange(ref m_DataParamsInt[0], (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, ref pRxBuf, ref rxLength);

			// A null pointer or a zero length yields a null output array rather than an empty one,
			// whatever the status. Callers must check for null.
			if ((pRxBuf != System.IntPtr.Zero) && (rxLength > 0))
			{
				pRxBuffer = new byte[rxLength];
				// The copy is needed because the driver may reuse its receive buffer on the next
				// command, which would overwrite the returned data.
				System.Runtime.InteropServices.Marshal.Copy(pRxBuf, pRxBuffer, 0, rxLength);
			}
			else pRxBuffer = null;

			return Status;
		}

		public Status_t SetTestPadValue(byte bValue)
		{
			return (Status_t)phhalHw_RdCardSim_Cmd_SetTestPadValue(ref m_DataParamsInt[0], bValue);
		}
	}
}
