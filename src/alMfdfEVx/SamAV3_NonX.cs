using System.Runtime.InteropServices;
using System;

namespace BraviNor.alMfdfEVx
{


    /// <summary>
    /// Wrapper for the first secure-access-module variant; besides the parameter block it owns a
    /// 512-byte pinned work buffer handed to the native layer.
    /// </summary>
    public class SamAV3_NonX : Generic
    {
        // Some DESFire specific result codes
		public enum Error : byte
		{
			/// <summary>
			/// Every code sets bit 0x80 on the card status byte, so 0x00 becomes 0x80 and 0x1A
			/// becomes 0x9A.
			/// </summary>
			NO_CHANGES = 0x00 | 0x80,
			OUT_OF_EEPROM_ERROR = 0x01 | 0x80,
			NO_SUCH_KEY = 0x02 | 0x80,
			PERMISSION_DENIED = 0x03 | 0x80,
			APPLICATION_NOT_FOUND = 0x04 | 0x80,
			BOUNDARY_ERROR = 0x05 | 0x80,
			COMMAND_ABORTED = 0x06 | 0x80,
			DUPLICATE = 0x08 | 0x80,
			FILE_NOT_FOUND = 0x09 | 0x80,
			PARAMETER_ERROR = 0x0B | 0x80,
			CMD_INVALID = 0x0E | 0x80,
			ILLEGAL_COMMAND_CODE = 0x0F | 0x80,
			INTEGRITY_ERROR = 0x10 | 0x80,
			MEMORY_ERROR = 0x11 | 0x80,
			ISO7816_MEMORY_FAILURE = 0x12 | 0x80,
			ISO7816_WRONG_LENGTH = 0x13 | 0x80,
			ISO7816_SECURITY_STAT_NOT_SATISFIED = 0x14 | 0x80,
			ISO7816_CONDITIONS_NOT_SATISFIED = 0x15 | 0x80,
			ISO7816_FILE_APPLICATION_NOT_FOUND = 0x16 | 0x80,
			ISO7816_INCORRECT_PARAM_P1_P2 = 0x17 | 0x80,
			ISO7816_LC_INCONSISTENT = 0x18 | 0x80,
			ISO7816_WRONG_LE = 0x19 | 0x80,
			ISO7816_INS_CODE_NOT_SUPPORTED = 0x1A | 0x80
		};

        // DES Fire specific authentication options
        public enum AuthenticateOption : byte
        {
            /// <summary>
            /// Several members share a value, for example D40 and EV1 are both 0x00, so a value
            /// cannot be mapped back to one name; options are combined by OR.
            /// </summary>
            AUTH_MODE_D40 = 0x00,
            AUTH_MODE_EV1 = 0x00,
            KDF_DISABLED = 0x20,
            KDF_AV1 = 0x00,
            KDF_AV1_DOUBLE_ENCRYPTION = 0x00,
            KDF_AV1_SINGLE_ENCRYPTION = 0x08,
            KDF_AV2 = 0x10,
            KDF_RFU = 0x18,
            KEY_SEL_KEY_ENTRY_NUMBER = 0x00,
            KEY_SEL_DESFIRE_KEY_ENTRY_NUMBER = 0x02,
            KEY_DIVERSIFICATION_OFF = 0x00,
            KEY_DIVERSIFICATION_ON = 0x01
        };


        // DES Fire specific change key options
        public enum ChangeKeyOption : byte
        {
            /// <summary>
            /// Flags are ORed into one byte; DIV_METHOD_AV2 and CMD_TYPE_CHANGE_KEY_EV2 are both
            /// 0x20.
            /// </summary>
            DIV_METHOD_AV1 = 0x00,  
            DIV_METHOD_AV2 = 0x20,
            KDF_RFU = 0x00,
            KDF_CURRENT_KEY_DOUBLE_ENCRYPTION = 0x00,
            KDF_CURRENT_KEY_SINGLE_ENCRYPTION = 0x10,
            KDF_NEW_KEY_DOUBLE_ENCRYPTION = 0x00,
            KDF_NEW_KEY_SINGLE_ENCRYPTION = 0x08,
            KDF_CURRENT_KEY_OFF = 0x00,
            KDF_CURRENT_KEY_ON = 0x04,
            KDF_NEW_KEY_OFF = 0x00,
            KDF_NEW_KEY_ON = 0x02,
            CRYPTO_MODE_TARGET_AUTH_KEY_DIFFERENT = 0x00,
            CRYPTO_MODE_TARGET_AUTH_KEY_SAME = 0x01,
            CMD_TYPE_CHANGE_KEY = 0x00,
            CMD_TYPE_CHANGE_KEY_EV2 = 0x20,
            MASTER_KEY_UPDATE_EXCLUDE_KEYTYPE = 0x00,
            MASTER_KEY_UPDATE_INCLUDE_KEYTYPE = 0x40
     
        };


