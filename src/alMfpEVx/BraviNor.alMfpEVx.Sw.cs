using System.Runtime.InteropServices;
using System;
using System.Runtime.CompilerServices;
using BraviNor.Hal;
using BraviNor.alVca;
using BraviNor.CryptoRng;
using BraviNor.CryptoSym;
using BraviNor.KeyStore;
using BraviNor.palMifare;

namespace BraviNor.alMfpEVx
{
    /// <summary>    
    /// Software Implementation of <see cref = "MfpEVx" /> Application Layer.
    /// </summary>
    public class Sw : Generic
    {
        /// <summary>
        /// Pack = 1 with sequential layout makes the managed struct byte-for-byte the same as the
        /// native one, so fields must not be reordered, retyped or resized without the native side
        /// changing too. The size passed to Init comes from this layout, so a mismatch shows up
        /// there.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// a unique value needed by the business layer
            /// </summary>
            public UInt16     wId;

            /// <summary>
            /// Pointer to a palMifare data-port
            /// </summary>
            public IntPtr       pPalMifareDataParams;

            /// <summary>
            /// Pointer to a keystore data-port
            /// </summary>
            public IntPtr       pKeyStoreDataParams;

            /// <summary>
            /// Pointer to Symmetric Crypto data-port for encryption
            /// </summary>
            public IntPtr       pCryptoDataParamsEnc;

            /// <summary>
            /// Pointer to Symmetric Crypto data-port for MAC calculation
            /// </summary>
            public IntPtr       pCryptoDataParamsMac;

            /// <summary>
            /// Pointer to Symmetric Crypto data-port for Rng
            /// </summary>
            public IntPtr       pCryptoRngDataParams;

            /// <summary>
            /// Pointer to Symmetric Crypto data-port for Diversification
            /// </summary>
            public IntPtr       pCryptoDiversifyDataParams;

            /// <summary>
            /// Pointer to the TransactionMIfare Utils to generate TMI data
            /// </summary>
            public IntPtr       pTMIDataParams;

            /// <summary>
            /// Pointer to VCA ports
            /// </summary>
            public IntPtr       pVCADataParams;

            /// <summary>
            /// Read counter value.
            /// </summary>
            public  UInt16     wRCtr;

            /// <summary>
            /// Write counter value.
            /// </summary>
            public  UInt16     wWCtr;

            /// <summary>
            /// if wrapped mode is TRUE, no padding for LC, LE, TI
            /// and CommandCounter are done.
            /// </summary>
            public byte         bWrappedMode;

            /// <summary>
            /// Is extended Apdu present
            /// </summary>
            public byte         bExtendedLenApdu;

            /// <summary>
            /// TransactionIdentifier
            /// </summary>
            public fixed byte   bTi[4];

            /// <summary>
            /// Number of read mac bytes unprocessed
            /// </summary>
            public byte         bNumUnprocessedReadMacBytes;

            /// <summary>
            /// Unprocessed read mac buffer
            /// </summary>
            public fixed byte   bUnprocessedReadMacBuffer[16];

            /// <summary>
            /// Last Intermediate CMAC value
            /// </summary>
            public fixed byte   bIntermediateMac[16];

            /// <summary>
            /// First read indicator
            /// </summary>
            public byte         bFirstRead;

            /// <summary>
            /// Initialization vector
            /// </summary>
            public fixed byte   bIv[16];

            /// <summary>
            /// Session autheification Encryption key
            /// </summary>
            public fixed byte   bSesAuthENCKey[16];

            /// <summary>
            /// Session autheification MAC key
            /// </summary>
            public fixed byte   bSesAuthMACKey[16];

            /// <summary>
            /// Stores the Authenticate mode
            /// </summary>
            public byte         bAuthMode;

            /// <summary>
            /// Stores the SM mode mode ,used for chaining commands
            /// </summary>
            public byte         bSMMode;
        } //DataParams_t

