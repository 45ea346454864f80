/*
 * Holds the native phpalI14443p4a_Sw parameter block in a pinned one-element array and initialises
 * it against any HAL's parameter block. The constructor pins the array, Init lets native code fill
 * element 0 in place, and the public DataParams property lets callers read a copy of the result or
 * overwrite it.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p4a
{
    public class Sw : Generic
    {
        /// <summary>
        /// Unlike the SAM variants this block adds bFsdi. With Pack=1 it is 2 + pointer + 9 bytes:
        /// 19 on 64-bit, 15 on 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalDataParams;
            public byte bCidSupported;
            public byte bNadSupported;
            public byte bCid;
            public byte bBitRateCaps;
            public byte bFwi;
            public byte bFsci;
            public byte bFsdi;
            public byte bDri;
            public byte bDsi;
        }

        private DataParams_t[] m_DataParamsInt;


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4a_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(Hal.Generic pHal)
        {

            return (Status_t)phpalI14443p4a_Sw_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }


        /// <summary>
        /// The caller's size replaces the computed one in the native init.
        /// </summary>
        public Status_t Init(Int32 wDataParamSize, Hal.Generic pHal)
        {
            return (Status_t)phpalI14443p4a_Sw_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }


        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


        /// <summary>
        /// Setting a modified copy here changes the block that later native calls read.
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