        // TMF file create option
        public enum CreateTMFileOption : byte
        {
            /// <summary>
            /// FILE_OPTION_MAC shares 0x01 with KEY_DIVERSIFICATION_ON, so which meaning applies
            /// depends on the argument it is passed in.
            /// </summary>
            KEY_DIVERSIFICATION_OFF = 0x00,
            KEY_DIVERSIFICATION_ON = 0x01,
            FILE_OPTION_PLAIN = 0x00,
            FILE_OPTION_MAC = 0x01,
            FILE_OPTION_FULL = 0x03
        };


        /// <summary>
        /// Kept as fields so the pinned buffer lives as long as this object; the native block holds
        /// its address.
        /// </summary>
        byte[] aTmpBuffer;
        GCHandle pTmpBuffer;


        /// <summary>
        /// Must match the native layout byte for byte with Pack = 1, like the software variant's
        /// block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;                                      /**< Layer ID for this component, NEVER MODIFY! */
            public System.IntPtr pHalSamDataParams;                 /**< Pointer to a HAL layer structure */
            public System.IntPtr pPalMifareDataParams;              /**< Pointer to a PAL MIFARE DESFire layer structure. */
            public System.IntPtr pTMIDataParams;                    /**< Pointer to structure containing TMI related params. */
            public System.IntPtr pTmpBuffer;                        /**< Pointer to a temporary buffer to manipulate data */
            /// <summary>
            /// 512 bytes meets the stated minimum of 56 and allows commands up to 251 bytes, since
            /// 2*251+8 = 510.
            /// </summary>
            public ushort wTmpBufSize;                              /**< Size of temporary buffer (must be >= 56 and > (2*lenOfCmd+8) ) */
            public byte bAuthMode;                                  /**< AV2 MF3-ICD+ or DESFire EV1 authentication (used in Apdu formation). */
            public byte bKeyNo;                                     /**< Key number (used in Apdu formation). */
            public byte bWrappedMode;                               /**< Native / Wrapped mode */
            public byte bExtendedLenApdu;                           /**< Indicates whether to use extended length APDUs. */
            public fixed byte pAid[0x03];                           /**< Application Identifier. */
            public ushort wAdditionalInfo;                          /**< Additional Info required for phalMfdfEVx_Sam_NonX_DKS. */
            public byte bCmdCode;                                   /**< Last Send command (used in Apdu formation). */
            public fixed byte bUid[0x0F];                           /**< Card UID value. */
            public byte bUidLength;                                 /**< Length of the Card UID. */
            public byte bReturn_FabID;
        }
        
        

        /// <summary>
        /// Returns the native 16-bit status; the temp buffer pointer and length are stored in the
        /// block for later commands.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalMfdfEVx_SamAV3_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams, System.IntPtr pPalMifareDataParams, System.IntPtr pTMIDataParams, System.IntPtr pTmpBuffer, ushort wTmpBufSize);

        /// <summary>
        /// Each call allocates and pins a new 512-byte buffer, replacing the field; a null
        /// component becomes a zero pointer.
        /// </summary>
        public unsafe Status_t Init(BraviNor.Hal.SamAV3 pHalSam, BraviNor.palMifare.Generic pPalMifare, TMIUtils oTMIUtils)
        {
            m_HalSam = pHalSam;
            m_PalMifare = pPalMifare;
            /* allocate Temp buffer*/
            aTmpBuffer = new byte[512];
            // Pinning keeps the address given to native code valid while the GC compacts.
            pTmpBuffer = GCHandle.Alloc(aTmpBuffer, GCHandleType.Pinned);

            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_SamAV3_NonX_Init(
                    ref *param,
                    (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                     (pHalSam == null ? System.IntPtr.Zero : pHalSam.m_pDataParams),
                     (pPalMifare == null ? System.IntPtr.Zero : pPalMifare.m_pDataParams),
                     oTMIUtils == null ? System.IntPtr.Zero : oTMIUtils.m_pDataParams,
                     pTmpBuffer.AddrOfPinnedObject(),
                     (ushort)aTmpBuffer.Length);


            }
        }

