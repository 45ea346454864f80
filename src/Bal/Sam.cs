using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the native SAM layer, which runs over another already set-up connection passed to
    /// Init. The native side keeps pointers into the ATR, transmit and receive arrays, so they stay
    /// pinned from Init until the next Init or finalisation.
    /// </summary>
    public class Sam : Generic
    {
        #region Constants
        /// <summary>
        /// Added to the caller's transmit size in Init. For example a 256-byte command gets a
        /// 269-byte buffer.
        /// </summary>
        private const int RESERVED_BUFFER_LEN = 13;                 // Number of bytes reserved for TDA communication.
        /// <summary>
        /// Added to the caller's receive size in Init. For example a 256-byte request gets a
        /// 264-byte buffer.
        /// </summary>
        private const int RX_OVERLAP_LEN_EX_MAX = 8;                // Laenge des in der EX als Overlap disponierten Puffers (4 x 2 Bytes)
        #endregion

        #region Dll-Imports
        /// <summary>
        /// The data params are passed by ref to the first element of a pinned one-element array, so
        /// the address the native side keeps stays valid while the handle is held.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private unsafe static extern ushort phbalReg_Sam_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pBalDataParams, System.IntPtr pAtrBuffer, ushort wAtrBufSize, System.IntPtr pTxBuffer, ushort wTxBufSize, System.IntPtr pRxBuffer, ushort wRxBufSize);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the data structure for controlling the SAM.
        /// </summary>
        /// <param name="oBal">Reference to an instance of type <see cref="Generic"/> the communication shall be performed with.
        /// Since initialisation is calling the underlying parameter initialisation functions, it is expected that the passed BAL
        /// supports all communication that shall be performed between the SAM and the card.</param>
        /// <param name="wTxBufferSize">Size in bytes of the buffer that shall be used when communicating with the SAM.
        /// The specified length is the maximum length of a command to the SAM. It will be extended by 13 bytes to fit the TDA communication.
        /// Please consult the <i>P_ObsariaRdLib SAM</i> specification for further detail on the effective receive buffer size needed.</param>
        /// <param name="wRxBufferSize">Size in bytes of the buffer that shall be used when receiving data from the SAM.</param>
        /// <param name="aAtrBuffer">Returns the buffer for the SAM's ATR. The returned buffer is always 254 bytes in size.</param>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init(Generic oBal, int wTxBufferSize, int wRxBufferSize, out byte[] aAtrBuffer)
        {
            // Add the reserve and cap at 65535, because the native call takes ushort sizes. For
            // example 65530 becomes 65535, not 65543. A negative input is not rejected here.
            wTxBufferSize = (wTxBufferSize + RESERVED_BUFFER_LEN > 65535) ? 65535 : wTxBufferSize + RESERVED_BUFFER_LEN;
            // Same clamp for the receive side. For example 100 becomes 108, and 65530 becomes
            // 65535.
            wRxBufferSize = (wRxBufferSize + RX_OVERLAP_LEN_EX_MAX > 65535) ? 65535 : wRxBufferSize + RX_OVERLAP_LEN_EX_MAX;

            // A repeated Init releases the old pins before making new arrays. Without this the old
            // arrays would stay pinned until finalisation.
            if (pAtrBuffer.IsAllocated)
            {
                pAtrBuffer.Free();
                // This only clears the out parameter, which C# requires to be assigned. The buffer
                // the caller got from an earlier call is no longer the one native code uses.
                aAtrBuffer = null;
            }
            if (pTxBuffer.IsAllocated)
            {
                pTxBuffer.Free();
                aTxBuffer = null;
            }
            if (pRxBuffer.IsAllocated)
            {
                pRxBuffer.Free();
                aRxBuffer = null;
            }

            // The ATR buffer is always 254 bytes, whatever sizes are requested.
            aAtrBuffer = new byte[254];
            pAtrBuffer = GCHandle.Alloc(aAtrBuffer, GCHandleType.Pinned);

            aTxBuffer = new byte[wTxBufferSize];
            pTxBuffer = GCHandle.Alloc(aTxBuffer, GCHandleType.Pinned);

            aRxBuffer = new byte[wRxBufferSize];
            pRxBuffer = GCHandle.Alloc(aRxBuffer, GCHandleType.Pinned);

            // The pins must exist before this call, because only their addresses are handed over.
            // The sizes passed are the clamped values, so they fit the ushort casts.
            return phbalReg_Sam_Init(ref aDataParamsInt[0], (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataParams_t)), oBal.m_pDataParams, pAtrBuffer.AddrOfPinnedObject(), (ushort)aAtrBuffer.Length, pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize, pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize);
        }

        /// <summary>
        /// Initialises the data structure for controlling the SAM.
        /// </summary>
        /// <param name="wDataParamSize">Size of the datastructure</param>
        /// <param name="oBal">Reference to an instance of type <see cref="Generic"/> the communication shall be performed with.
        /// Since initialisation is calling the underlying parameter initialisation functions, it is expected that the passed BAL
        /// supports all communication that shall be performed between the SAM and the card.</param>
        /// <param name="wTxBufferSize">Size in bytes of the buffer that shall be used when communicating with the SAM.
        /// The specified length is the maximum length of a command to the SAM. It will be extended by 13 bytes to fit the TDA communication.
        /// Please consult the <i>P_ObsariaRdLib SAM</i> specification for further detail on the effective receive buffer size needed.</param>
        /// <param name="wRxBufferSize">Size in bytes of the buffer that shall be used when receiving data from the SAM.</param>
        /// <param name="aAtrBuffer">Returns the buffer for the SAM's ATR. The returned buffer is always 254 bytes in size.</param>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init(ushort wDataParamSize, Generic oBal, int wTxBufferSize, int wRxBufferSize, out byte[] aAtrBuffer)
        {
            // This overload differs only in passing the caller's data-param size instead of the
            // marshalled struct size. The clamp works the same way as in the other overload.
            wTxBufferSize = (wTxBufferSize + RESERVED_BUFFER_LEN > 65535) ? 65535 : wTxBufferSize + RESERVED_BUFFER_LEN;
            wRxBufferSize = (wRxBufferSize + RX_OVERLAP_LEN_EX_MAX > 65535) ? 65535 : wRxBufferSize + RX_OVERLAP_LEN_EX_MAX;

            // As in the other overload, old pins are released first so a repeated Init does not
            // leave them held.
            if (pAtrBuffer.IsAllocated)
            {
                pAtrBuffer.Free();
                aAtrBuffer = null;
            }
            if (pTxBuffer.IsAllocated)
            {
                pTxBuffer.Free();
                aTxBuffer = null;
            }
            if (pRxBuffer.IsAllocated)
            {
                pRxBuffer.Free();
                aRxBuffer = null;
            }

            aAtrBuffer = new byte[254];
            pAtrBuffer = GCHandle.Alloc(aAtrBuffer, GCHandleType.Pinned);

            aTxBuffer = new byte[wTxBufferSize];
            pTxBuffer = GCHandle.Alloc(aTxBuffer, GCHandleType.Pinned);

            aRxBuffer = new byte[wRxBufferSize];
            pRxBuffer = GCHandle.Alloc(aRxBuffer, GCHandleType.Pinned);

            // Here the native side is given wDataParamSize exactly as the caller supplies it.
            return phbalReg_Sam_Init(ref aDataParamsInt[0], wDataParamSize, oBal.m_pDataParams, pAtrBuffer.AddrOfPinnedObject(), (ushort)aAtrBuffer.Length, pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize, pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize);
        }
        #endregion

        #region Type Definitions
        /// <summary>
        /// Enumeration specifying he communication type used for the SAM.
        /// </summary>
        public enum CommunicationType : ushort
        {
            /// <summary>
            /// T=1/0 signalling protocol.
            /// </summary>
            TDA = 1,
            /// <summary>
            /// I2C communication.
            /// </summary>
            I2C = 2
        }

        /// <summary>
        /// Configuration items for the SAM.
        /// </summary>
        public enum Config : ushort
        {
            /// <summary>
            /// The items after this one take the following values, 0xE001 to 0xE003, so their order
            /// must not change.
            /// </summary>
            COMMUNICATION_TYPE = 0xE000,                                // User Item: Set type of communication to use. See <see cref="CommunicationType"/> for allowed values.
            I2C_SLAVE_ADDRESS,                                          // User Item: Set/get the I2C slave address.
            I2C_TIMEOUT_MS,                                             // User Item: Set/get the I2C bus timeout in [ms].
            I2C_BITRATE                                                 // User Item: Set/get bitrate used for SAM I2C
        }

        /// <summary>
        /// I2C bit rates as configured at PN7462AU.
        /// </summary>
        public enum I2C_BitRate : ushort
        {
            STANDARD_MODE = 0,
            FAST_MODE = 1,
            FAST_PLUS_MODE = 2,
            HIGH_SPEED_MODE = 3,
        }
        #endregion

        #region Internals
        /// <summary>
        /// Pinned byte array containing the ATR of the SAM.
        /// </summary>
        private GCHandle pAtrBuffer;
        /// <summary>
        /// Pinned byte array used for sending data to the SAM.
        /// </summary>
        private GCHandle pTxBuffer;
        /// <summary>
        /// Unpinned buffer for sending.
        /// </summary>
        private byte[] aTxBuffer;

        /// <summary>
        /// Piined byte array used for receiving data from the SAM.
        /// </summary>
        private GCHandle pRxBuffer;
        /// <summary>
        /// Unpinned buffer for receiving.
        /// </summary>
        private byte[] aRxBuffer;

        /// <summary>
        /// A one-element array is used so the struct can be pinned and referenced in place. The
        /// constructor pins it through the base handle.
        /// </summary>
        private Sam.DataParams_t[] aDataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public Sam() : base()
        {
            // The struct is pinned at construction and freed only in the finaliser.
            aDataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(aDataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure and the buffers.
        /// </summary>
        ~Sam()
        {
            // The finaliser releases every pin that is still held. It checks each one first,
            // because the buffers exist only after Init.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
            if (pAtrBuffer.IsAllocated)
            {
                pAtrBuffer.Free();
            }
            if (pTxBuffer.IsAllocated)
            {
                pTxBuffer.Free();
            }
            if (pRxBuffer.IsAllocated)
            {
                pRxBuffer.Free();
            }
        }

        /// <summary>
        /// The <see cref="DataParams_t"/> struct used for configuring the Generic's behaviour.
        /// </summary>
        public Sam.DataParams_t DataParams { get { return aDataParamsInt[0]; } set { aDataParamsInt[0] = value; } }

        /// <summary>
        /// The type of communication used for accessing the SAM.
        /// </summary>
        public byte CommType { get { unsafe { fixed (DataParams_t* aDataParamsIntPtr = &aDataParamsInt[0]) { return aDataParamsIntPtr->bCommType; } } } set { unsafe { fixed (DataParams_t* aDataParamsIntPtr = &aDataParamsInt[0]) { aDataParamsIntPtr->bCommType = value; } } } }

        /// <summary>
        /// Auxiliary variable to keep track wether port has been opened in I2C communication mode
        /// </summary>
        public byte IsPortOpened { get { unsafe { fixed (DataParams_t* aDataParamsIntPtr = &aDataParamsInt[0]) { return aDataParamsIntPtr->bIsPortOpened; } } } set { unsafe { fixed (DataParams_t* aDataParamsIntPtr = &aDataParamsInt[0]) { aDataParamsIntPtr->bIsPortOpened = value; } } } }
        #endregion

        #region Structures within this Binding
        /// <summary>
        /// Pack = 1 with sequential layout must match the native struct field for field. Reordering
        /// fields or changing their types would shift every offset after the change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_SAM"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// Pointer to the BAL used for accessing the actual SAM.
            /// </summary>
            public System.IntPtr pLowerBalDataParams;
            /// <summary>
            /// Pointer to the buffer containing the SAM's ATR.
            /// </summary>
            public System.IntPtr pAtrBuffer;
            /// <summary>
            /// Size of the buffer pointed to by <see cref="pAtrBuffer"/>.
            /// </summary>
            public ushort wMaxAtrBufSize;
            /// <summary>
            /// Size of the ATR.
            /// </summary>
            public ushort wAtrBufSize;
            /// <summary>
            /// Pointer to the transmit buffer.
            /// </summary>
            public System.IntPtr pTxBuffer;
            /// <summary>
            /// Size of the transmit buffer pointed to by <see cref="pTxBuffer"/>
            /// </summary>
            public ushort wTxBufSize;
            /// <summary>
            /// Pointer to the receive buffer
            /// </summary>
            public System.IntPtr pRxBuffer;
            /// <summary>
            /// Size of the receive buffer pointed to by <see cref="pRxBuffer"/>
            /// </summary>
            public ushort wRxBufSize;
            /// <summary>
            /// Type of communication used for accessing the SAM. See <see cref="CommunicationType"/> for allowed values.
            /// </summary>
            public byte bCommType;
            /// <summary>
            /// Set if port has been opened in I2C communication mode
            /// </summary>
            public byte bIsPortOpened;
            /// <summary>
            /// 7-bit I2C slave address.
            /// </summary>
            public ushort wI2C_SlaveAddr;
            /// <summary>
            /// I2C timeout to use when transmitting data.
            /// </summary>
            public ushort wI2C_TimeoutMs;
            /// <summary>
            /// Bitrate to be used for SAM I2C.
            /// </summary>
            public byte bI2C_BitRate;
            /// <summary>
            /// PCB block number of last command.
            /// </summary>
            public byte bI2C_PcbBlockNum;
            /// <summary>
            /// Flag indicating if next frame is expected.
            /// </summary>
            public byte bI2C_NextFrame;
        }
        #endregion
    }
}
