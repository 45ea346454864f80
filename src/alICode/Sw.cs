using System;
using System.Runtime.InteropServices;

namespace BraviNor.alICode
{
    /// <summary>
    /// Implements the ICode Command set ad described in ISO15693
    /// </summary>
    public class Sw:alICode.Generic
    {
        /// <summary>
        /// Sizes the fixed challenge buffer in DataParams_t, so changing it changes the struct size
        /// that Init reports to the native library and must match the native layout.
        /// </summary>
        const byte CHALLENGE_LENGTH = 70;

        /// <summary>
        /// Single-element array so the struct lives on the heap and can be pinned as a whole;
        /// element 0 is the only instance and is what the native library keeps writing to.
        /// </summary>
        DataParams_t[] m_DataParamsInt;


        /// <summary>
        /// Private data of the software ICode component as used by the native library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack=1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Identifier of the component.
            /// </summary>
            public ushort wId;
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
        /// <param name="pPalSli15693DataParams">param is a PAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pCryptoDataParams">param is a Crypto layer reference that will be passed to the layer on top</param>
        /// <param name="pCryptoRngDataParams">param is a CryptoRND layer refernce that will be passed to layer on top</param>
        /// <param name="pKeyStoreDataParams">param is a KeyStore layer refernce that will be passed to layer on top</param>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalICode_Sw_Init(
            ref DataParams_t   m_pDataParams,
            UInt16				  wSizeOfDataParams,
            IntPtr				  pPalSli15693DataParams, 
            IntPtr                pCryptoDataParams, 
            IntPtr                pCryptoRngDataParams,
            IntPtr                pKeyStoreDataParams			
			);
        /// <summary>
        /// Reports the managed struct size so the native side can compare it against its own
        /// layout. A null layer object is passed as a zero pointer rather than throwing.
        /// </summary>
        public Status_t Init(
			BraviNor.palSli15693.Generic      pPalSli15693DataParams, 
            BraviNor. CryptoSym.Generic                pCryptoDataParams, 
            BraviNor.CryptoRng.Generic               pCryptoRngDataParams,
            BraviNor.KeyStore.Generic                pKeyStoreDataParams			
			)
        {
            // The pinned element is passed by reference, so the native library writes its state
            // straight into m_DataParamsInt[0] and keeps the lower-layer handles there.
            return (Status_t)phalICode_Sw_Init(
                ref 	m_DataParamsInt[0],
                (UInt16)Marshal.SizeOf(typeof (DataParams_t)),
                pPalSli15693DataParams== null ? IntPtr.Zero : pPalSli15693DataParams.m_pDataParams, 
                pCryptoDataParams == null ? IntPtr.Zero : pCryptoDataParams.m_pDataParams,
                pCryptoRngDataParams == null ? IntPtr.Zero : pCryptoRngDataParams.m_pDataParams, 
                pKeyStoreDataParams == null ? IntPtr.Zero : pKeyStoreDataParams.m_pDataParams);
        }
        /// <summary>
        /// Intializtion API with size specified.
        /// </summary>
        /// <param name="wDataParamSize">Size of the Data Param structure.</param>
        /// <param name="pPalSli15693DataParams">param is a PAL layer reference that will be passed to the layer on top.</param>
        /// <param name="pCryptoDataParams">param is a Crypto layer reference that will be passed to the layer on top</param>
        /// <param name="pCryptoRngDataParams">param is a CryptoRND layer refernce that will be passed to layer on top</param>
        /// <param name="pKeyStoreDataParams">param is a KeyStore layer refernce that will be passed to layer on top</param>
        public Status_t Init(
			Int32               wDataParamSize,
            BraviNor.palSli15693.Generic      pPalSli15693DataParams, 
            BraviNor. CryptoSym.Generic                pCryptoDataParams, 
            BraviNor.CryptoRng.Generic               pCryptoRngDataParams,
            BraviNor.KeyStore.Generic                pKeyStoreDataParams			
			)
        {
            // The caller's size is truncated to 16 bits, so a value above 65535 wraps; the native
            // side sees only the wrapped size.
            return (Status_t)phalICode_Sw_Init(
                ref 	m_DataParamsInt[0],
                (UInt16)wDataParamSize,
                pPalSli15693DataParams== null ? IntPtr.Zero : pPalSli15693DataParams.m_pDataParams, 
                pCryptoDataParams == null ? IntPtr.Zero : pCryptoDataParams.m_pDataParams,
                pCryptoRngDataParams == null ? IntPtr.Zero : pCryptoRngDataParams.m_pDataParams, 
                pKeyStoreDataParams == null ? IntPtr.Zero : pKeyStoreDataParams.m_pDataParams);
        }
        /// <summary>
        /// constructor of alICode Class. This constructor creates array of DataParams and pins in memory using GCHandle.
        /// </summary>
        public Sw()
        {
            // Must be created before pinning; replacing this array later would leave the native
            // library pointing at the old pinned copy.
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the struct at a fixed address for the object's lifetime, since the
            // native library may hold on to the address passed during Init.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt,GCHandleType.Pinned);
        }

        /// <summary>
        /// Unpins only if the handle is still allocated, so a handle that was never allocated or
        /// already freed is skipped.
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }
        /// <summary>
        /// DataParams is a member of alICode class. It is type of DataParams_t which is structure defined in alIcode class.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; changing fields on the returned value does not reach the native
            // state until it is assigned back.
            get {return m_DataParamsInt[0]; }
            // Overwrites the whole pinned struct, including the lower-layer handles set by Init.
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
                    // Writes the field in place in the pinned element, so the native library sees
                    // the new buffering flag without a full struct copy.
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
                        // Reads the live value, which the native library may have changed since
                        // the last set.
                        return (pDataParamsIntN->bBuffering);
                    }
                }
            }
        }
    }
}
