/*
 * Binds the CID manager to an Rd710 HAL. The constructor pins a one-element array holding the
 * native parameter block, Init has the native library fill it with the HAL block's address, and
 * the inherited GetFreeCid and FreeCid then work on that same pinned block.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.CidManager
{
    public class Rd710 : Generic
    {
        /// <summary>
        /// Pack = 1 puts the pointer right after the 16-bit id with no padding, so the block is 6
        /// bytes in a 32-bit process and 10 in a 64-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;

            [MarshalAs(UnmanagedType.SysUInt)]
            private IntPtr pHalDataParams;                     /**< Pointer to Hal DataParams */
        }

        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCidManager_Rd710_Init(
            ref DataParams_t pDataParams,
            UInt16 wSizeOfDataParams,
            IntPtr pHalDataParams);

        public Status_t Init(BraviNor.Hal.Rd710 pHal)
        {
            return (Status_t)phCidManager_Rd710_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                            pHal.m_pDataParams);
        }

        /// <summary>
        /// Sends the caller's size in place of the marshalled struct size, cut to 16 bits, so the
        /// native side can be handed a size other than DataParams_t's.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Rd710 pHal)
        {
            return (Status_t)phCidManager_Rd710_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)wDataParamSize,
                            pHal.m_pDataParams);
        }

        public Rd710() :
            base()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the array at a fixed address, because the native library goes on using
            // it after Init returns; the finalizer frees the handle.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Rd710()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// For debug purposes only.
        /// </summary>
        DataParams_t DataParams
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
