/*
 * Pins a private one-element parameter block for the native phpalI14443p4a_SamAV3_X layer and
 * initialises it against an Hal.SamAV3 instance. Native init writes element 0 in place, and later
 * calls reach the same memory through the inherited pinned handle.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4a
{
    public class SamAV3_X : Generic
    {
        /// <summary>
        /// Private fields mirror the native layout only. With Pack=1 the size is 2 + pointer + 8,
        /// which is 18 bytes on 64-bit and 14 on 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
            private UInt16 wId;
            private IntPtr pHalDataParams;
            private byte bCidSupported;
            private byte bNadSupported;
            private byte bCid;
            private byte bBitRateCaps;
            private byte bFwi;
            private byte bFsci;
            private byte bDri;
            private byte bDsi;
        }

        private DataParams_t[] m_DataParamsInt;


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4a_SamAV3_X_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.SamAV3 pHal)
        {

            return (Status_t)phpalI14443p4a_SamAV3_X_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }


        public SamAV3_X()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~SamAV3_X()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


        /// <summary>
        /// Private, and returns a copy because the struct is a value type.
        /// </summary>
        private DataParams_t DataParams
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

    }
}
