using System;
using System.Runtime.InteropServices;

using BraviNor.Bal;
using BraviNor.Hal;

namespace BraviNor.palI14443p4
{
    /// <summary>
    ///	The palI14443p4_SamAV3_X component provides ISO 14443 Transmission protocol
    ///	for communication between Merchant Card and the SAM Install Card.
    /// </summary>
    public class SamAV3_X : Generic
    {
        /// <summary>
        /// Native init entry point. It fills the pinned parameter block that the native layer keeps
        /// using after this call returns.
        /// </summary>
        [DllImport ("ObsariaRdLib.dll", EntryPoint="phpalI14443p4_SamAV3_X_Init")] 
        static extern UInt16 phpalI14443p4_SamAV3_X_Init (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr  pHalDataParams);

        // Generate object of DataParams type		
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// This member is used to identify what type of Hardware Abstraction object is connected.
        /// </summary>
        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }       

        /// <summary>
        /// The palI14443p4_SamAV3_X component provides ISO 14443 Transmission protocol
        /// for communication between Merchant Card and the SAM Install Card.
        /// </summary>
        /// <param name="pHal">Hardware Abstraction Layer component SamAV3</param>      
        /// <returns>Response as Error_Code</returns>
        public Status_t Init (BraviNor.Hal.SamAV3 pHal)
        {    
            // The size passed is the marshalled size of the packed struct, so the native side can
            // check that the layouts agree.
            return (Status_t)phpalI14443p4_SamAV3_X_Init (ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }

        // Constructor
        public SamAV3_X() :
            base()
        {		
            // A one-element array is used so the struct lives in pinnable heap memory whose
            // address stays fixed for the native code.
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffer
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~SamAV3_X()
        {
            // The handle is freed only in the finalizer, so the parameter block stays pinned as
            // long as the object lives.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }

        /// <summary>
        /// Datenparameter structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
           /// <summary>
           /// The field order and Pack = 1 must match the native struct, because the native code
           /// writes this memory directly.
           /// </summary>
           UInt16 wId;
           IntPtr pHalDataParams;
        }

    }
}
