using System;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for RD710 key store
    /// </summary>
    public class Rd710 : Generic
    {
        #region RD710 HAL DATAPARAMS STRUCTURE
        /// <summary>
        /// Data Parameter Structure of RD710 COMPONENT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Contains a unique component ID.
            /// </summary>
            public ushort wId;

            /// <summary>
            /// Pointer to the HAL data container structure. This strucuture must be
            /// the first member of the nested by-value data container, so that it
            /// be casted to comp_data_t.
            /// </summary>
            private IntPtr pHalDataParams;
        }
        #endregion

        #region INTERNAL VARIABLES
        /// <summary>
        /// Data Parameter Structure Pointer
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Number of Application keys to store
        /// </summary>
        ushort m_wNumKeyVersionPairs_Int;
        #endregion

        #region kHAL COMPONENT Dll Import Functions

        /// <summary>
        /// This Function Initializes Rd710 key store
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <param name="pHalDataParams">HAL Data Parameters</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_Rd710_Init")]
        static extern ushort phKeyStore_Rd710_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams,
            IntPtr pHalDataParams);
        #endregion

        #region KeyStore Interface Implementation

        /// <summary>
        /// This is the initialization function that is needed to initialize the hardware dependent parts of the HAL
        /// specific parts for the Rd710 reader.
        /// </summary>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(Hal.Rd710 pHal)
        {
            // This overload accepts only an Rd710 HAL, not the generic one, and passes that HAL's
            // data pointer to the native init.
            return (Status_t)phKeyStore_Rd710_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
            pHal.m_pDataParams);
        }

        /// <summary>
        /// This is the initialization function that is need to initialize the hardware dependent parts of the HAL.
        /// specific parts for the Rd710 reader.
        /// </summary>
        /// <param name="wDataParamSize">Size of Data Parameter Instance</param>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Rd710 pHal)
        {
            return (Status_t)phKeyStore_Rd710_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize,
            pHal.m_pDataParams);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// constructor
        /// </summary>
        public Rd710()
        {
            // The one-element array gives a heap location that can be pinned for native code.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            // This store reports three key version pairs, unlike the single pair of the other chip
            // stores.
            m_wNumKeyVersionPairs_Int = 3;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~Rd710()
        {
            // Only free the handle if the constructor got as far as allocating it.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region PROPERTY

        /// <summary>
        /// KEY STORE COMPONENT DATA STRUCTURE
        /// </summary>
        DataParams_t DataParams
        {
            // Access is by value; the property is private, so only this class can replace the
            // pinned struct.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }

        #endregion
    }
}
