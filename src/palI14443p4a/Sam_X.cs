/*
 * Pins a private one-element parameter block for the native phpalI14443p4a_Sam_X layer and
 * initialises it from an Hal.Sam instance. The constructor must run first so that Init's ref to
 * element 0 and the inherited handle share one fixed address.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4a
{
    public class Sam_X : Generic
    {
        /// <summary>
        /// This layout is the same as the SAM AV2 and AV3 blocks: 2 + pointer + 8 bytes, or 18 on
        /// 64-bit, with private fields that native code alone fills.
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
        private extern static UInt16 phpalI14443p4a_Sam_X_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.Sam oHal)
        {

            return (Status_t)phpalI14443p4a_Sam_X_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), oHal.m_pDataParams);

        }


        public Sam_X()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pin on collection, after which the native block address is no longer valid.
        /// </summary>
        ~Sam_X()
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
