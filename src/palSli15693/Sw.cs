/*
 * Software-access variant of the Sli15693 layer. Like the Rd71x class, it keeps its parameter
 * block in an array pinned by the constructor, which gives the inherited commands a stable native
 * address. Init hands element 0 to the software initialiser by reference, together with the HAL's
 * pinned pointer. This block adds more fields than the Rd71x one, so Marshal.SizeOf gives a larger
 * size here, and the explicit-size overload must be passed a value to match.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palSli15693
{
    /// <summary>
    /// Sli15693 Layer 3 abstraction for Rd71x using SW access
    /// </summary>
    public class Sw : Generic
    {
        /// <summary>
        /// DataParams Structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalDataParams;
            public UInt16 wAdditionalInfo;
            public byte bFlags;
            public byte bResFlags;
            /// <summary>
            /// The UID buffer is eight bytes, the same as UID_LENGTH in the base class. Pack = 1
            /// places bUidBitLen directly after it.
            /// </summary>
            public unsafe fixed byte bUid[8];
            public byte bUidBitLen;
            public byte bExplicitlyAddressed;
            public byte bOpeMode;
            public byte bBuffering;
            public byte bMaxRetryCount;
            public byte bIcMfgCode;
        }


        #region Properties

        private DataParams_t[] m_DataParamsInt;

        public DataParams_t DataParams
        {
            // Returns a copy, so edits to the result do not reach the pinned block unless they are
            // written back through the setter.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// This function initializes the Data structure and relevant buffers required for Protocol layer
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phpalSli15693_Sw_Init(ref DataParams_t m_pDataParams,
                                UInt16 wSizeOfDataParams, IntPtr pHalDataParams);
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalSli15693_Sw_Init(ref m_DataParamsInt[0],
                    (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }
        /// <summary>
        /// The int is truncated to UInt16, so any size above 65535 wraps around before it reaches
        /// the initialiser.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalSli15693_Sw_Init(ref m_DataParamsInt[0],
                    (UInt16)wDataParamSize, pHal.m_pDataParams);
        }

        #endregion

        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }

        /// <summary>
        /// The IsAllocated check keeps Free from throwing when the handle is not allocated.
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
    }
}
