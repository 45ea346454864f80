using System;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    /// <summary>
    /// This is a Specialized interface which contains all specific features for DUT key store
    /// </summary>
    public class DUT : Generic
    {
        /// <summary>
        /// Provisioning Mode Selection options
        /// </summary>
        public enum Provision : ushort
        {
            /// <summary>
            /// No Provisioning
            /// </summary>
            DISABLED = 0,
            /// <summary>
            /// Application Provisioning
            /// </summary>
            APPLICATION_ROOT_KEYS,
        }

        /// <summary>
        /// Identifiers passed as wConfig to SetConfig_Ext and GetConfig_Ext.
        /// </summary>
        public enum Config : ushort
        {
            APP_ROOT_KEY_AES128_BIT = 161,
            APP_ROOT_KEY_AES256_BIT = 162,
            DERIV_MSG = 163,
            EXPECTED_DEC_DATA = 164,
            WRAP_IV = 165,
        }
        #region DUT KEYSTORE DATAPARAMS STRUCTURE
        /// <summary>
        /// Data Parameter Structure of DUT COMPONENT.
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
        };
        #endregion

        #region INTERNAL VARIABLES

        /// <summary>
        /// Data Parameter Structure Pointer
        /// </summary>
        DataParams_t[] m_DataParamsInt;
        #endregion

        #region DUT COMPONENT Dll Import Functions

        /// <summary>
        /// This Function Initializes DUT Key Store Layer
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wSizeOfDataParams">Length of the Data Parameters</param>
        /// <param name="pHalDataParams">HAL Data Parameters</param>
        /// <param name="wNoOfKeyEntries">No Of Key Entries</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_Init")]
        private static extern ushort phKeyStore_DUT_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams,
            IntPtr pHalDataParams, ushort wNoOfKeyEntries);

        /// <summary>
        /// Initializes @ref phKeyStore_DUT_t data params with the Key provisioning information.
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wOption">Value specifying the provisioning option to be used</param>
        /// <param name="pTransportKey_AES128">Pointer to an AES 128 bit transport key</param>
        /// <param name="pTransportKey_AES256">Pointer to an AES 256 bit transport key</param>
        /// <param name="pAppRootKey_AES128">Pointer to an XOR'd AES 128 Application root key</param>
        /// <param name="pAppRootKey_AES256">Pointer to an XOR'd AES 256 Application root key</param>
        /// <param name="pExpDecData">Expected Decrypted Key Data</param>
        /// <param name="pDervMsg">Derivation Message</param>
        /// <param name="pWrapIV">IV to be used for wrapping the transport key</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_Provision_Init")]
        static extern UInt16 phKeyStore_DUT_Provision_Init(ref DataParams_t m_pDataParams, UInt16 wOption,
            byte[] pTransportKey_AES128, byte[] pTransportKey_AES256, byte[] pAppRootKey_AES128,
            byte[] pAppRootKey_AES256, byte[] pExpDecData, byte[] pDervMsg, byte[] pWrapIV);

        /// <summary>
        /// Closes the communication channel to Reader Library. Releases all resources of Key store.
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_DeInit")]
        private static extern ushort phKeyStore_DUT_DeInit(ref DataParams_t m_pDataParams);

        /// <summary>
        /// Closes the Provisioning Parameters initialized
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_Provision_DeInit")]
        static extern void phKeyStore_DUT_Provision_DeInit(ref DataParams_t m_pDataParams);

        /// <summary>
        /// This function sets the configuration parameter of the DUT Keystore layer.
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wConfig">DUT Keystore Configuration</param>
        /// <param name="pValue">Configuration Value</param>
        /// <param name="wValueLen">Length of Configuration Value</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_SetConfig_Ext")]
        private static extern ushort phKeyStore_DUT_SetConfig_Ext(ref DataParams_t m_pDataParams, ushort wConfig,
            byte[] pValue, ushort wValueLen);

        /// <summary>
        /// This function gets the configured parameter of the DUT Keystore layer.
        /// </summary>
        /// <param name="m_pDataParams">Data Parameters</param>
        /// <param name="wConfig">DUT Keystore Configuration</param>
        /// <param name="pValue">Configuration Value</param>
        /// <param name="pValueLen">Length of Configuration Value</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_GetConfig_Ext")]
        private static extern ushort phKeyStore_DUT_GetConfig_Ext(ref DataParams_t m_pDataParams, ushort wConfig,
            byte[] pValue, ref ushort pValueLen);

        /// <summary>
        /// Writes a fixed application key into the given slot; no key length is passed, so the
        /// native side infers it from wKeyType.
        /// </summary>
        [DllImport(Dll.ObsariaRdLibDll, EntryPoint = "phKeyStore_DUT_Provision_AppFixedKeys")]
        static extern UInt16 phKeyStore_DUT_Provision_AppFixedKeys( ref DataParams_t m_pDataParams,  byte bKeyIndex, ushort wKeyType,  byte[] pNewKey);
        #endregion

        #region Hal Interface Implementation

        /// <summary>
        /// Recorded at Init and reported by m_wNumKeyVersionPairs; it stays 0 until Init has been
        /// called.
        /// </summary>
        private ushort wNoOfKeyEntries = 0;
        /// <summary>
        /// This is the initialization function that is needed to initialize the hardware dependent parts of the HAL
        /// specific parts for the DUT controller.
        /// </summary>
        /// <param name="wNoOfKeyEntries">No Of Key Entries</param>
        /// <param name="oHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(Hal.DUT oHal, ushort wNoOfKeyEntries = 16)
        {
            // Stored before the native call, so the count is reported even when the native init
            // fails.
            this.wNoOfKeyEntries = wNoOfKeyEntries;
            return (Status_t)phKeyStore_DUT_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
            oHal.m_pDataParams, wNoOfKeyEntries);
        }

        /// <summary>
        /// Initializes @ref phKeyStore_DUT_t data params with the Key provisioning information.
        /// </summary>
        /// <param name="oHal">pointer to the HAL component</param>
        /// <param name="wOption">Option to Provision</param>
        /// <param name="aTransportKey_AES128">AES 128 Transport Key</param>
        /// <param name="aTransportKey_AES256">AES 256  Transport Key</param>
        /// <param name="aAppRootKey_AES128">AES 128 Application Root Key</param>
        /// <param name="aAppRootKey_AES256">AES 256 Application Root Key</param>
        /// <param name="aExpDecData">Expected Decipher Data</param>
        /// <param name="aDervMsg">Derivation Message</param>
        /// <param name="aWrapIV">IV Used For Wrapping Transport Key</param>
        /// <returns>STATUS CODE</returns>
        public Status_t Provision_Init(Hal.DUT oHal, ushort wOption, byte[] aTransportKey_AES128,
            byte[] aTransportKey_AES256, byte[] aAppRootKey_AES128, byte[] aAppRootKey_AES256,
            byte[] aExpDecData, byte[] aDervMsg, byte[] aWrapIV)
        {
            // The byte arrays are passed as given with no lengths, so the native side relies on
            // the key sizes implied by each parameter; null arrays reach it as null pointers.
            return (Status_t)phKeyStore_DUT_Provision_Init(ref m_DataParamsInt[0], wOption,
aTransportKey_AES128, aTransportKey_AES256, aAppRootKey_AES128, aAppRootKey_AES256, aExpDecData,
aDervMsg, aWrapIV);
        }

        /// <summary>
        /// This is the initialization function that is need to initialize the hardware dependent parts of the HAL.
        /// specific parts for the DUT controller.
        /// </summary>
        /// <param name="wNoOfKeyEntries">No Of Key Entries</param>
        /// <param name="wDataParamSize">Size of Data Parameter Instance</param>
        /// <param name="oHal">pointer to HAL component</param>
        /// <returns>status code</returns>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.DUT oHal, ushort wNoOfKeyEntries = 16)
        {
            // Stored before the native call, as in the other overload, so the reported count does
            // not depend on the init status.
            this.wNoOfKeyEntries = wNoOfKeyEntries;
            return (Status_t)phKeyStore_DUT_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize,
            oHal.m_pDataParams, wNoOfKeyEntries);
        }

        /// <summary>
        /// Closes the communication channel to Reader Library. Releases all resources of Key store.
        /// </summary>
        /// <param name="oHal">pointer to the HAL component</param>
        /// <returns>status code</returns>
        public Status_t DeInit(Hal.DUT oHal)
        {
            // The HAL argument is not used; only this store's pinned parameters are passed.
            return (Status_t)phKeyStore_DUT_DeInit(ref m_DataParamsInt[0]);
        }

        /// <summary>
        /// Closes the Provisioning Parameters initialized
        /// </summary>
        /// <param name="oHal">pointer to the HAL component</param>
        public void Provision_DeInit(Hal.DUT oHal)
        {
            // The HAL argument is ignored here as well.
            phKeyStore_DUT_Provision_DeInit(ref m_DataParamsInt[0]);
        }

        /// <summary>
        /// This function sets the configuration parameter of the DUT Keystore layer.
        /// </summary>
        /// <param name="wConfig">DUT Keystore Configuration</param>
        /// <param name="aValue">Configuration Value</param>
        /// <returns>Status Code</returns>
        public Status_t SetConfig_Ext(UInt16 wConfig, byte[] aValue)
        {
            // A null value is sent with length 0. Lengths are cast to ushort, so arrays longer
            // than 65535 bytes wrap around.
            return (Status_t)phKeyStore_DUT_SetConfig_Ext(ref m_DataParamsInt[0], wConfig,
            aValue, (ushort)((aValue == null) ? 0 : aValue.Length));
        }

        /// <summary>
        /// This function gets the configured parameter of the Dut Keystore layer.
        /// </summary>
        /// <param name="wConfig">DUT Keystore Configuration</param>
        /// <param name="aValue">Configuration Value</param>
        /// <returns>Status Code</returns>
        public Status_t GetConfig_Ext(UInt16 wConfig, out byte[] aValue)
        {
            // The native call writes the real length here, and the buffer is then trimmed to it.
            ushort wValueLen = 0;
            // Values up to 512 bytes fit; this is the capacity the native side may write into.
            aValue = new byte[512];
            Status_t eStatus = (Status_t)phKeyStore_DUT_GetConfig_Ext(ref m_DataParamsInt[0], wConfig,
            aValue, ref wValueLen);
            // The buffer is trimmed only on success; on failure the caller gets the full 512-byte
            // buffer.
            if (eStatus.Equals(new Status_t()))
                Array.Resize(ref aValue, wValueLen);
            return eStatus;
        }

        /// <summary>
        /// Thin pass-through; the key index is limited to a byte.
        /// </summary>
        public Status_t Provision_AppFixedKeys(byte bKeyIndex, ushort wKeyType, byte[] aNewKey)
        {
            return (Status_t) phKeyStore_DUT_Provision_AppFixedKeys(ref m_DataParamsInt[0], bKeyIndex, wKeyType, aNewKey);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// constructor
        /// </summary>
        public DUT()
        {
            // Pinned single-element storage for the native layer, which keeps its address after
            // Init.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~DUT()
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
        /// KEY STORE COMPONENT DATA STRUCTURE
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; assign through the setter to change the pinned struct.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Reports the entry count given to Init, which defaults to 16, and 0 before Init.
        /// </summary>
        public override int m_wNumKeyVersionPairs
        {
            get { return wNoOfKeyEntries; }
        }

        #endregion
    }
}
