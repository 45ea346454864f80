using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoRng
{
    /// <summary>
    /// Software random number generator. It draws its numbers through the CryptoSym component
    /// handed to Init.
    /// </summary>
    public class Sw : Generic
    {
        #region SW CRYPTORNG DATAPARAMS STRUCTURE
        /// <summary>
        /// Internal CryptoRng Software Component data structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Contains a unique component ID.
            /// </summary>
            public ushort wId;

            /// <summary>
            /// Pointer to the CryptoSym layer the generator draws on.
            /// </summary>
            public IntPtr pCryptoDataParams;

            /// <summary>
            /// Internal state of the generator.
            /// </summary>
            public fixed byte V[16];

            /// <summary>
            /// Number of bytes generated since the last seed.
            /// </summary>
            public uint dwRequestCounter;

            /// <summary>
            /// Whether the generator has been seeded.
            /// </summary>
            public byte bState;
        };

        /// <summary>
        /// Data Parameter Structure Pointer
        /// </summary>
        DataParams_t[] m_DataParamsInt;
        #endregion

        #region CryptoRng Software Component Dll Import Functions
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phCryptoRng_Sw_Init")]
        static extern ushort phCryptoRng_Sw_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams,
            IntPtr pCryptoDataParams);
        #endregion

        #region Public Functions
        /// <summary>This is the initialization function of the software CryptoRng component.
        /// </summary>
        /// <param name="pCryptoSym">the CryptoSym component the generator draws on</param>
        /// <returns>status code</returns>
        public Status_t Init(BraviNor.CryptoSym.Generic pCryptoSym)
        {
            return (Status_t)phCryptoRng_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                pCryptoSym == null ? IntPtr.Zero : pCryptoSym.m_pDataParams);
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Sw()
        {
            // One pinned element that the native component keeps using after Init.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// CRYPTORNG SOFTWARE COMPONENT DATA STRUCTURE
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        #endregion
    }
}
