using System;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for RC663 key store
    /// </summary>
    public class Rc663 : Generic
    {
        #region RC663 KEYSTORE DATAPARAMS STRUCTURE
        /// <summary>
        /// Data Parameter Structure of RC663 COMPONENT.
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
            public IntPtr pHalDataParams;
        };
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
        /// This Function Initializes Rc663 Key Store Layer
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <param name="pHalDataParams">HAL Data Parameters</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_Rc663_Init")]
        static extern ushort phKeyStore_Rc663_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams,
            IntPtr pHalDataParams);
        #endregion

        #region Hal Interface Implementation

        /// <summary>
        /// This is the initialization function that is needed to initialize the hardware dependent parts of the HAL
        /// specific parts for the Rc663 controller.
        /// </summary>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(Hal.Generic pHal)
        {
            // The size comes from Marshal.SizeOf of the packed struct, so it tracks any field
            // change here and must stay in step with the native definition.
            return (Status_t)phKeyStore_Rc663_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
            pHal.m_pDataParams);
        }

        /// <summary>
        /// This is the initialization function that is need to initialize the hardware dependent parts of the HAL.
        /// specific parts for the Rc663 controller.
        /// </summary>
        /// <param name="wDataParamSize">Size of Data Parameter Instance</param>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phKeyStore_Rc663_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize,
            pHal.m_pDataParams);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// constructor
        /// </summary>
        public Rc663()
        {
            // The struct is wrapped in a one-element array so it can be pinned on the heap and its
            // address handed to native code.
            m_DataParamsInt = new DataParams_t[1];
            // The handle stays pinned until finalization because the native layer keeps the
            // address given at Init.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            m_wNumKeyVersionPairs_Int = 1;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~Rc663()
        {
            // Guards against freeing a handle that was never allocated when the constructor did
            // not finish.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// KEY STORE COMPONENT DATA STRUCTURE
        /// </summary>
        public DataParams_t DataParams
        {
            // The getter hands back a copy; writes must go through the setter to update the pinned
            // element.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Fixed at one key version pair by the constructor.
        /// </summary>
        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }

        #endregion
    }
}
