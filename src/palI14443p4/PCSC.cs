using System;
using System.Runtime.InteropServices;

using BraviNor.Bal;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// The palI14443p4_Pcsc component provides additional modes of operation on IC transport specific devices.
    /// Since it only implements the additional functionality all other commands must be handled by the base component.     
    /// </summary>
    public class PCSC : Generic
    {
        /// <summary>
        /// Declared here but not used anywhere in this class.
        /// </summary>
        const int RESERVED_BUFFER_LEN = 0x08;

        private DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// The layout must match the native struct byte for byte. The byte fields are filled in by
        /// the native component.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalDataParams;
            public IntPtr pBalDataParams;
            public IntPtr pHalPcscDataParams;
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
            public byte bExchangeType;
        }

        /// <summary>
		/// This structure composes all well known configurations supported by this component.
		/// </summary>
		public enum PcscConfig
        {
			/// <summary>
        	/// Custom ISO14443-4 configurations
			/// The first available configuration value supported by this component.
        	/// </summary>
			CUSTOM_BEGIN = 0xE000,
			
        	/// <summary>
        	/// Configuration override to set a Selects data exchange type.
        	/// </summary>
            EXCHANGE = CUSTOM_BEGIN
        }

				/// <summary>
		/// This enum defines the well known data exchange type.
		/// </summary>
        public enum PcscExchangeMode
        {
			/// <summary>
			/// At select, the device provides no further information related to the RATS response. 
			/// </summary>
            TRANSPARENT = 0x00,

			/// <summary>
			/// At select, the device provides information needed to communicate with the PICC.
			/// </summary>
            NORMAL = 0x01
        }
           
	    /// <summary>
        /// This enum defines the well known activation types.
        /// </summary>
        public enum PcscMode
        {
			/// <summary>
			/// Activation of a remote contactless ICC using the PC/SC embedded IMAGE protocol.
			/// Use this Mode to activate MIFARE Ultralight and Ultralight C Cards.
			/// </summary>
            DEFAULT = 0x00,
			
			/// <summary>
			/// Direct Access Mode 
			/// Use this Mode to activate MIFARE Desfire Cards.
			/// </summary>
            DIRECT = 0x01
        }

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI14443p4_Pcsc_Init")]
        static extern UInt16 phpalI14443p4_Pcsc_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        /// <summary>
        /// The palI14443p4_Pcsc component provides additional modes of operation on IC transport specific devices.
        /// Since it only implements the additional functionality all other commands must be handled by the base component.        
        /// </summary>
        /// <param name="pHal">Hardware Abstraction Layer component Hal</param>      
        /// <returns>Response as Error_Code</returns>
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            // Any HAL is accepted here. Its m_pDataParams pointer is passed straight to the native
            // init.
            return (Status_t)phpalI14443p4_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }

        /// <summary>
        /// The palI14443p4_Pcsc component provides external activation and ISO 14443.4 transmission protocol.
        /// </summary>
        /// <param name="wDataParamSize">Size of the Data Params structure</param>
        /// <param name="pHal">Hardware Abstraction Layer component Rd710</param>      
        /// <returns>Response as Error_Code</returns>  
        public Status_t Init(Int32 wDataParamSize, BraviNor.Hal.Rd710 pHal)
        {
            // The caller-supplied size goes to the native code unchecked. This overload accepts
            // only an Rd710 HAL.
            return (Status_t)phpalI14443p4_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }

        /// <summary>
        /// This member is used to identify what type of Hardware Abstraction object is connected.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        // Constructor
        public PCSC() : base()
        {
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffer
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~PCSC()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
    }
}
