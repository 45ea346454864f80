using System;
using System.Runtime.InteropServices;

namespace BraviNor.alICode
{
    /// <summary>
    /// Implements the ICode Command set ad described in ISO15693
    /// </summary>
    public class SamAV3_NonX : alICode.Generic
    {
        /// <summary>
        /// Sizes the fixed challenge buffer; this struct also includes the SAM HAL pointer, so its
        /// size differs from the software variant and must match the native SAM layout.
        /// </summary>
        const byte CHALLENGE_LENGTH = 70;

        /// <summary>
        /// Single-element array so the struct can be pinned on the heap; element 0 is the native
        /// state shared with the library.
        /// </summary>
        DataParams_t[] m_DataParamsInt;


        /// <summary>
        /// Private data of the SAM based ICode component as used by the native library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack=1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Identifier of the component.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// This is a pointer to the SAM HAL layer.
            /// </summary>
            public IntPtr pHalSamDataParams;
            /// <summary>
            /// This is a pointer to PAL layer. The lower layer which implments the interface this SW layer will call.
            /// </summary>
            public IntPtr pPalSli15693DataParams;
            /// <summary>
            /// This is a pointer to Crypto module.
            /// </summary>
            public IntPtr pCryptoDataParams;
            /// <summary>
            /// This is pointer to Rng Crypto layer used by the DLL.
            /// </summary>
            public IntPtr pCryptoRngDataParams;
            
