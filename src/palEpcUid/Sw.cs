/*
 * Keeps the software EPC UID layer's native parameter block in a one-element array that stays
 * pinned while the object lives, so the inherited m_pDataParams property always yields the same
 * address. The constructor allocates and pins the array. Init passes element 0 by reference, with
 * the struct size and the HAL's pinned pointer. The base-class methods then hand that same address
 * to the library, and the finalizer releases the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palEpcUid
{
    /// <summary>
    /// EPC UID Protocol layer Abstraction using SW access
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
            public byte bUidValid;
            public byte bLabelType;
            public byte bMaskBitLength;
            /// <summary>
            /// Pack = 1 leaves no padding between fields, so Marshal.SizeOf gives the byte-packed
            /// size. LabelInfo is 19 bytes, the same as IDD_LENGTH in the base class.
            /// </summary>
            public unsafe fixed byte LabelInfo[19];
        }


        #region Properties

        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// The getter returns a copy of the struct, so changing a field of the result does nothing
        /// until the whole value is assigned back through the setter.
        /// </summary>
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
        private static extern ushort phpalEpcUid_Sw_Init(ref DataParams_t m_pDataParams,
                                UInt16 wSizeOfDataParams, IntPtr pHalDataParams);
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalEpcUid_Sw_Init(ref m_DataParamsInt[0],
                    (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phpalEpcUid_Sw_Init(ref m_DataParamsInt[0],
                    (UInt16)wDataParamSize, pHal.m_pDataParams);
        }

        #endregion

        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }


    }
}
