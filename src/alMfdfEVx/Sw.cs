using System.Runtime.InteropServices;

namespace BraviNor.alMfdfEVx
{

    /// <summary>
    /// Managed wrapper for the software-crypto variant; it owns one parameter block that the native
    /// library reads and writes through a pinned pointer.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Sw : Generic {

        /// <summary>
        /// These lengths size the fixed buffers below, so changing one changes the struct size
        /// passed to Init.
        /// </summary>
        private const byte AID_LENGTH = 0x03;
		private const byte IV_LENGTH = 0x10;
		private const byte SESSION_KEY_LENGTH = 0x18;

        /// <summary>
        /// Pack = 1 with sequential layout must match the native structure byte for byte;
        /// reordering, resizing or adding a field shifts every later field the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
		{
			public ushort wId;							                                // Layer ID for this component, NEVER MODIFY!
            public System.IntPtr pPalMifareDataParams;                                  /**< pointer to Mifare data params that should be used by data params of AV2. */
            public System.IntPtr pKeyStoreDataParams;		                            /**< pointer to data params of KeyStore component that should be used by data params of calling AV2. */
			public System.IntPtr pCryptoDataParamsEnc;		                            /**< pointer to Crypto data params that should be used by data params of calling AV2. */
            public System.IntPtr pCryptoRngDataParams;                                  /**< pointer to Crypto Random data params that should be used by calling AV2. */
            public System.IntPtr pCryptoMACDataParams;		                            /**< pointer to Crypto data params that should be used by data params of calling AV2. */
            public System.IntPtr pHalDataParams;                                        /**< pointer to hal data params of the reader ic. */

			/// <summary>
			/// Holds 24 bytes, while the IV and MAC session key buffers hold 16.
			/// </summary>
			public fixed byte bSessionKey[SESSION_KEY_LENGTH];					        /**< session key for authentication session. */
            public byte bKeyNo;						                                    /**< key number. */
			public fixed byte bIv[IV_LENGTH];						                    /**< IV value for authentication session. */
			public byte bAuthMode;					                                    /**< AV2 MF3-ICD+ or DESFire EV1 authentication (used in Apdu formation).  */
			public byte bCmdCode;					                                    /**< Last Send command(used in Apdu formation).  */
			public fixed byte pAid[AID_LENGTH];   	                                    /**< Application identifier. */
			public byte bCryptoMethod;				                                    /**< Currently supported AES. */
			public byte bWrappedMode;				                                    /**< Wrapped / Native Mode. */
			public ushort wCrc;						                                    /**< 16-bit CRC value. */
			public uint dwCrc;						                                    /**< 32-bit CRC value. */
			public ushort wAdditionalInfo;			                                    /**< Additional Info required for phalMfdfEVx_Sam_NonX_NonX_DKS. */
			public uint dwPayLoadLen;				                                    /**< Length of the Payload being sent. */
			public ushort wCmdCtr;					                                    /**< Command Counter. */
			public fixed byte bTI[0x04];						                        /**< TI (time stamp) returned by e.g. phalMfdfEVx_Sam_NonX_AuthenticateEV2First. */
			public fixed byte bSesAuthMACKey[IV_LENGTH];			                    /**< MAC Session key that should be generated from ISO<secret key>,TransactionIdentifier,CmdCtr and 16 zeros as per OBSARIA_MFDF_AN1152_Rev1.1.pdf Page No. 10. */
			public fixed byte pUnprocByteBuff[IV_LENGTH];			                    /**< Unprocessed data buffer. */
			public byte bNoUnprocBytes;				                                    /**< Number of bytes that remains unprocessed. */
			public fixed byte bLastBlockBuffer[IV_LENGTH];							    /**< Buffer holding the 16 byte last block received*/
			public byte bLastBlockIndex;							                    /**<Index indicating the number of bytes valid in the bLastBlockBuffer*/
			public System.IntPtr pTMIDataParams;		                                /**< Pointer to structure containing TMI related params. */
			public byte bShortLenApdu;			                                        /**< Length of the apdu to be supported = 255.  */
			public System.IntPtr pVCADataParams;		                                /**< virtual card architecture data params. */
			public fixed byte bUid[0x0F];						                        /**< card UID value. */
			public byte bUidLength;					                                    /**< length of card UID. */
			/* SDM Dynamic UID and/or SDM Read Counter Retrieve Mel Expectation */
		    public byte bSDMStatus;                                                     /**< SDM status value. */
			/// <summary>
			/// Last field of the block; anything added must follow it so earlier offsets stay put.
			/// </summary>
			public byte bReturn_FabID;

        }


        /// <summary>
        /// The native call fills the block in place through the ref pointer and returns a 16-bit
        /// status that Init casts to Status_t.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalMfdfEVx_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pPalMifareDataParams, System.IntPtr pKeyStoreDataParams, System.IntPtr pCryptoDataParamsEnc, System.IntPtr pCryptoRngDataParams, System.IntPtr pCryptoMACDataParams, System.IntPtr pTMIDataParams, System.IntPtr pVCADataParams, System.IntPtr pHalDataParams);

