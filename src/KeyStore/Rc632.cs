using System;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for RC632 key store
    /// </summary>
    public class Rc632 : Generic
    {
        #region RC632 KEYSTORE DATAPARAMS STRUCTURE
        /// <summary>
        /// Data Parameter Structure of RC632 COMPONENT.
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
        /// This Function Initializes Rc632 Key Store Layer
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <param name="pHalDataParams">HAL Data Parameters</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_Rc632_Init")]
        static extern ushort phKeyStore_Rc632_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams,
            IntPtr pHalDataParams);
        #endregion

        #region Hal Interface Implementation

        /// <summary>
        /// This is the initialization function that is needed to initialize the hardware dependent parts of the HAL
        /// specific parts for the Rc632 controller.
        /// </summary>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(Hal.Generic pHal)
        {
            // The size is taken from the managed struct layout, so with Pack = 1 it must match
            // what the native init expects; adding or reordering fields in DataParams_t changes
            // this value and the native side may reject it.
            return (Status_t)phKeyStore_Rc632_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
            pHal.m_pDataParams);
        }

        /// <summary>
        /// This is the initialization function that is need to initialize the hardware dependent parts of the HAL.
        /// specific parts for the Rc632 controller.
        /// </summary>
        /// <param name="wDataParamSize">Size of Data Parameter Instance</param>
        /// <param name="pHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            return (Status_t)phKeyStore_Rc632_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize,
            pHal.m_pDataParams);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// constructor
        /// </summary>
        public Rc632()
        {
            // A one-element array is used so the struct lives on the heap and can be pinned; a
            // plain struct field could not be pinned and its address would move.
            m_DataParamsInt = new DataParams_t[1];
            // The pinned handle is kept for the object's lifetime because native code holds on to
            // this address after Init; freeing or re-pinning it would leave the native side
            // pointing at moved memory.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            m_wNumKeyVersionPairs_Int = 1;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~Rc632()
        {
            // The finalizer may run even when construction failed before the handle was allocated,
            // so Free is only called on an allocated handle.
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
            // Returns a copy of the struct; changing the returned value does not reach the pinned
            // element, only the setter does.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// This store is set up for a single key version pair, fixed in the constructor.
        /// </summary>
        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }

        #endregion
    }
}
