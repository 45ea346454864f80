using System.Runtime.InteropServices;
using System;

namespace BraviNor.alMfdfEVx
{
  

    /// <summary>
    /// Wrapper for the second secure-access-module variant; same layout and buffer handling as
    /// SamAV3_NonX but built on Hal.Sam.
    /// </summary>
    public class Sam_NonX : Generic
    {
        // Some DESFire specific result codes
        public enum Error : byte
        {
            /// <summary>
            /// Card status byte with bit 0x80 set, for example PARAMETER_ERROR is 0x0B | 0x80 =
            /// 0x8B.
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
            /// Members with equal values cannot be told apart once combined; build the option byte
            /// by ORing one choice from each group.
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
            /// One byte of ORed flags; several names share 0x00 as the default of their group.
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
            /// KEY_DIVERSIFICATION_ON and FILE_OPTION_MAC are both 0x01.
            /// </summary>
            KEY_DIVERSIFICATION_OFF = 0x00,
            KEY_DIVERSIFICATION_ON = 0x01,
            FILE_OPTION_PLAIN = 0x00,
            FILE_OPTION_MAC = 0x01,
            FILE_OPTION_FULL = 0x03
        };


        /// <summary>
        /// Held as fields so the pinned work buffer outlives the native pointer stored in the
        /// block.
        /// </summary>
        byte[] aTmpBuffer;
        GCHandle pTmpBuffer;

        /// <summary>
        /// Must match the native structure byte for byte; do not reorder or resize fields.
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
            /// The 512-byte buffer from Init satisfies the 56-byte minimum and commands up to 251
            /// bytes.
            /// </summary>
            public ushort wTmpBufSize;                              /**< Size of temporary buffer (must be >= 56 and > (2*lenOfCmd+8) ) */
            public byte bAuthMode;                                  /**< AV2 MF3-ICD+ or DESFire EV1 authentication (used in Apdu formation). */
            public byte bKeyNo;                                     /**< Key number (used in Apdu formation). */
            public byte bWrappedMode;                               /**< Native / Wrapped mode */
            public byte bExtendedLenApdu;                           /**< Indicates whether to use extended length APDUs. */
            public fixed byte pAid[0x03];                           /**< Application Identifier. */
            public ushort wAdditionalInfo;                          /**< Additional Info required for phalMfdfEVx_Sam_DKS. */
            public byte bCmdCode;                                   /**< Last Send command (used in Apdu formation). */
            public fixed byte bUid[0x0F];                           /**< Card UID value. */
            public byte bUidLength;                                 /**< Length of the Card UID. */
            public byte bReturn_FabID;
        }

        



        /// <summary>
        /// Fills the block in place and returns the native 16-bit status.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalMfdfEVx_Sam_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams, System.IntPtr pPalMifareDataParams, System.IntPtr pTMIDataParams, System.IntPtr pTmpBuffer, ushort wTmpBufSize);

        /// <summary>
        /// Allocates and pins a fresh 512-byte buffer on every call; null components are passed as
        /// zero pointers.
        /// </summary>
        public unsafe Status_t Init(BraviNor.Hal.Sam oHalSam, BraviNor.palMifare.Generic oPalMifare, TMIUtils oTMIUtils)
        {
            m_HalSam = oHalSam;
            m_PalMifare = oPalMifare;
            /* allocate Temp buffer*/
            aTmpBuffer = new byte[512];
            // The buffer must stay pinned because native code keeps its address after Init
            // returns.
            pTmpBuffer = GCHandle.Alloc(aTmpBuffer, GCHandleType.Pinned);

            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_Sam_NonX_Init(
                    ref *param,
                    (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                     (oHalSam == null ? System.IntPtr.Zero : oHalSam.m_pDataParams),
                     (oPalMifare == null ? System.IntPtr.Zero : oPalMifare.m_pDataParams),
                     (oTMIUtils == null ? System.IntPtr.Zero : oTMIUtils.m_pDataParams),
                     pTmpBuffer.AddrOfPinnedObject(),
                     (ushort)aTmpBuffer.Length);


            }
        }



        /// <summary>
        /// Overload that forwards a caller-supplied size to the native size check.
        /// </summary>
        public unsafe Status_t Init(ushort wDataParamSize, BraviNor.Hal.Sam oHalSam, BraviNor.palMifare.Generic oPalMifare, TMIUtils oTMIUtils)
        {
            m_HalSam = oHalSam;
            m_PalMifare = oPalMifare;
            /* allocate Temp buffer*/
            aTmpBuffer = new byte[512];
            pTmpBuffer = GCHandle.Alloc(aTmpBuffer, GCHandleType.Pinned);

            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_Sam_NonX_Init(
                        ref *param,
                        wDataParamSize,
                         (oHalSam == null ? System.IntPtr.Zero : oHalSam.m_pDataParams),
                         (oPalMifare == null ? System.IntPtr.Zero : oPalMifare.m_pDataParams),
                         (oTMIUtils == null ? System.IntPtr.Zero : oTMIUtils.m_pDataParams),
                         pTmpBuffer.AddrOfPinnedObject(),
                         (ushort)aTmpBuffer.Length);

            }
        }




        // Pointer to the dataparameter structure that is stored in an array array to ensure 
        // that the memory at the pointer is always present although the GC does its compaction
        private DataParams_t[] m_DataParamsInt;
        private BraviNor.Hal.Sam m_HalSam;
        private BraviNor.palMifare.Generic m_PalMifare;

        /// <summary>
        /// Setup DataParamsArray and pinning system
        /// </summary>
        public Sam_NonX()
        {
            // Pinned one-element array gives the native side a fixed address for the block.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }


        /// <summary>
        /// Destructor used to free the pinned property for the struct that its pointing to
        /// </summary>
        ~Sam_NonX()
        {

            // Unpin cannot be guranteed
            if (m_pDataParamsInt.IsAllocated)
            {
                // Frees only handles that were allocated; the temp buffer handle exists only after
                // Init.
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
            // Getter returns a copy; write back through the setter.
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
                // Yields null if the palMifare given to Init is not a palMifare.Sw.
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

                // Set by native Init; the struct comment says not to change it.
                return m_DataParamsInt[0].wId;
            }

            set
            {

                m_DataParamsInt[0].wId = value;

            }
        }

        /// <summary>
        /// Writes go directly into the pinned block and take effect on the next native call.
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