        /// <summary>
        /// Passes the managed struct size, so the native side can reject a block whose layout it
        /// does not expect. A null component is sent as a zero pointer rather than throwing here.
        /// </summary>
        public unsafe Status_t Init(BraviNor.palMifare.Generic pPalMifare, BraviNor.KeyStore.Generic pKeyStore,
            BraviNor.CryptoSym.Generic pCryptoEnc, BraviNor.CryptoSym.Generic pCryptoMAC, BraviNor.CryptoRng.Generic pCryptoRng ,
            TMIUtils pTMIUtils, BraviNor.alVca.Generic pAlVcaParams, BraviNor.Hal.Generic pHalparams)
        {
            // The array is already pinned by the constructor; fixed only yields the address of
            // element 0 for the ref argument.
            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_Sw_Init(
                    ref *param,
                    (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                    pPalMifare != null ? pPalMifare.m_pDataParams : System.IntPtr.Zero,
                    pKeyStore != null ? pKeyStore.m_pDataParams : System.IntPtr.Zero,
                    pCryptoEnc != null ? pCryptoEnc.m_pDataParams : System.IntPtr.Zero,
                    pCryptoMAC != null ? pCryptoMAC.m_pDataParams : System.IntPtr.Zero,
                    pCryptoRng != null ? pCryptoRng.m_pDataParams : System.IntPtr.Zero,
                    pTMIUtils != null ? pTMIUtils.m_pDataParams : System.IntPtr.Zero,
                    pAlVcaParams != null ? pAlVcaParams.m_pDataParams : System.IntPtr.Zero,
                    pHalparams != null ? pHalparams.m_pDataParams : System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// Same as the other Init but lets the caller state the size, so a wrong value reaches the
        /// native size check unchanged.
        /// </summary>
        public unsafe Status_t Init(ushort wDataParamSize, BraviNor.palMifare.Generic pPalMifare, BraviNor.KeyStore.Generic pKeyStore, 
            BraviNor.CryptoSym.Generic pCryptoEnc, BraviNor.CryptoSym.Generic pCryptoMAC, BraviNor.CryptoRng.Generic pCryptoRng, 
            TMIUtils pTMIUtils, BraviNor.alVca.Generic pAlVcaParams, BraviNor.Hal.Generic pHalparams) 
        {

            fixed (DataParams_t* param = &(m_DataParamsInt[0]))
            {
                return (Status_t)phalMfdfEVx_Sw_Init(
                    ref *param,
                    wDataParamSize,
                    pPalMifare != null ? pPalMifare.m_pDataParams : System.IntPtr.Zero,
                    pKeyStore != null ? pKeyStore.m_pDataParams : System.IntPtr.Zero,
                    pCryptoEnc != null ? pCryptoEnc.m_pDataParams : System.IntPtr.Zero,
                    pCryptoMAC != null ? pCryptoMAC.m_pDataParams : System.IntPtr.Zero,
                    pCryptoRng != null ? pCryptoRng.m_pDataParams : System.IntPtr.Zero,
                    pTMIUtils != null ? pTMIUtils.m_pDataParams : System.IntPtr.Zero,
                    pAlVcaParams != null ? pAlVcaParams.m_pDataParams : System.IntPtr.Zero,
                    pHalparams != null ? pHalparams.m_pDataParams : System.IntPtr.Zero);
            }
        }
        // Pointer to the dataparameter structure that is stored in an array array to ensure 
        // that the memory at the pointer is always present although the GC does its compaction
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Setup DataParamsArray and pinning system
        /// </summary>
        public Sw() : base()
        {
            // A one-element array is used because an array can be pinned with a GCHandle and its
            // element address stays fixed for the native side.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);    
        }


        /// <summary>
        /// Destructor used to free the pinned property for the struct that its pointing to
        /// </summary>
        ~Sw()
        {          
            // The finalizer can run on an object whose handle was never allocated, so the check
            // avoids freeing an empty handle.
            if(m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
            
        }
        
        /// <summary>
        /// The getter returns a copy; changing a field of the result does not reach the native
        /// block until it is assigned back through the setter.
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

        /// <summary>
        /// Accessor property for command counter
        /// </summary>
        public unsafe ushort wCmdCtr
        {
            // Reads and writes the counter directly in the pinned element, so no whole-struct copy
            // is made.
            get
            {
                fixed (DataParams_t* param = &(m_DataParamsInt[0]))
                {
                    return (*param).wCmdCtr;
                }
            }

            set
            {
                fixed (DataParams_t* param = &(m_DataParamsInt[0]))
                {
                    (*param).wCmdCtr = value;
                }
            }
        }
    }
}
