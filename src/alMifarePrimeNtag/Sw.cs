using System;
using System.Runtime.InteropServices;
using BraviNor.KeyStore;
using BraviNor.palMifare;
using BraviNor.CryptoSym;
using BraviNor.CryptoRng;
using BraviNor.Hal;

namespace BraviNor.alMifarePrimeNtag
{
    /// <summary>
    /// Function class to implement only authentication for the application.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Sw : Generic
    {
        /// <summary>
        /// 3 Bytes of AID.
        /// </summary>
        private const byte AID_LENGTH             = 3;
        /// <summary>
        /// 16 Bytes of IV.
        /// </summary>
        private const byte IV_LENGTH              = 16;
        /// <summary>
        /// 24 Bytes of Session Key.
        /// </summary>
        private const byte SESSION_KEY_LENGTH     = 24;

        /// <summary>
        /// Data parameter sct structure to hold main Data.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// This function instantiates a phalMfprimeNtag_Sw_Init object to parent layer objects.
        /// </summary>
        /// <param name="m_pDataParams">Data structure</param>
        /// <param name="wSizeOfDataParams">Size</param>
        /// <param name="pPalMifareDataParams">Pali mifare layer data params object.</param>
        /// <param name="pKeyStoreDataParams">Key store data params object.</param>
        /// <param name="pCryptoDataParamsEnc">Encryption crypto data params object.</param>
        /// <param name="pCryptoDataParamsMac">MAC crypto data params object.</param>
        /// <param name="pCryptoRngDataParams">Random number generation crypto data params object. </param>
        /// <param name="pTMIDataParams">TMI data params object.</param>
        /// <param name="pHalDataParams">HAL layer data params object.</param>
        /// <returns>Status_t</returns>
        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfprimeNtag_Sw_Init")]
        unsafe private static extern ushort phalMfprimeNtag_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pPalMifareDataParams, IntPtr pKeyStoreDataParams, IntPtr pCryptoDataParamsEnc, IntPtr pCryptoDataParamsMac, IntPtr pCryptoRngDataParams, IntPtr pTMIDataParams, IntPtr pHalDataParams);