        /// <summary>
        /// Held as a one-element array instead of a plain struct so the whole array object can be
        /// pinned. The native library keeps writing session state into element zero after Init
        /// returns.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// The native function fills the struct in place through the ref and returns a 16-bit
        /// status. The managed signature must match the exported one argument for argument and in
        /// order.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phalMfpEVx_Sw_Init(ref DataParams_t m_pDataParams,
            UInt16 wSizeOfDataParams, IntPtr pPalMifare,
            IntPtr pKeyStore, IntPtr pCryptoEnc, IntPtr pCryptoMac,
            IntPtr pCryptoRngDataParams, IntPtr pCryptoDiversifyDataParams,
            IntPtr pTMIDataParams, IntPtr pVCADataParams);

        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="pPalMifare">pointer to a palMifare component data-port</param>
        /// <param name="pKeyStore">Pointer to a keystore data-port</param>
        /// <param name="pCryptoEnc">pointer to symmetric crypto component data-port for Encryption</param>
        /// <param name="pCryptoMac">pointer to symmetric crypto component data-port for MAC calculation</param>
        /// <param name="pCryptoRng">pointer to symmetric crypto component data-port for Rng</param>
        /// <param name="pCryptoDiversify">Pointer to Symmetric Crypto data-port for Diversification</param>
        /// <param name="pTMIUtils">pointer to the transaction MIfare utils</param>
        /// <param name="pAlVcaParams">pointer to VCA component data-port</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(palMifare.Generic pPalMifare,
               KeyStore.Generic pKeyStore,
              CryptoSym.Generic pCryptoEnc,
              CryptoSym.Generic pCryptoMac, CryptoRng.Generic pCryptoRng, CryptoSym.Generic pCryptoDiversify,
              TMIUtils pTMIUtils,
              alVca.Generic pAlVcaParams
            )
        {
            // Element zero of the pinned array is passed by ref, so the native side gets the same
            // address it will keep using. A null component becomes IntPtr.Zero, and the native
            // library decides which missing ports it rejects.
            return (Status_t)phalMfpEVx_Sw_Init(ref m_DataParamsInt[0],
              (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
              pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
                pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
                pCryptoMac == null ? IntPtr.Zero : pCryptoMac.m_pDataParams,
                pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
                pCryptoDiversify == null ? IntPtr.Zero : pCryptoDiversify.m_pDataParams,
                pTMIUtils == null ? IntPtr.Zero : pTMIUtils.m_pDataParams,
                pAlVcaParams == null ? IntPtr.Zero : pAlVcaParams.m_pDataParams
                );
        }

        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="wDataParamSize">Size of the passed DataParams instance</param>
        /// <param name="pPalMifare">pointer to a palMifare component data-port</param>
        /// <param name="pKeyStore">Pointer to a keystore data-port</param>
        /// <param name="pCryptoEnc">pointer to symmetric crypto component data-port for Encryption</param>
        /// <param name="pCryptoMac">pointer to symmetric crypto component data-port for MAC calculation</param>
        /// <param name="pCryptoRng">pointer to symmetric crypto component data-port for Rng</param>
        /// <param name="pCryptoDiversify">Pointer to Symmetric Crypto data-port for Diversification</param>
        /// <param name="pTMIUtils">pointer to the transaction MIfare utils</param>
        /// <param name="pAlVcaParams">pointer to VCA component data-port</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(int wDataParamSize, palMifare.Generic pPalMifare,
               KeyStore.Generic pKeyStore,
              CryptoSym.Generic pCryptoEnc,
              CryptoSym.Generic pCryptoMac, CryptoRng.Generic pCryptoRng, CryptoSym.Generic pCryptoDiversify,
              TMIUtils pTMIUtils,
              alVca.Generic pAlVcaParams
            )
        {
            // The caller-given size is cut to 16 bits without a check. A value above 65535 wraps,
            // for example 65540 becomes 4. Passing a size other than the real struct size lets the
            // native size check report invalid data params.
            return (Status_t)phalMfpEVx_Sw_Init(ref m_DataParamsInt[0],
              (UInt16)wDataParamSize,
                pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams,
              pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams,
                pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
                pCryptoMac == null ? IntPtr.Zero : pCryptoMac.m_pDataParams,
                pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams,
                pCryptoDiversify == null ? IntPtr.Zero : pCryptoDiversify.m_pDataParams,
                pTMIUtils == null ? IntPtr.Zero : pTMIUtils.m_pDataParams,
                pAlVcaParams == null ? IntPtr.Zero : pAlVcaParams.m_pDataParams
                );
        }

        /// <summary>
        /// Allocates and pins the DataParams structure.
        /// </summary>
        public Sw()
        {
            // Exactly one element is allocated. Every Init call and the DataParams property use
            // index zero only.
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the garbage collector from moving the array, because native code holds
            // pointers into it between calls. The handle lives in m_pDataParamsInt, which is
            // declared on the base class.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pinned DataParams structure.
        /// </summary>
        ~Sw()
        {
            // The check keeps a second Free, or a Free on a handle never allocated, from throwing
            // inside the finalizer.
            if (m_pDataParamsInt.IsAllocated)
            {
                // Once freed, the array can move or be collected, so no native call may use this
                // state after finalization.
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// Setter and Getter for the DataParams structure
        /// </summary>
        public DataParams_t DataParams
        {
            // The getter returns a copy of the struct. Changing the returned value does not touch
            // the pinned state.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                // The setter overwrites the whole pinned struct, including session keys, counters
                // and pointers the native side set during Init.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