            /// <summary>
            /// this is pointer to the KeyStore.
            /// </summary>
            public IntPtr   pKeyStoreDataParams;
            /// <summary>
            /// This is fixed Challenge length of 70 bytes.
            /// </summary>
            public fixed byte aRnd_Challenge[CHALLENGE_LENGTH];
            /// <summary>
            /// Buffering mode.
            /// </summary>
            public byte		bBuffering;
            /// <summary>
            /// Type of the challenge Generation.
            /// </summary>
            public byte		bChallengeType;
            /// <summary>
            /// The challenge timeout.
            /// </summary>
            public ushort wChallange_Timeout;
            /// <summary>
            /// The unit of time.
            /// </summary>
            public ushort wChallange_Timeout_Unit;
        }
        /// <summary>
        /// this is initialization API
        /// </summary>
        /// <param name="pHalSamDataParams">param is a SAM HAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pPalSli15693DataParams">param is a PAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pCryptoDataParams">param is a Crypto layer reference that will be passed to the layer on top</param>
        /// <param name="pCryptoRngDataParams">param is a CryptoRND layer refernce that will be passed to layer on top</param>
        /// <param name="pKeyStoreDataParams">param is a KeyStore layer refernce that will be passed to layer on top</param>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalICode_SamAV3_NonX_Init(
            ref DataParams_t   m_pDataParams,
            UInt16				  wSizeOfDataParams,
            IntPtr				  pHalSamDataParams, 
            IntPtr				  pPalSli15693DataParams, 
            IntPtr                pCryptoDataParams, 
            IntPtr                pCryptoRngDataParams,
            IntPtr                pKeyStoreDataParams			
			);
        /// <summary>
        /// Same as the software Init but with a SAM HAL handle placed first. Each null layer object
        /// becomes a zero pointer, and the managed struct size is sent for the native layout check.
        /// </summary>
        public Status_t Init(
            BraviNor.Hal.SamAV3               pHalSamDataParams,
            BraviNor.palSli15693.Generic      pPalSli15693DataParams, 
            BraviNor. CryptoSym.Generic                pCryptoDataParams, 
            BraviNor.CryptoRng.Generic               pCryptoRngDataParams,
            BraviNor.KeyStore.Generic                pKeyStoreDataParams			
			)
        {
            // Argument order must match the native signature exactly: SAM HAL, PAL, crypto, RNG,
            // key store. Swapping two of these would still compile, because all are IntPtr.
            return (Status_t)phalICode_SamAV3_NonX_Init(
                ref 	m_DataParamsInt[0],
                (UInt16)Marshal.SizeOf(typeof (DataParams_t)),
                pHalSamDataParams== null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
                pPalSli15693DataParams== null ? IntPtr.Zero : pPalSli15693DataParams.m_pDataParams, 
                pCryptoDataParams == null ? IntPtr.Zero : pCryptoDataParams.m_pDataParams,
                pCryptoRngDataParams == null ? IntPtr.Zero : pCryptoRngDataParams.m_pDataParams, 
                pKeyStoreDataParams == null ? IntPtr.Zero : pKeyStoreDataParams.m_pDataParams);
        }
        /// <summary>
        /// Intializtion API with size specified.
        /// </summary>
        /// <param name="wDataParamSize">Size of the Data Param structure.</param>
        /// <param name="pHalSamDataParams">param is a SAM HAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pPalSli15693DataParams">param is a PAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pCryptoDataParams">param is a Crypto layer reference that will be passed to the layer on top</param>
        /// <param name="pCryptoRngDataParams">param is a CryptoRND layer refernce that will be passed to layer on top</param>
        /// <param name="pKeyStoreDataParams">param is a KeyStore layer refernce that will be passed to layer on top</param>
        public Status_t Init(
			Int32               wDataParamSize,
            BraviNor.Hal.SamAV3               pHalSamDataParams,
            BraviNor.palSli15693.Generic      pPalSli15693DataParams, 
            BraviNor. CryptoSym.Generic                pCryptoDataParams, 
            BraviNor.CryptoRng.Generic               pCryptoRngDataParams,
            BraviNor.KeyStore.Generic                pKeyStoreDataParams			
			)
        {
            // The caller-given size is cast to 16 bits, so values above 65535 wrap before reaching
            // the native size check.
            return (Status_t)phalICode_SamAV3_NonX_Init(
                ref 	m_DataParamsInt[0],
                (UInt16)wDataParamSize,
                pHalSamDataParams== null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
                pPalSli15693DataParams== null ? IntPtr.Zero : pPalSli15693DataParams.m_pDataParams, 
                pCryptoDataParams == null ? IntPtr.Zero : pCryptoDataParams.m_pDataParams,
                pCryptoRngDataParams == null ? IntPtr.Zero : pCryptoRngDataParams.m_pDataParams, 
                pKeyStoreDataParams == null ? IntPtr.Zero : pKeyStoreDataParams.m_pDataParams);
        }
        /// <summary>
        /// constructor of alICode Class. This constructor creates array of DataParams and pins in memory using GCHandle.
        /// </summary>
        public SamAV3_NonX()
        {
            // The array must exist before it is pinned and must not be replaced afterwards, or
            // native code would keep using the stale pinned copy.
            m_DataParamsInt = new DataParams_t[1];
            // Pinned so the address given to the native library during Init stays valid until the
            // finalizer frees the handle.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt,GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pin only when it is allocated; after this the native library must no longer
        /// use the struct address.
        /// </summary>
        ~SamAV3_NonX()
        {
            // Checking IsAllocated avoids freeing a handle that was never allocated or was already
            // released.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }
        /// <summary>
        /// DataParams is a member of alICode class. It is type of DataParams_t which is structure defined in alIcode class.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy of the native state; edits to it are lost unless assigned back
            // through the setter.
            get {return m_DataParamsInt[0]; }
            // Replaces every field, including the handles the native Init stored, so assign only a
            // value previously read from this property.
            set {m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// specifies the buffering mode.
        /// </summary>
        public override byte Buffering
        {
            set
            {
                unsafe
                {
                    // Edits the pinned element directly so the native library sees the buffering
                    // flag at once.
                    fixed (DataParams_t* pDataParamsIntN = &m_DataParamsInt[0])
                    {
                        pDataParamsIntN->bBuffering =(value);
                    }
                }
            }
            get
            {
                unsafe
                {
                    fixed (DataParams_t* pDataParamsIntN = &m_DataParamsInt[0])
                    {
                        // Reads the current flag from the pinned struct, reflecting any change
                        // made on the native side.
                        return (pDataParamsIntN->bBuffering);
                    }
                }
            }
        }
    }
}