        /// <summary>
        /// This function instantiates a phalMfprimeNtag_Sw_Init object to parent layer objects.
        /// </summary>
        /// <param name="pPalMifare">Pali mifare data layer object.</param>
        /// <param name="pKeyStore">Key store data layer object.</param>
        /// <param name="pCryptoEnc">Encryption crypto data layer object.</param>
        /// <param name="pCryptoMAC">MAC crypto data layer object.</param>
        /// <param name="pCryptoRng">Random number generation crypto data layer object. </param>
        /// <param name="pTMIUtils">TMI data layer object.</param>
        /// <param name="pHalparams">HAL layer data params object.</param>
        public Status_t Init(palMifare.Generic pPalMifare, KeyStore.Generic pKeyStore, CryptoSym.Generic pCryptoEnc, CryptoSym.Generic pCryptoMAC, CryptoRng.Generic pCryptoRng, TMIUtils pTMIUtils, Hal.Generic pHalparams)
        {
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            return (Status_t)phalMfprimeNtag_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
                pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
                pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
                pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
                pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
                pTMIUtils  == null ? IntPtr.Zero : pTMIUtils.m_pDataParams,
                pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams);
        }

        /// <summary>
        /// Overload that lets the caller pass its own size instead of Marshal.SizeOf(DataParams_t),
        /// so the native routine is told exactly the byte count given here. A value that does not
        /// match the struct below makes the native side read or write a layout it does not expect.
        /// </summary>
        public Status_t Init(UInt16 wDataParamSize, palMifare.Generic pPalMifare, KeyStore.Generic pKeyStore, CryptoSym.Generic pCryptoEnc, CryptoSym.Generic pCryptoMAC, CryptoRng.Generic pCryptoRng, TMIUtils pTMIUtils, Hal.Generic pHalparams)
        {
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            return (Status_t)phalMfprimeNtag_Sw_Init(ref m_DataParamsInt[0], wDataParamSize,
                pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
                pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
                pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
                pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
                pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
                pTMIUtils == null ? IntPtr.Zero : pTMIUtils.m_pDataParams,
                pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams);
        }

        /// <summary>
        /// Data structure generation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Field order, widths and Pack = 1 must stay byte for byte in step with the native
            /// structure, because the array element is passed by ref and its size is sent along.
            /// Inserting, removing or reordering a field shifts every later offset.
            /// </summary>
            public UInt16 wId;
            /// <summary>
            /// With Pack = 1 this pointer sits right after the two-byte wId, at offset 2, with no
            /// padding, and IntPtr is 4 or 8 bytes depending on the process bitness, so the total
            /// size differs between 32-bit and 64-bit builds.
            /// </summary>
            public IntPtr pPalMifareDataParams;
            public IntPtr pKeyStoreDataParams;
            public IntPtr pCryptoDataParamsEnc;
            public IntPtr pCryptoRngDataParams;
            public IntPtr pCryptoMACDataParams;
            public IntPtr pHalDataParams;
            /// <summary>
            /// Each nested struct below is a fixed-size byte buffer: StructLayout Size reserves the
            /// whole length even though only one byte field is declared. Here that is
            /// SESSION_KEY_LENGTH, 24 bytes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = SESSION_KEY_LENGTH)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct SessionKeyBuffer
            {
                public byte FixedElementField;
            }
            /// <summary>
            /// Only the first byte of the buffer is reachable as a field. The rest is reached
            /// through a pointer to it, for example from inside a fixed block.
            /// </summary>
            public SessionKeyBuffer bSessionKey;
            public byte bKeyNo;
            /// <summary>
            /// Reserves IV_LENGTH, 16 bytes, for the IV.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = IV_LENGTH)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct IvBuffer
            {
                public byte FixedElementField;
            }
            public IvBuffer bIv;
            public byte bAuthMode;
            /// <summary>
            /// Reserves AID_LENGTH, 3 bytes, for the AID.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = AID_LENGTH)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct AidBuffer
            {
                public byte FixedElementField;
            }
            public AidBuffer pAid;
            public byte bCryptoMethod;
            public byte bWrappedMode;
            public UInt16 wCrc;
            public UInt32 dwCrc;
            public UInt16 wAdditionalInfo;
            public UInt32 dwPayLoadLen;
            public UInt16 wCmdCtr;
            /// <summary>
            /// Holds 4 bytes, set by a literal size rather than a named constant.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 4)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct TIBuffer
            {
                public byte FixedElementField;
            }
            public TIBuffer bTI;
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct SesAuthMACKeyBuffer
            {
                public byte FixedElementField;
            }
            public SesAuthMACKeyBuffer bSesAuthMACKey;
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct KeySessionAuthMasterBuffer
            {
                public byte FixedElementField;
            }
            public KeySessionAuthMasterBuffer bKeySessionAuthMaster;
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct UnprocByteBuffer
            {
                public byte FixedElementField;
            }
            public UnprocByteBuffer pUnprocByteBuff;
            public byte bNoUnprocBytes;
            [StructLayout(LayoutKind.Sequential, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct LastBlockBuffer
            {
                public byte FixedElementField;
            }
            public LastBlockBuffer bLastBlockBuffer;
            public byte bLastBlockIndex;
            public IntPtr pTMIDataParams;
            public byte bShortLenApdu;
            public byte bSdmOptionVal;
        }
        /// <summary>
        /// Data parameter.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy of the struct, so changing a field on the returned value leaves the
            // pinned element untouched. To write state back, assign the whole struct through the
            // setter.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        /// <summary>
        /// Get Command counter.
        /// </summary>
        public unsafe UInt16 wCmdCtr
        {
            // Reads straight from the pinned element, so the value is whatever the native layer
            // last wrote there.
            get
            {
                // The array is already pinned by the handle taken in the constructor, so fixed
                // adds no further pinning here; it only yields a typed pointer to element 0.
                fixed (DataParams_t* ptr = &m_DataParamsInt[0])
                {
                    return ptr->wCmdCtr;
                }
            }
            set
            {
                // Writes in place, so the native layer sees the new counter on its next call
                // without a struct copy.
                fixed (DataParams_t* ptr = &m_DataParamsInt[0])
                {
                    ptr->wCmdCtr = value;
                }
            }
        }
        /// <summary>
        /// Initialize Sw data parameter.
        /// </summary>
        public Sw()
        {
            // Always exactly one element. Init and every accessor use index 0, and the array form
            // is what lets it be pinned as one block.
            m_DataParamsInt      = new DataParams_t[1];
            // The pinned handle keeps the element at a fixed address for the lifetime of the
            // object, so pointers handed to native code stay valid between calls.
            m_pDataParamsInt     = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// To free IntPointer.
        /// </summary>
        ~Sw()
        {
            // The finalizer may run with the handle never allocated or already freed; the check
            // avoids freeing it twice.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
    }
}
