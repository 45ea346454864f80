/*
 * Holds the native phpalI14443p4a_Rd710 parameter block in a pinned one-element array and
 * initialises it from an Hal.Rd710 instance. The constructor pins the array, and Init writes
 * element 0 through native code at the address the inherited handle reports.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p4a
{
    public class Rd710 : Generic
    {
        /// <summary>
        /// The block is only an id and a HAL pointer; with Pack=1 it is 10 bytes on 64-bit and 6 on
        /// 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalDataParams;
        }

        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4a_Rd710_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

        public Status_t Init(Hal.Rd710 pHal)
        {

            return (Status_t)phpalI14443p4a_Rd710_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))), pHal.m_pDataParams);

        }

        /// <summary>
        /// Uses the caller's size in place of the computed struct size.
        /// </summary>
        public Status_t Init(Int32 wDataParamSize, Hal.Rd710 pHal)
        {
            return (Status_t)phpalI14443p4a_Rd710_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
        }


        public Rd710()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Rd710()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }


        /// <summary>
        /// A value-type property: reads copy the struct, writes replace what native code sees.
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
