using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoSym
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for 
    /// Reader Library which implments CryptoSym Layer in Software
    /// </summary>
    public partial class Sw : Generic
    {
        #region SW CRYPTOSYM DATAPARAMS STRUCTURE
        /// <summary>
        /// Internal CryptoSym Software Component components comp data structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Contains a unique component ID.
            /// </summary>
            public ushort wId;

            /// <summary>
            /// Indicates whether LRP is being used or AES by the Cipher/Mac operations.
            /// </summary>
            public byte bLrpEnabled;

            /// <summary>
            /// Holds The number of keys used depending on Encryption/Mac Mode
            /// </summary>
            public byte bNumofKeystoUpdate;

            /// <summary>
            /// Holds The Encipherment/Message counter if Used.
            /// </summary>
            public uint dwEncCtr;

            /// <summary>
            /// Pointer the Keystore Layer if applicaple else null.
            /// </summary>
            public IntPtr pKeyStoreDataParams;

            /// <summary>
            /// Buffer holding the key used in the selected cipher mode.
            /// </summary>
            public fixed byte pKey[512];

            /// <summary>
            /// Buffer holding the IV used by the Cipher operation.
            /// </summary>
            public fixed byte pIV[16];

            /// <summary>
            /// Indicates the Length of the Key used in the Algorithm
            /// </summary>
            public ushort wKeyType;

            /// <summary>
            /// Indicates whethere the User Provided IV to be used or Cipher Mode derived IV
            /// </summary>
            public ushort wKeepIV;

            /// <summary>
            /// Indicates the Use Additional Crypto Mode Information
            /// </summary>
            public ushort wAddInfo;
        };
        #endregion

        #region INTERNAL VARIABLES

        /// <summary>
        /// Key Size for DES Encryption
        /// </summary>
        public const byte DES_KEY_SIZE = 8;

        /// <summary>
        /// Block Size for DES Encryption
        /// </summary>
        public const byte DES_BLOCK_SIZE = 8;

        /// <summary>
        /// Block Size for AES Encryption
        /// </summary>
        public const byte AES_BLOCK_SIZE = 16;

        /// <summary>
        /// Maximum Size of a IV/Block 
        /// </summary>
        public const byte MAX_BLOCK_SIZE = 16;

        /// <summary>
        /// Internal Buffer size to store IV and Key used Cipher/MAC Operations.
        /// </summary>
        public const ushort PH_CRYPTOSYM_SW_KEY_BUFFER_SIZE = 32;

        /// <summary>
        /// Data Parameter Structure Pointer
        /// </summary>
        DataParams_t[] m_DataParamsInt;
        #endregion

        #region CryptoSym Software Component Dll Import Functions
        /// <summary>
        /// This Function Initializes CryptoSym driver for software emulation
        /// </summary>
        /// <param name="pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <param name="pKeyStoreDataParams">Data Parameters of Key Storage Module</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phCryptoSym_Sw_Init")]
        static extern ushort phCryptoSym_Sw_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams,
            IntPtr pKeyStoreDataParams);
        #endregion

        #region Public Functions

        /// <summary>
        /// Gets or sets the 32 bit EncCtr internal state counter used for Encrypt/MAC calculation operations
        /// </summary>
        public uint dwEncCtr
        {
            get
            {
                // Reads from the pinned element, so it shows the value the native layer last
                // wrote.
                unsafe { return m_DataParamsInt[0].dwEncCtr; }
            }
            set
            {
                // Writes straight into the pinned struct, so the next native call sees the new
                // counter value.
                unsafe { m_DataParamsInt[0].dwEncCtr = value; }
            }
        }

        /// <summary>
        /// Not supported by the software component; reading it throws.
        /// </summary>
        public override byte[] Additional_Data
        {
            get { throw new System.Exception("Not Implemented"); }
        }

        /// <summary>This is the initialization function that is needed to initialize the software
        /// CryptoSym component.
        /// </summary>
        /// <param name="pKeyStore">pointer to Keystore layer, NULL for software Env</param>
        /// <returns>status code</returns>
        public Status_t Init(BraviNor.KeyStore.Generic pKeyStore)
        {
            IntPtr pKeyStoreLayer;
            // A null key store is sent as a zero pointer, so only LoadKeyDirect-style key loading
            // can work without a store.
            if (pKeyStore != null)
            {
                pKeyStoreLayer = pKeyStore.m_pDataParams;
            }
            else
            {
                pKeyStoreLayer = System.IntPtr.Zero;
            }
            // The size must match the native layout, including the fixed 512-byte key and 16-byte
            // IV buffers.
            return (Status_t)phCryptoSym_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
            pKeyStoreLayer);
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
            // Frees the pin only if it was allocated.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// CRYPTOSYM SOFTWARE COMPONENT DATA STRUCTURE
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy of the struct, including its fixed buffers; writes go through the
            // setter.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        #endregion
    }
}
