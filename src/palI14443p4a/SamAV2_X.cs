/*
 * Pins a private one-element parameter block for the native phpalI14443p4a_SamAV2_X layer and
 * initialises it against an Hal.SamAV2 instance. Native init fills element 0 in place, and the
 * inherited handle then exposes that address to the other wrappers.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p4a
{
    public class SamAV2_X : Generic
    {
        /// <summary>
        /// The fields are private and managed code never reads them. The struct reserves memory in
        /// the native layout, which is 2 + pointer + 8 bytes, or 18 on 64-bit.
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
        private extern static UInt16 phpalI14443p4a_SamAV2_X_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.SamAV2 pHal)
        {

            // Marshal.SizeOf gives the managed layout size, passed so the native init receives the
            // block's byte count.
            return (Status_t)phpalI14443p4a_SamAV2_X_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }


        public SamAV2_X()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~SamAV2_X()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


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
