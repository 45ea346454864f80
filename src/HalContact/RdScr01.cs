using System.Runtime.InteropServices;

namespace BraviNor.HalContact
{
    /// <summary>
    ///  This class exposes the Hal functions of the RdScr01 controller trough class methods.
    /// </summary>
    public class RdScr01 : Generic
    {
        #region DataStructs

        /// <summary>
        /// This structure holds all RdScr01 specific values.
        /// This structure is initialized by the phhalHwContact_RdScr01_Init function.
        /// It can't be directly accessed but must be provided as parameter for the HAL and BAL functions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Pack = 1 and the field order must match the native struct. Its size is passed to
            /// Init.
            /// </summary>
            public ushort wId; /**< Layer ID for this structure*/
            public System.IntPtr pBalDataParams; /**< Pointer to a BAL component to use for communication with the coupler (or simulator) */
            public System.IntPtr pTxBuffer; /**< Pointer to tx buffer as used with TxBufLen*/
            public ushort wTxBufSize; /**< Size of tx buffer in bytes */
            public ushort wTxBufLen; /**< Length of valid data in tx buffer */
            public System.IntPtr pRxBuffer; /**< Pointer to rx buffer as used with RxBufStartPPos */
            public ushort wRxBufSize; /**< Size of rx buffer in bytes */
            public ushort wRxBufLen; /**< Length of valid data in rx buffer */
            public ushort wRxBufStartPos; /**< Start position in the RxBuffer */
            public uint dwNumExpectedBytes; /** < Number of expected bytes in the response. */
            public uint dwATRLength; /**< Answer to reset; first byte is ATR length */
            public fixed byte pAtr[33]; /**< Answer to reset; array */
            public System.IntPtr pIntBuffer; /**< Pointer to the internal buffer used for transfer from/to COM port and bus line. */
            /// <summary>
            /// Here the internal buffer length and size are uint, whereas the Micropross layout
            /// uses ushort.
            /// </summary>
            public uint dwIntBufferLen; /**< Used bytes in the internal buffer (usually: dwIntBufferLen = 2*max(TxBufLen,RxBufLen) */
            public uint dwIntBufferSize; /**< Allocated size of the Internal buffer. */
            public byte bProtocolType; /**< 1 for T=1 and 0 for T=0 */
            public uint dwI2CRxPollingTimeoutMs; /**< Timeout value for reception over I2C layer, that is used/adapted in HAL exchange during polling state. */
            public ushort wTimingMode; /**< Current timing mode (see 'Values for wTimingMode' below) */
            public ulong qwTiming_ns; /**< Current timing value in nanoseconds (0..281474976710655) */
            public fixed uint wCfgShadow[SHADOW_COUNT];
            public byte bCommunicationChannel;  /**< communication channel: I2C (\ref PHHAL_HW_RDSCR01_BAL_I2C), Micropross-Coupler (\ref PHHAL_HW_RDSCR01_BAL_MICROPROSS) */
            public ushort wSlaveAddress;  /**< I2C bus address of the RdScr01 deivce (used by BAL) */
            public uint dwBitrate;  /**< Bit rate of the desired I2C bus communication */
            public byte bClkStretch;  /**< Flag whether clock stretching is permitted by all bus participants, e.g. master and slave) */
            public byte bHsMode;  /**< Flag whether high speed mode is desired or not */
        }
        #endregion

        #region Enums

        /// <summary>
        /// Used by the \ref phhalHwContact_I2C_SetConfig function to
        /// specify the configuration type.
        /// </summary>
        public enum Config : int
        {
            BITRATE = 57344,
            STOPBITS = 57345,
            DTR = 57346,
            RTS = 57347,
            PARITY = 57348,
            FI = 57349,
            DI = 57350,
        }

        /// <summary>
        /// \anchor dtr_values
        /// DTR configuration values
        /// Used by the \ref phhalHwContact_RdScr01_SetConfig function
        /// to specify the DTR value in combination with PH_HALHWCONTACT_RDSCR01_CONFIG_DTR.
        /// </summary>
        public enum DTR : int
        {
            DTR_LOW = 0,
            DTR_HIGH = 1,
        }

