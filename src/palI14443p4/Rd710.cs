using System;
using System.Runtime.InteropServices;

using BraviNor.Bal;
using BraviNor.Hal;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// The palI14443p4_Rd710 component provides external activation and ISO 14443.4 transmission protocol 
    /// for MIFARE Desfire card exclusively which must extend this class.
    /// </summary>
    public class Rd710 : Generic
    {
        [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI14443p4_Rd710_Init")]
        static extern UInt16 phpalI14443p4_Rd710_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        /// <summary>
        /// A one-element array is used so the struct can be pinned in the constructor, keeping its
        /// address fixed for the native code.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            /// <summary>
            /// The layout must match the native struct byte for byte, because Pack = 1 leaves no
            /// padding between the fields.
            /// </summary>
            public UInt16 wId;
            public IntPtr pHalDataParams;
        }	

        /// <summary>
        /// The palI14443p4_Rd710 component provides external activation and ISO 14443.4 transmission protocol 
        /// for MIFARE Desfire card exclusively which must extend this class.
        /// </summary>
        /// <param name="pHal">Hardware Abstraction Layer component Rd710</param>      
        /// <returns>Response as Error_Code</returns>
        public Status_t Init(BraviNor.Hal.Rd710 pHal)
        {
            return (Status_t)phpalI14443p4_Rd710_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }

        /// <summary>
        /// The palI14443p4_Rd710 component provides external activation and ISO 14443.4 transmission protocol 
        /// for MIFARE Desfire card exclusively which must extend this class.
        /// </summary>
        /// <param name="wDataParamSize">Size of the Data Params structure</param>
        /// <param name="pHal">Hardware Abstraction Layer component Rd710</param>      
        /// <returns>Response as Error_Code</returns>
        public Status_t Init(Int32 wDataParamSize, BraviNor.Hal.Rd710 pHal)
        {
            // The caller-supplied size goes to the native code unchecked. Values above 65535 are
            // truncated by the UInt16 cast.
            return (Status_t)phpalI14443p4_Rd710_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }
        /// <summary>
        /// This member is used to identify what type of Hardware Abstraction object is connected.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            // The setter overwrites the pinned element in place, so the native code sees the
            // change without a new init.
            set { m_DataParamsInt[0] = value; }
        }

        // Constructor
        public Rd710() : base()
        {		
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffers
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Rd710()
        {
            // The handle is released only in the finalizer, so the native code may use the block
            // until collection.
            if (this.m_pDataParamsInt.IsAllocated)
                this.m_pDataParamsInt.Free();
        }
    }
}
