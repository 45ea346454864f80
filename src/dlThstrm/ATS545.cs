/*
 * Binds the ATS545 ThermoStream driver to the shared Generic wrappers: the constructor pins a
 * one-element DataParams_t array, Init has the native library fill that element, and the finalizer
 * releases the pin.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.dlThstrm
{
    public class ATS545 : Generic
    {
        /// <summary>
        /// Pack = 1 leaves no padding, so the block is 13 bytes in a 64-bit process (2 + 8 + 2 + 1)
        /// and 9 in a 32-bit one; Init sends this size to the native side.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            private UInt16 wId;                   /// Layer ID for ThermoStream implementation.
            private IntPtr pBalRegDataParams;     /// Pointer to initialized BAL register structure.
            private UInt16 wWaitTempTimeoutSec;   /// Configurable wait temperature timeout
            private byte bCancellationToken;      /// Cancellation token byte: 0 => set temperature, 1 => cancel (stop temperature adaption), 2 => continue waiting

        }

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_ATS545_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);
        
        private DataParams_t[] m_DataParamsInt;

        public Status_t Init(Bal.Generic pBal) { return (Status_t)phdlThstrm_ATS545_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        public ATS545()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }
        ~ATS545()
        {
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }

        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }
    }
}