        /// <summary>
        /// \anchor parity_values
        /// Parity configuration values
        /// Used by the \ref phhalHwContact_RdScr01_SetConfig function
        /// to specify the parity value in combination with
        /// #PH_HALHWCONTACT_RDSCR01_CONFIG_PARITY.
        /// </summary>
        public enum Parity : int
        {
            NONE = 0,
            ODD = 1,
            EVEN = 2,
        }

        /// <summary>
        /// \anchor rts_values
        /// Rts configuration values
        /// Used by the \ref phhalHwContact_RdScr01_SetConfig function
        /// to specify the RTS value in combination with #PH_HALHWCONTACT_RDSCR01_CONFIG_RTS.
        /// </summary>
        public enum RTS : int
        {
            RTS_LOW = 0,
            RTS_HIGH = 1,
        }

        #endregion

        #region ExternalFunctions
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_RdScr01_Init(
                ref DataParams_t pDataParams,
                ushort wSizeOfDataParams,
                System.IntPtr pBalDataParams,
                System.IntPtr pTxBuffer,
                ushort wTxBufSize,
                System.IntPtr pRxBuffer,
                ushort wRxBufSize,
                System.IntPtr pInternalBuffer,
                uint wInternalBufferLen);
        #endregion

        #region publicFunctions
        /// <summary>
        /// Same buffer setup as Micropross.Init, except that the internal buffer length goes to the
        /// native layer as uint. Example: tx 256 and rx 300 give a 632-byte internal buffer and a
        /// 302-byte rx buffer.
        /// </summary>
        public Status_t Init(Bal.Generic pBal, int wTxBufferSize, int wRxBufferSize)
        {
            int reservedSize = 0;
            // The internal buffer is twice the larger exchange buffer plus RESERVED_BUFFER_LEN,
            // limited when that sum exceeds 65535.
            if ((2 * System.Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN) > 65535)
            {
                reservedSize = 65536;
            }
            else
            {
                reservedSize = 2 * System.Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN;
            }
            // Two CRC bytes are reserved. The total is capped at 65535 because the rx size is
            // passed as a ushort.
            if ((wRxBufferSize + RESERVED_BUFFER_CRC_LEN) > 65535)
            {
                wRxBufferSize = 65535;
            }
            else
            {
                wRxBufferSize += RESERVED_BUFFER_CRC_LEN;
            }
            // Frees pins from a previous Init so the replaced arrays can be collected.
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }
            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }
            if (m_pIntBuffer.IsAllocated)
            {
                m_pIntBuffer.Free();
            }


            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];
            m_bIntBuffer = new byte[reservedSize];

            // The buffers are pinned because the native layer keeps their addresses after Init
            // returns.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            m_pIntBuffer = GCHandle.Alloc(m_bIntBuffer, GCHandleType.Pinned);

            return (Status_t)phhalHwContact_RdScr01_Init(
                    ref m_DataParamsInt[0],
                    (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                    pBal.m_pDataParams,
                    m_pTxBuffer.AddrOfPinnedObject(),
                    (ushort)wTxBufferSize,
                    m_pRxBuffer.AddrOfPinnedObject(),
                    (ushort)wRxBufferSize,
                    m_pIntBuffer.AddrOfPinnedObject(),
                    (uint)reservedSize);
        }
        #endregion

        #region constructor
        /// <summary>
        /// Pins the struct array so the address passed to the native layer does not move.
        /// </summary>
        public RdScr01()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases all pins held by this instance.
        /// </summary>
        ~RdScr01()
        {
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }
            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }
            if (m_pIntBuffer.IsAllocated)
            {
                m_pIntBuffer.Free();
            }

            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Returns currently used DataParams struct.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; assign it back through the setter for changes to be visible to the
            // native layer.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }
        #endregion
        #region privateVariables
        private byte[] m_bTxBuffer;
        private GCHandle m_pTxBuffer;

        private byte[] m_bRxBuffer;
        private GCHandle m_pRxBuffer;

        private byte[] m_bIntBuffer;
        private GCHandle m_pIntBuffer;
        private DataParams_t[] m_DataParamsInt;
        #endregion

        #region defines

        public const int DEFAULT_TIMEOUT_MS = 5;

        /// <summary>
        /// These constants determine the struct layout and the buffer sizing in Init.
        /// </summary>
        const int SHADOW_COUNT = 104;
        const int RESERVED_BUFFER_LEN = 32;
        const int RESERVED_BUFFER_CRC_LEN = 2;
        #endregion
    }
}
