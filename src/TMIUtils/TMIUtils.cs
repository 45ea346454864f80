using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    /// <summary>
    /// Transaction MAC input (TMI) collection utility. The application layers that keep a
    /// transaction MAC (alMfdfLight, alMfdfEVx, alMfpEVx, alMifarePrimeNtag) take one in Init
    /// and collect their command and response data into its buffer.
    /// </summary>
    public class TMIUtils
    {
        #region DataParams
        /// <summary>
        /// Field order and packing must match the native struct, as its size is passed to Init.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public IntPtr pTMI;             /**< Buffer collecting the TMI */
            public uint dwTMIbufLen;        /**< Size of that buffer */
            public uint dwTMIBufIndex;      /**< Bytes collected so far */
            public byte bTMIStatus;         /**< Collection on or off */
            public uint dwOffsetInTMI;      /**< Offset of the length field of a pending command */
        }

        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// The TMI buffer handed to Init, pinned while the native side fills it.
        /// </summary>
        private byte[] m_bTMIBuffer;
        private GCHandle m_pTMIBuffer;
        #endregion

        #region DLLIMPORTS
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phTMIUtils_Init(ref DataParams_t pDataParams, IntPtr pTMIBuffer, uint dwTMIBufLen);
        #endregion

        #region Init
        /// <summary>
        /// Initialises the utility with a TMI buffer of the given size. A buffer from an
        /// earlier Init is unpinned before being replaced.
        /// </summary>
        /// <param name="dwTMIBufLen">size of the TMI buffer</param>
        /// <returns>status code</returns>
        public Status_t Init(int dwTMIBufLen)
        {
            if (m_pTMIBuffer.IsAllocated)
            {
                m_pTMIBuffer.Free();
            }
            m_bTMIBuffer = new byte[dwTMIBufLen];
            m_pTMIBuffer = GCHandle.Alloc(m_bTMIBuffer, GCHandleType.Pinned);
            return (Status_t)phTMIUtils_Init(ref m_DataParamsInt[0], m_pTMIBuffer.AddrOfPinnedObject(), (uint)dwTMIBufLen);
        }
        #endregion

        #region Memory Mapping
        public TMIUtils()
        {
            // One pinned element that the native component keeps using after Init.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~TMIUtils()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
            if (m_pTMIBuffer.IsAllocated)
            {
                m_pTMIBuffer.Free();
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

        #region PROPERTIES
        /// <summary>
        /// Just needed to pin the data struct...
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Pointer to the TMI utility's data structure.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }
        #endregion
    }
}
