using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMful
{
    /// <summary>
    /// Software backend of the MIFARE Ultralight / NTAG application layer: the commands of
    /// Generic run over palMifare, with keys from the KeyStore and the crypto done by
    /// CryptoSym and CryptoRng.
    /// </summary>
    public class Sw : Generic
    {
        /// <summary>
        /// A one-element array is used so GCHandle can pin it and hand out a stable address for the
        /// struct.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMful_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pPalMifare, IntPtr pKeyStore, IntPtr pCryptoSym, IntPtr pCryptoRngDataParams);

        /** 
        * 
        * \param[in] pPalMifare Pointer to the palMifare component
        * \param[in] pKeyStore Pointer to the keystore component
        * \param[in] pCryptoSym Pointer to the symmetric crypto component
        * \param[in] pCryptoRng Pointer to the random number generator
        * 
        * \return Status code
        */
        public Status_t Init(BraviNor.palMifare.Generic pPalMifare, BraviNor.KeyStore.Generic pKeyStore, BraviNor.CryptoSym.Generic pCryptoSym, BraviNor.CryptoRng.Generic pCryptoRng)
        {
            // Components left null are passed as IntPtr.Zero.
            return (Status_t)phalMful_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams, pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams, pCryptoSym == null ? IntPtr.Zero : pCryptoSym.m_pDataParams, pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams);
        }

        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the struct at a fixed address, because the native library holds on to
            // it between calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Field order, sizes and Pack = 1 must match the native struct exactly, because the native
        /// side reads it by offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public IntPtr pPalMifareDataParams;
            public IntPtr pKeyStoreDataParams;
            public IntPtr pCryptoDataParams;
            public IntPtr pCryptoRngDataParams;
            public fixed byte bSessionKey[16];      /**< Session key of the last authentication */
            public byte bAuthMode;                  /**< Authentication state */
            public byte bCMACReq;                   /**< Whether commands are CMAC protected */
            public ushort wCmdCtr;                  /**< Command counter of the secure session */
        }
    }
}
