using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoSym
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for 
    /// "Dummy" layer in Software
    /// </summary>
    public class Stub : Generic
    {
        #region Stub CRYPTOSYM DATAPARAMS STRUCTURE
        /// <summary>
        /// Internal CryptoSym Stub component comp data structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Contains a unique component ID.
            /// </summary>
            public ushort wId;
        };
        #endregion

        #region INTERNAL VARIABLES

        /// <summary>
        /// Data Parameter Structure Pointer
        /// </summary>
        DataParams_t[] m_DataParamsInt;
        #endregion

        #region Stub CryptoSym Component Dll Import Functions

        /// <summary>
        /// This Function Initializes CryptoSym Stub driver.
        /// </summary>
        /// <param name="pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phCryptoSym_Stub_Init")]
        static extern ushort phCryptoSym_Stub_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams);
        #endregion

        /// <summary>
        /// The stub keeps no key; reading this throws.
        /// </summary>
        public override byte[] pKey
        {
            get { throw new System.Exception("Not Implemented"); }
        }

        /// <summary>
        /// The stub keeps no IV; reading this throws.
        /// </summary>
        public override byte[] pIV
        {
            get { throw new System.Exception("Not Implemented"); }
        }

        /// <summary>
        /// Not supported by the stub; reading this throws.
        /// </summary>
        public override byte[] Additional_Data
        {
            get { throw new System.Exception("Not Implemented"); }
        }

        #region Public Functions

        /// <summary>
        /// This is the initialization function that is needed to initialize the hardware dependent parts of the Stub
        /// CryptoSym controller.
        /// </summary>
        /// <returns>status code</returns>
        public Status_t Init()
        {
            // The stub struct holds only the ID, so the size passed is that of a single ushort.
            return (Status_t)phCryptoSym_Stub_Init(ref m_DataParamsInt[0],
            (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Stub()
        {
            // Pinned one-element storage whose address the base class passes to native calls.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~Stub()
        {
            // Frees the pin only if it was allocated.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// CRYPTOSYM STUB COMPONENT DATA STRUCTURE
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; use the setter to change the pinned element.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        #endregion
    }
}
