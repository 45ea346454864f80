using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4
{
    /// <summary>
    ///	The palI14443p4_Sam_X component handles the ISO14443-4 transmission protocol.
    ///	for communication between Merchant Card and the SAM AV1.
    /// </summary>
    public class Sam_X : Generic
    {
        /// <summary>
        /// Native init entry point. It fills the pinned parameter block that the native layer keeps
        /// using after this call returns.
        /// </summary>
        [DllImport ("ObsariaRdLib.dll", EntryPoint="phpalI14443p4_Sam_X_Init")] 
        static extern UInt16 phpalI14443p4_Sam_X_Init (ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr  pHalDataParams);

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
        /// The palI14443p4_Sam_X component handles the ISO14443-4 Transmission Protocol.
        /// The component is an aggregated component and do not require extern activation.
        /// </summary>
        /// <param name="oHal">Hardware Abstraction Layer component Sam</param>      
        /// <returns>Response as Error_Code</returns>
        public Status_t Init (BraviNor.Hal.Sam oHal)
        {    
            // The size passed is the marshalled size of the packed struct, so the native side can
            // check that the layouts agree.
            return (Status_t)phpalI14443p4_Sam_X_Init (ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), oHal.m_pDataParams);
        }

        // Constructor
        public Sam_X() :
            base()
        {		
            // A one-element array is used so the struct can be pinned and its address stays fixed
            // for the native code.
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffer
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Sam_X()
        {
            // The handle is freed only in the finalizer, so the block stays pinned for the whole
            // lifetime of the object.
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
