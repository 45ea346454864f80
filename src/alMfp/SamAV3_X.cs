/*
 * Holds the native parameter block for this layer's native Init. The constructor creates a
 * single-element array of the packed struct and pins it with the inherited handle, so its address
 * stays fixed. Each Init overload passes element 0 by reference, with a size and the HAL and
 * palMifare data-parameter pointers; a null object becomes IntPtr.Zero. The finalizer frees the
 * pin, and DataParams gets or sets element 0.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMfp{

    public class SamAV3_X : Generic
    {
        /// <summary>
        /// A one-slot array is used so the struct can be pinned as a heap object.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMfp_SamAV3_X_Init( ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams, IntPtr pPalMifareDataParams);

        public Status_t Init(BraviNor.Hal.SamAV3 pHal, BraviNor.palMifare.SamAV3_X pPalMifare)
        {
            return (Status_t)phalMfp_SamAV3_X_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)),(pHal == null)? IntPtr.Zero:pHal.m_pDataParams, (pPalMifare == null)? IntPtr.Zero:pPalMifare.m_pDataParams);    
        }

        public Status_t Init(Int32 wDataParamSize, BraviNor.Hal.SamAV3 pHal, BraviNor.palMifare.SamAV3_X pPalMifare)
        {
            // The given Int32 size is cast to UInt16, so for example 70000 arrives as 4464.
            return (Status_t)phalMfp_SamAV3_X_Init(ref m_DataParamsInt[0],(UInt16)wDataParamSize,(pHal == null)? IntPtr.Zero:pHal.m_pDataParams, (pPalMifare == null)? IntPtr.Zero:pPalMifare.m_pDataParams);
        }

        public SamAV3_X()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~SamAV3_X()
        {
            // The guard covers a finalizer that runs after a failed constructor, when no handle
            // was allocated.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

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

        /// <summary>
        /// With Pack = 1 the pointers follow wId directly, so on 64-bit the size is 2 + 8 + 8 = 18
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalSamDataParams;
            public IntPtr pPalMifareDataParams;
        }

    }
}
