using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
    /// <summary>
    /// Wraps the native MP300 reader HAL. dlMstAmpOsc.Mp300 takes it as the object whose
    /// gain it steers.
    /// </summary>
    public class Mp300 : Generic
    {
        #region DLLIMPORTS
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_Mp300_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams, IntPtr pBalDataParams);
        #endregion

        #region Structures
        /// <summary>
        /// Field order and packing must match the native struct, as its size is passed to Init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;              /**< Layer ID for this HAL component, NEVER MODIFY! */
            public IntPtr pBalDataParams;   /**< pointer to the lower layers parameter structure */
        }

        private DataParams_t[] m_DataParamsInt;
        #endregion

        #region Init
        /// <summary>
        /// Initialises the HAL over its BAL.
        /// </summary>
        /// <param name="pBal">Bus Abstraction Layer component</param>
        /// <returns>status information</returns>
        public Status_t Init(BraviNor.Bal.Generic pBal)
        {
            return (Status_t)phhalHw_Mp300_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams);
        }
        #endregion

        #region Memory Mapping
        public Mp300()
        {
            // One pinned element that the native component keeps using after Init.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Mp300()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// A copy of the struct; assign a modified copy back to apply it.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        #endregion
    }
}
