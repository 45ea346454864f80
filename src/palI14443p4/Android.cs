using System;
using System.Runtime.InteropServices;

using BraviNor.Bal;
using BraviNor.Hal;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// The palI14443p4_Android component provides Android specific handling of external activation and ISO 14443.4 transmission protocol.
    /// </summary>
    public class Android : Generic
    {
        /// <summary>
        /// This must equal the length of abAvailableTechnologies in the native struct, or every
        /// following field shifts.
        /// </summary>
        const int TECHNOLOGIE_CNT = 5;
        /// <summary>
        /// This is the number of leading bytes in the exchange buffer that ExchangeBufferData
        /// skips.
        /// </summary>
        const int EXCHANGE_DATA_OFFSET = 14;

        private byte[] m_bExchangeBuffer;
        private GCHandle m_pExchangeBuffer;

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI14443p4_Android_Init")]
        static extern UInt16 phpalI14443p4_Android_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams, IntPtr pExchangeBuffer, UInt16 wExchangeBufSize);

        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// This structure defined the well known configuration.
        /// </summary>
        public enum Config
        {
            /// <summary>
            /// Defines the buffer size for the call to the system info function
            /// </summary>
            SYS_INFO_SIZE = 0xE000
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public unsafe struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pBalDataParams;
            /// <summary>
            /// Private fields still take up space in the layout and must stay in place to keep the
            /// native offsets right.
            /// </summary>
            byte bIsOpen;   
            public fixed byte abAvailableTechnologies[TECHNOLOGIE_CNT];
            byte bUsedTechnologies;
            public IntPtr pExchangeBuffer;
            public UInt16 wExchangeBufSize;
        }

        /// <summary>
        /// The palI14443p4_Android component provides external activation and ISO 14443.4 transmission protocol on Android devices.
        /// </summary>
        /// <param name="pBal">Bus Abstraction Layer component</param> 
        /// <param name="wExchangeBufferSize">Size of buffer for Exchange Command</param>  
        /// <returns>Response as Error_Code</returns>
        public Status_t Init(SocketWin pBal, Int32 wExchangeBufferSize)
        {
            // A buffer from an earlier Init is unpinned before being replaced. The native side
            // then holds only the new address.
            if (m_pExchangeBuffer.IsAllocated)
                m_pExchangeBuffer.Free();

            // Allocate memory for Exchange buffer 
            m_bExchangeBuffer = new byte[wExchangeBufferSize + 3];
            // The buffer is 3 bytes larger than requested, and the native side is told the same
            // enlarged size. For example, a request of 256 gives 259 bytes.
            m_pExchangeBuffer = GCHandle.Alloc(m_bExchangeBuffer, GCHandleType.Pinned);

            return (Status_t)phpalI14443p4_Android_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                pBal.m_pDataParams, m_pExchangeBuffer.AddrOfPinnedObject(), (UInt16)(wExchangeBufferSize + 3));
        }


        /// <summary>
        /// The palI14443p4_Android component provides external activation and ISO 14443.4 transmission protocol 
        /// which is specific for Android devices.
        /// </summary>
        /// <param name="wDataParamSize">Size of the Data Params structure</param>
        /// <param name="pBal">Bus Abstraction Layer component</param> 
        /// <param name="wExchangeBufferSize">Size of buffer for Exchange Command</param>  
        /// <returns>Response as Error_Code</returns>
        public Status_t Init(Int32 wDataParamSize, SocketWin pBal, Int32 wExchangeBufferSize)
        {
            if (m_pExchangeBuffer.IsAllocated)
                m_pExchangeBuffer.Free();

            // Allocate memory for Exchange buffer 
            m_bExchangeBuffer = new byte[wExchangeBufferSize + 3];
            m_pExchangeBuffer = GCHandle.Alloc(m_bExchangeBuffer, GCHandleType.Pinned);

            // wDataParamSize is passed unchecked. The enlarged buffer size must stay within 65535
            // or the UInt16 cast truncates it.
            return (Status_t)phpalI14443p4_Android_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize,
                pBal.m_pDataParams, m_pExchangeBuffer.AddrOfPinnedObject(), (UInt16)(wExchangeBufferSize + 3));
        }

        /// <summary>
        /// This member is used to identify what type of Hardware Abstraction object is connected.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Data buffer of last Exchange execution. 
        /// It can be used the get the response data obtained with the last Exchange command.
        /// </summary>
        public byte[] ExchangeBuffer
        {
            // This is the whole pinned buffer, including the header bytes. It is null until Init
            // has been called.
            get { return m_bExchangeBuffer; }
        }

        public byte[] ExchangeBufferData
        {
            get
            {
                // The result is a copy of everything after offset 14, so its length is always the
                // buffer length minus 14. For example, 259 bytes give 245. This throws if Init has
                // not run.
                byte[] respData = new byte[m_bExchangeBuffer.Length - EXCHANGE_DATA_OFFSET];

                Array.Copy(m_bExchangeBuffer, EXCHANGE_DATA_OFFSET, respData, 0, respData.Length);

                return respData;
            }
        }

        // Constructor
        public Android()
            : base()
        {
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffers
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Android()
        {
            if (this.m_pDataParamsInt.IsAllocated)
                this.m_pDataParamsInt.Free();
        }
    }
}
