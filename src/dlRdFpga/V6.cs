using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.dlRdFpga
{
    /// <summary>
    /// Wrapper for the V6 FPGA; owns the parameter block that the native library fills in during
    /// Init.
    /// </summary>
    public class V6 : Generic
    {
        public enum ClockSource : byte
        {
            INTERN = 0,     ///Internally generated clock (only for RD and RD-R)
            EXTERN = 1,     /// Clock from reader hardware or external clock source
            EXTERN_DOUBLE = 2, /// Clock from reader hardware or external clock source, clock frequency doubled internally 
        }

        /// <summary>
        /// Each step halves the period, starting from 2 s at value 1; for example value 4 gives 2 s
        /// / 2^3 = 250 ms.
        /// </summary>
        public enum ResFreqRepRate : byte
        {
            RATE_0_5    = 1,    /// Period = 2s
            RATE_1      = 2,    /// Period = 1s
            RATE_2      = 3,    /// Period = 500ms
            RATE_4      = 4,    /// Period = 250ms
            RATE_8      = 5,    /// Period = 125ms
            RATE_16_13  = 6,    /// Period = 62.5ms
            RATE_32_25  = 7,    /// Period = 31.25ms
            RATE_62_5   = 8,    /// Period = 15.625ms
            RATE_125    = 9,    /// Period = 7.8125ms
            RATE_250    = 10    /// Period = 3.90625ms
        }

        public enum Trigger : byte
        {
            INTERN = 1,     /// Internally generated trigger      
            EXTERN = 2,     /// Trigger from sigout of fpga       
        }

        /// <summary>
        /// Pack = 1 must match the native struct layout, because the native side receives the byte
        /// size of this struct in Init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pBalRegDataParams;
            public UInt16 wAdditionalInfo;
        }

        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_V6_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);

        /// <summary>
        /// A one-element array so the struct can be pinned by GCHandle and keep one fixed address.
        /// </summary>
        public DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// The BAL passed in must already be initialised and must outlive this object, since only
        /// its pinned address is stored.
        /// </summary>
        public Status_t Init(Bal.Generic pBal) { return (Status_t)phdlRdFpga_V6_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams); }

        public V6()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinned for the whole object lifetime; the native side may keep using the address
            // between calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }
        ~V6()
        {
            // Frees the pin only once; the native library must no longer be using the block by
            // then.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }
        /// <summary>
        /// The getter returns a copy; assign through the setter to change the pinned block.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }
    }
}
