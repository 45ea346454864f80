using System;
using System.Runtime.InteropServices;

namespace BraviNor.alNtagXDna
{
    /// <summary>
    /// Software backend of the NTAG X DNA application layer. Its session data (application,
    /// session keys, transaction identifier, command counter) lives in a single pinned struct
    /// that the native library reads and writes in place.
    /// </summary>
    public class Sw : Generic
    {
        #region Constants
        private const byte AID_LENGTH = 3;
        private const byte SESSION_KEY_LENGTH = 32;
        private const byte TI_LENGTH = 4;
        #endregion

        /// <summary>
        /// One-element array pinned for the object's lifetime, as the native library keeps the
        /// struct's address between calls.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        #region Member Functions
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalNtagXDna_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams,
            IntPtr pPalMifareDataParams, IntPtr pKeyStoreDataParams, IntPtr pCryptoDataParamsASym, IntPtr pCryptoDataParamsEnc,
            IntPtr pCryptoDataParamsMac, IntPtr pCryptoRngDataParams, IntPtr pTMIDataParams, IntPtr pHalDataParams);

        /// <summary>
        /// Initialises the NTAG X DNA product. The host keys of the ECC (SIGMA-I) authentication
        /// are taken from the KeyStore and used through the CryptoASym component; EV2
        /// authentication and secure messaging use the two CryptoSym components.
        /// </summary>
        public Status_t Init(
            BraviNor.palMifare.Generic pPalMifare,
            BraviNor.KeyStore.Generic pKeyStore,
            BraviNor.CryptoASym.Generic pCryptoASym,
            BraviNor.CryptoSym.Generic pCryptoEnc,
            BraviNor.CryptoSym.Generic pCryptoMAC,
            BraviNor.CryptoRng.Generic pCryptoRng,
            TMIUtils pTMIUtils,
            BraviNor.Hal.Generic pHalparams
            )
        {
            // A null component is passed as IntPtr.Zero.
            return (Status_t)phalNtagXDna_Sw_Init(ref m_DataParamsInt[0],
                                                  (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                                                  (pPalMifare == null) ? IntPtr.Zero : pPalMifare.m_pDataParams,
                                                  (pKeyStore == null) ? IntPtr.Zero : pKeyStore.m_pDataParams,
                                                  (pCryptoASym == null) ? IntPtr.Zero : pCryptoASym.m_pDataParams,
                                                  (pCryptoEnc == null) ? IntPtr.Zero : pCryptoEnc.m_pDataParams,
                                                  (pCryptoMAC == null) ? IntPtr.Zero : pCryptoMAC.m_pDataParams,
                                                  (pCryptoRng == null) ? IntPtr.Zero : pCryptoRng.m_pDataParams,
                                                  (pTMIUtils == null) ? IntPtr.Zero : pTMIUtils.m_pDataParams,
                                                  (pHalparams == null) ? IntPtr.Zero : pHalparams.m_pDataParams);
        }
        #endregion

        #region Constructors
        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }
        #endregion

        #region Properties
        /// <summary>
        /// A struct, so get returns a snapshot. Set overwrites the whole block, including the
        /// pointers that Init stored.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// The currently selected application.
        /// </summary>
        public override byte[] Aid
        {
            get { unsafe { fixed (byte* p = m_DataParamsInt[0].pAid) return Read(p, AID_LENGTH); } }
            set { unsafe { fixed (byte* p = m_DataParamsInt[0].pAid) Write(p, AID_LENGTH, value); } }
        }

        /// <summary>
        /// The session encryption key; its length is that of the last key set or agreed.
        /// </summary>
        public override byte[] SesAuthENCKey
        {
            get { unsafe { fixed (byte* p = m_DataParamsInt[0].bSesAuthENCKey) return Read(p, m_DataParamsInt[0].bKeyLen); } }
            set { unsafe { fixed (byte* p = m_DataParamsInt[0].bSesAuthENCKey) m_DataParamsInt[0].bKeyLen = Write(p, SESSION_KEY_LENGTH, value); } }
        }

        /// <summary>
        /// The session MAC key; its length is that of the last key set or agreed.
        /// </summary>
        public override byte[] SesAuthMACKey
        {
            get { unsafe { fixed (byte* p = m_DataParamsInt[0].bSesAuthMACKey) return Read(p, m_DataParamsInt[0].bKeyLen); } }
            set { unsafe { fixed (byte* p = m_DataParamsInt[0].bSesAuthMACKey) m_DataParamsInt[0].bKeyLen = Write(p, SESSION_KEY_LENGTH, value); } }
        }

        /// <summary>
        /// The transaction identifier of the secure session.
        /// </summary>
        public override byte[] TI
        {
            get { unsafe { fixed (byte* p = m_DataParamsInt[0].bTi) return Read(p, TI_LENGTH); } }
            set { unsafe { fixed (byte* p = m_DataParamsInt[0].bTi) Write(p, TI_LENGTH, value); } }
        }

        /// <summary>
        /// The command counter of the secure session.
        /// </summary>
        public override ushort CmdCtr
        {
            get { return m_DataParamsInt[0].wCmdCtr; }
            set { m_DataParamsInt[0].wCmdCtr = value; }
        }

        /// <summary>
        /// Copies bLength bytes out of a fixed buffer of the pinned struct.
        /// </summary>
        private static unsafe byte[] Read(byte* pBuffer, int bLength)
        {
            byte[] aData = new byte[bLength];
            Marshal.Copy((IntPtr)pBuffer, aData, 0, bLength);
            return aData;
        }

        /// <summary>
        /// Copies a value into a fixed buffer of the pinned struct and clears the rest of it;
        /// a value longer than the buffer is an error. Returns the length written.
        /// </summary>
        private static unsafe byte Write(byte* pBuffer, int bSize, byte[] aValue)
        {
            int bLength = (aValue == null) ? 0 : aValue.Length;
            if (bLength > bSize)
            {
                throw new ArgumentException("The value is longer than its buffer of " + bSize + " bytes.");
            }
            for (int i = 0; i < bSize; i++)
            {
                pBuffer[i] = (i < bLength) ? aValue[i] : (byte)0;
            }
            return (byte)bLength;
        }
        #endregion

        /// <summary>
        /// This structure defines the data parameters of the software NTAG X DNA layer.
        /// Field order and types must mirror the native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pPalMifareDataParams;
            public IntPtr pKeyStoreDataParams;
            public IntPtr pCryptoDataParamsASym;
            public IntPtr pCryptoDataParamsEnc;
            public IntPtr pCryptoDataParamsMac;
            public IntPtr pCryptoRngDataParams;
            public IntPtr pTMIDataParams;
            public IntPtr pHalDataParams;
            public fixed byte pAid[AID_LENGTH];
            public fixed byte bSesAuthENCKey[SESSION_KEY_LENGTH];
            public fixed byte bSesAuthMACKey[SESSION_KEY_LENGTH];
            public byte bKeyLen;
            public fixed byte bTi[TI_LENGTH];
            public UInt16 wCmdCtr;
            public byte bAuthState;
            public byte bKeyNo;
            public UInt16 wAdditionalInfo;
        };
    }
}