        /// <summary>
        /// Variant that passes a caller-chosen struct size to the native size check instead of the
        /// marshalled size.
        /// </summary>
        public unsafe Status_t Init(ushort wDataParamSize, BraviNor.Hal.SamAV3 pHalSam, BraviNor.palMifare.Generic pPalMifare, TMIUtils oTMIUtils)
        {
            m_HalSam = pHalSam;
            m_PalMifare = pPalMifare;
            /* allocate Temp buffer*/
            aTmpBuffer = new byte[512];
            pTmpBuffer = GCHandle.Alloc(aTmpBuffer, GCHandleType.Pinned);

            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_SamAV3_NonX_Init(
                        ref *param,
                        wDataParamSize,
                         (pHalSam == null ? System.IntPtr.Zero : pHalSam.m_pDataParams),
                         (pPalMifare == null ? System.IntPtr.Zero : pPalMifare.m_pDataParams),
                         oTMIUtils == null ? System.IntPtr.Zero : oTMIUtils.m_pDataParams,
                         pTmpBuffer.AddrOfPinnedObject(),
                         (ushort)aTmpBuffer.Length);

            }
        }






        // Pointer to the dataparameter structure that is stored in an array array to ensure 
        // that the memory at the pointer is always present although the GC does its compaction
        private DataParams_t[] m_DataParamsInt;
        private BraviNor.Hal.SamAV3 m_HalSam;
        private BraviNor.palMifare.Generic m_PalMifare;

        /// <summary>
        /// Setup DataParamsArray and pinning system
        /// </summary>
        public SamAV3_NonX()
        {
            // One-element array so the block can be pinned and its address stays fixed.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }


        /// <summary>
        /// Destructor used to free the pinned property for the struct that its pointing to
        /// </summary>
        ~SamAV3_NonX()
        {
            
            // Unpin cannot be guranteed
            if (m_pDataParamsInt.IsAllocated)
            {
                // Both handles are checked first because either may never have been allocated, for
                // example when Init was not called.
                m_pDataParamsInt.Free();
            }

            if (pTmpBuffer.IsAllocated)
            {
                pTmpBuffer.Free();
            }
        }


        /// <summary>
        /// DataParam Accessor
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy of the block; assign through the setter to change native state.
            get
            {
                return m_DataParamsInt[0];
            }

            set
            {
                m_DataParamsInt[0] = value;
            }
        }

        public BraviNor.Hal.Generic HalSamDataParams
        {
            get
            {
                return m_HalSam;
            }
        }

        public BraviNor.palMifare.Generic PalMifareDataParams
        {
            get
            {
                // Returns null when the palMifare given to Init is not a palMifare.Sw.
                return m_PalMifare as BraviNor.palMifare.Sw;
            }
        }


        /// <summary>
        /// Accessor property for the layer ID
        /// </summary>
        public ushort ID
        {
            get
            {

                // The layer ID is set by native Init; the struct comment says it must not be
                // modified.
                return m_DataParamsInt[0].wId;
            }

            set
            {

                m_DataParamsInt[0].wId = value;

            }
        }

        /// <summary>
        /// These accessors write straight into the pinned element, so the native side sees the
        /// change on its next call.
        /// </summary>
        public byte AuthMode
        {
            get
            {
                return m_DataParamsInt[0].bAuthMode;
            }

            set
            {

                m_DataParamsInt[0].bAuthMode = value;

            }
        }

        public byte KeyNo
        {
            get
            {
                return m_DataParamsInt[0].bKeyNo;
            }

            set
            {
                m_DataParamsInt[0].bKeyNo = value;
            }
        }

        public byte WrappedMode
        {
            get
            {
                return m_DataParamsInt[0].bWrappedMode;
            }

            set
            {
                m_DataParamsInt[0].bWrappedMode = value;
            }
        }

        public byte ExtendedLenApdu
        {
            get
            {
                return m_DataParamsInt[0].bExtendedLenApdu;
            }

            set
            {
                m_DataParamsInt[0].bExtendedLenApdu = value;
            }
        }


        public ushort AdditionalInfo
        {
            get
            {
                return m_DataParamsInt[0].wAdditionalInfo;
            }

            set
            {
                m_DataParamsInt[0].wAdditionalInfo = value;
            }
        }
 
    }
}
