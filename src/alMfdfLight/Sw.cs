/*
 * Binds a native init function that receives handles for palMifare, a key store, two CryptoSym
 * instances, a CryptoRng, TMIUtils and a HAL, and keeps its parameter block in a pinned
 * one-element DataParams_t array. Init passes element 0 by ref, so the session and buffer fields
 * declared in the struct live in managed memory that native code writes to. Unlike the SamAV3
 * wrappers, Init keeps no managed reference to the objects it is given. wCmdCtr and AuthMode give
 * direct access to two fields of the stored element, and the rest is reachable only through
 * DataParams. The constructor pins the array, and the finalizer releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace alMfdfLight
    {
        /// <summary>
        /// AutoDual makes the runtime generate a dual class interface, so the public members are
        /// exposed to COM clients.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class Sw : Generic
        {
            #region Constants
            /// <summary>
            /// These lengths size fixed buffers in DataParams_t, so changing any of them changes
            /// the struct's size and every later field offset.
            /// </summary>
            private const byte AID_LENGTH = 3;
            private const byte IV_LENGTH = 16;
            private const byte SESSION_KEY_LENGTH = 24;
            #endregion

            #region Member Functions
            /// <summary>
            /// The struct is blittable, so native code writes directly into m_DataParamsInt[0]
            /// through the ref.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern UInt16 phalMfdfLight_Sw_Init(ref
                Sw.DataParams_t m_pDataParams,
                /** [in] Size of this data parameter */
                UInt16 wSizeOfDataParams,

                /** [in] #palMifare_t instance to be used. */
                IntPtr pPalMifareDataParams,

                /** [in] #KeyStore_t instance to be used. */
                IntPtr pKeyStoreDataParams,

                /** [in] #CryptoSym_t instance to be used. */
                IntPtr pCryptoDataParamsEnc,

                /** [in] #CryptoSym_t instance to be used. */
                IntPtr pCryptoMACDataParams,

                /** [in] #CryptoRng_t instance to be used. */
                IntPtr pCryptoRngDataParams,

                //Pointer to TMI utils
                IntPtr pTMIDataParams,

                /** [in] Hal layer instance to be used. */
                IntPtr pHalDataParams
                );
            /// <summary>
            ///Initialize the Mifare DF product. \n
            ///Along with the DataParams structure, following DataParams structures used: \n
            ///\li palMifare
            ///\li KeyStore
            ///\li CryptoRnd
            ///\li CryptoSym
            ///\li CryptoMAC
            ///\li TMI
            ///\li Hal
            /// </summary>
            public Status_t Init(
                BraviNor.palMifare.Generic pPalMifare,
                BraviNor.KeyStore.Generic pKeyStore,
                BraviNor.CryptoSym.Generic pCryptoEnc,
                BraviNor.CryptoSym.Generic pCryptoMAC,
                BraviNor.CryptoRng.Generic pCryptoRng,
                TMIUtils pTMIUtils,
                BraviNor.Hal.Generic pHalparams
                )
            {
                // The size comes from Marshal.SizeOf. The non-pointer fields add up to 134 bytes
                // with Pack = 1, and there are seven pointers, giving 162 bytes in a 32-bit
                // process and 190 in a 64-bit one. A null argument becomes IntPtr.Zero, and no
                // reference to any argument is kept after the call.
                ref Sw.DataParams_t b = ref m_DataParamsInt[0];
                return (Status_t)phalMfdfLight_Sw_Init(ref b,
                                                       (UInt16)Marshal.SizeOf(typeof(Sw.DataParams_t)),
                                                       (pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams),
                                                       (pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams),
                                                       (pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams),
                                                       (pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams),
                                                       (pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams),
                                                       (pTMIUtils == null ? IntPtr.Zero : pTMIUtils.m_pDataParams),
                                                       (pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams));
            }
            /// <summary>
            /// This overload uses the caller's wDataParamSize in place of Marshal.SizeOf, without
            /// checking it, and is otherwise identical.
            /// </summary>
            public Status_t Init(
                UInt16 wDataParamSize,
                BraviNor.palMifare.Generic pPalMifare,
                BraviNor.KeyStore.Generic pKeyStore,
                BraviNor.CryptoSym.Generic pCryptoEnc,
                BraviNor.CryptoSym.Generic pCryptoMAC,
                BraviNor.CryptoRng.Generic pCryptoRng,
                TMIUtils pTMIUtils,
                BraviNor.Hal.Generic pHalparams
                )
            {
                ref Sw.DataParams_t b = ref m_DataParamsInt[0];
                return (Status_t)phalMfdfLight_Sw_Init(ref b,
                                                       wDataParamSize,
                                                       (pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams),
                                                       (pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams),
                                                       (pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams),
                                                       (pCryptoMAC == null ? IntPtr.Zero : pCryptoMAC.m_pDataParams),
                                                       (pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams),
                                                       (pTMIUtils == null ? IntPtr.Zero : pTMIUtils.m_pDataParams),
                                                       (pHalparams == null ? IntPtr.Zero : pHalparams.m_pDataParams));
            }
            #endregion
            #region Constructors
            /// <summary>
            /// The single element is pinned, so its address stays fixed while the object lives.
            /// </summary>
            public Sw()
            {
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// The pin is freed only when it is allocated, which also covers a constructor that
            /// stopped before Alloc.
            /// </summary>
            ~Sw()
            {
                if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
            }
            #endregion
            #region Properties
            /// <summary>
            /// The getter returns a copy that does not update the stored element. The setter
            /// replaces all fields, including session buffers and handle pointers.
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
            /// wCmdCtr reads and writes the field in place in element 0.
            /// </summary>
            public UInt16 wCmdCtr
            {
                get
                {
                    unsafe
                    {
                        // The fixed statement pins element 0 again for the scope (it is already
                        // pinned by the GCHandle) and gives a pointer to the stored struct, not to
                        // a copy.
                        fixed (DataParams_t* ptr = &(m_DataParamsInt[0]))
                        {
                            return ptr->wCmdCtr;
                        }
                    }
                }
                set
                {
                    unsafe
                    {
                        fixed (DataParams_t* ptr = &(m_DataParamsInt[0]))
                        {
                            ptr->wCmdCtr = value;
                        }
                    }
                }
            }
            /// <summary>
            /// Uses the same in-place pointer access as wCmdCtr.
            /// </summary>
            public Byte AuthMode
            {
                get
                {
                    unsafe
                    {
                        fixed (DataParams_t* ptr = &(m_DataParamsInt[0]))
                        {
                            return ptr->bAuthMode;
                        }
                    }
                }
                set
                {
                    unsafe
                    {
                        fixed (DataParams_t* ptr = &(m_DataParamsInt[0]))
                        {
                            ptr->bAuthMode = value;
                        }
                    }
                }
            }
            #endregion
            /// <summary>
            /// This structure defines data parameters for Mifare DF.
            /// </summary>
            /// <remarks>This structure size can vary from platform to platform.Always use on device 
            /// size of this structure for memory allocation</remarks> 
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public unsafe struct DataParams_t
            {
                /// <summary>
                /// With Pack = 1 there is no padding, so each field's offset is the sum of the
                /// sizes before it; adding, removing or resizing a field shifts every later offset.
                /// </summary>
                public UInt16 wId;
                public IntPtr pPalMifareDataParams;
                public IntPtr pKeyStoreDataParams;
                public IntPtr pCryptoDataParamsEnc;
                /// <summary>
                /// Here the Rng pointer comes before the MAC pointer, while Init passes the MAC
                /// argument first; the field order and the argument order are independent.
                /// </summary>
                public IntPtr pCryptoRngDataParams;
                public IntPtr pCryptoMACDataParams;
                public IntPtr pHalDataParams;
                /// <summary>
                /// Sized by SESSION_KEY_LENGTH (24 bytes).
                /// </summary>
                public fixed byte bSessionKey[SESSION_KEY_LENGTH];
                public Byte bKeyNo;
                /// <summary>
                /// Sized by IV_LENGTH (16 bytes).
                /// </summary>
                public fixed byte bIv[IV_LENGTH];
                public Byte bAuthMode;
                /// <summary>
                /// Sized by AID_LENGTH (3 bytes).
                /// </summary>
                public fixed byte pAid[AID_LENGTH];
                public Byte bCryptoMethod;
                public Byte bWrappedMode;
                public UInt16 wCrc;
                public UInt32 dwCrc;
                public UInt16 wAdditionalInfo;
                public UInt32 dwPayLoadLen;
                public UInt16 wCmdCtr;
                public fixed byte bTI[4];
                public fixed byte bSesAuthMACKey[16];
                public fixed byte bKeySessionAuthMaster[16];
                public fixed byte pUnprocByteBuff[16];
                public Byte bNoUnprocBytes;
                public fixed byte bLastBlockBuffer[16];
                public Byte bLastBlockIndex;
                /// <summary>
                /// This pointer sits apart from the other six. Its offset is the 133 non-pointer
                /// bytes before it plus six pointers: 157 in a 32-bit process and 181 in a 64-bit
                /// one, an unaligned position that Pack = 1 permits.
                /// </summary>
                public IntPtr pTMIDataParams;
                /// <summary>
                /// This last byte brings the non-pointer total to 134.
                /// </summary>
                public byte bShortLenApdu;
            };

            #region Member Variables
            /// <summary>
            /// This is a one-element array so that it can be pinned with GCHandle and element 0
            /// passed by ref.
            /// </summary>
            private DataParams_t[] m_DataParamsInt;
            #endregion
        }
    }
}
