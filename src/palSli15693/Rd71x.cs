/*
 * Binds the Sli15693 protocol layer to the Rd710 initialiser through a parameter block held in a
 * pinned one-element array. The base class reads that block's fixed address through m_pDataParams
 * for every command. Init fills the block from the HAL's pinned pointer. The finalizer frees the
 * pin, after which that address must no longer be used.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palSli15693
{
    /// <summary>
    /// Sli15693 Layer 3 abstraction for Rd71x
    /// </summary>
    public class Rd71x : Generic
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
            /// <summary>
            /// Eight bytes, matching UID_LENGTH in the base class. The fixed buffer is why the
            /// struct needs unsafe code.
            /// </summary>
            public unsafe fixed byte bUid[8];
            public byte bUidBitLen;
        }

        #region Properties

        private DataParams_t[] m_DataParamsInt;

        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// This function initializes the Data structure and relevant buffers required for Protocol layer
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phpalSli15693_Rd710_Init(ref DataParams_t m_pDataParams,
                                UInt16 wSizeOfDataParams, IntPtr pHalDataParams);
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalSli15693_Rd710_Init(ref m_DataParamsInt[0],
                    (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }
        /// <summary>
        /// The caller's size is cast to UInt16 without a check, so it wraps: 65536 becomes 0.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalSli15693_Rd710_Init(ref m_DataParamsInt[0],
                    (UInt16)wDataParamSize, pHal.m_pDataParams);
        }

        #endregion

        public Rd71x()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }

        /// <summary>
        /// IsAllocated guards Free, which throws on a handle that was never allocated or was
        /// already freed.
        /// </summary>
        ~Rd71x()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

    }
}
