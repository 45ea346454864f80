using System;
using System.Runtime.InteropServices;

namespace BraviNor.CidManager
{
    public class Sw : Generic
    {
        /// <summary>
        /// One ID followed by a fixed table of LAST_CID bytes, packed to match native.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public UInt16 wId;

            /// <summary>
            /// Exactly LAST_CID bytes held inline, so the struct stays blittable and can be pinned.
            /// </summary>
            public fixed byte bCidList[LAST_CID];										/**< CID list */
        }

        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCidManager_Sw_Init(
            ref DataParams_t pDataParams,
            UInt16 wSizeOfDataParams);

        public Status_t Init()
        {
            return (Status_t)phCidManager_Sw_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)Marshal.SizeOf(typeof(DataParams_t)));
        }

        /// <summary>
        /// Sends the size given by the caller, truncated to 16 bits, instead of the marshalled
        /// size.
        /// </summary>
        public Status_t Init(int wDataParamSize)
        {
            return (Status_t)phCidManager_Sw_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)wDataParamSize);
        }

        public Sw() :
            base()
        {
            // The CID table is held inline and native Init fills it in.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// For debug purposes only.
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
