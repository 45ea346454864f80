/*
 * Keeps the parameter block for the native phpalI14443p4a_Pcsc layer in a pinned one-element array
 * and initialises it against a HAL's parameter block. The constructor pins the array, Init passes
 * element 0 with the HAL address to native code, and the inherited handle gives later calls that
 * same address.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4a
{
    public class PCSC : Generic
    {
        /// <summary>
        /// With Pack=1 the size is 2 bytes, three pointers and 10 bytes: 36 on 64-bit, 24 on
        /// 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalDataParams;
            public IntPtr pBalDataParams;
            public IntPtr pHalPcscDataParams;
            public byte bCidSupported;
            public byte bNadSupported;
            public byte bCid;
            public byte bBitRateCaps;
            public byte bFwi;
            public byte bFsci;
            public byte bFsdi;
            public byte bDri;
            public byte bDsi;
            public byte bActStatus;
        }

        private DataParams_t[] m_DataParamsInt;


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4a_Pcsc_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.Generic pHal)
        {

            return (Status_t)phpalI14443p4a_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }

        /// <summary>
        /// The caller's size is sent in place of Marshal.SizeOf, so this overload can report a size
        /// other than the managed layout's.
        /// </summary>
        public Status_t Init(Int32 wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalI14443p4a_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }


        public PCSC()
        {
            m_DataParamsInt = new DataParams_t[1];

            // Pinning fixes the array in memory, so the address given to native code stays valid
            // until the finalizer frees it.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~PCSC()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


        /// <summary>
        /// The getter returns a copy of element 0, so edits to it take effect only after they are
        /// assigned back through the setter.
        /// </summary>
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

    }
}
