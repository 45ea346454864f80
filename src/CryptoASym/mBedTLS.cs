using BraviNor.Hal;
using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoASym
{
    /// <summary>
    /// Component to do software cryptography with mBed TLS Library
    /// </summary>
    public class mBedTLS : Generic
    {
        /// <summary>
        /// Field order and Pack = 1 must match the native struct byte for byte, since the native
        /// library reads and writes it through the pinned array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pKeyStoreDataParams;      /**< \internal Pointer to Key Store DataParams */
            public IntPtr pCtx;                  /**< \internal Pointer to save mBed TLS ECC Curve context */
            public UInt16 wKeyType;                 /**< \internal Proprietary Key type shall differ from standard Algo types */
            public byte bCurveID;                  /**< \internal Proprietary Curve type shall defer from standard ECC Curves supported*/
            public byte bHashAlgo;                 /**< \internal Hash Algorithm type*/
            public Int32 dwErrorCode;               /**< \internal Holds a propietary mBed TLS error code like invalid signatures etc */
            public IntPtr pBuffer;                  /**< \internal Pointer to internal buffer */
            public UInt16 wBufferSize;              /**< \internal Size of internal buffer */
        }

        /// <summary>
        /// Default size in bytes of the working buffer handed to the native library; it must fit in
        /// a UInt16, so at most 65535.
        /// </summary>
        public const int INTERNAL_BUFFER_SIZE = 512;
        private byte[] m_Buffer;
        private GCHandle m_pBuffer;

        /// <summary>
        /// Held as a one-element array so the base handle can pin it and pass its address to the
        /// native library.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCryptoASym_mBedTLS_Init(
            ref DataParams_t pDataParams,
            UInt16 wSizeOfDataParams,
            IntPtr pKeyStoreDataParams,
            IntPtr pBuffer,
            UInt16 wBufferSize);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCryptoASym_mBedTLS_DeInit(
            ref DataParams_t pDataParams);

        /// <summary>
        /// Pass the Key store to set the buffer
        /// </summary>
        /// <param name="oKeyStore">Key store object</param>
        /// <returns>Status code</returns>
        public Status_t Init(KeyStore.Generic oKeyStore, int dwInternalBufSize = INTERNAL_BUFFER_SIZE)
        {
            // Re-initialising releases the previous pin first, so each call leaves exactly one
            // pinned buffer alive.
            if (m_pBuffer.IsAllocated)
                m_pBuffer.Free();

            // Sizes above 65535 are truncated by the UInt16 cast below, so native code would see a
            // smaller buffer than this one.
            m_Buffer = new byte[dwInternalBufSize];
            // The buffer stays pinned until the next Init or the finalizer, because native code
            // keeps its address between calls.
            m_pBuffer = GCHandle.Alloc(m_Buffer, GCHandleType.Pinned);

            // A null key store is passed as a zero pointer rather than rejected.
            return (Status_t)phCryptoASym_mBedTLS_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                            (null != oKeyStore) ? oKeyStore.m_pDataParams : IntPtr.Zero,
                            m_pBuffer.AddrOfPinnedObject(),
                            (UInt16)dwInternalBufSize);
        }

        /// <summary>
        /// Pass the Key store to set the buffer
        /// </summary>
        /// <param name="wDataParamSize">Size of the data params structure</param>
        /// <param name="oKeyStore">Key store object</param>
        /// <param name="dwInternalBufSize">Size of the internal buffer</param>
        /// <returns>Status code</returns>
        public Status_t Init(UInt16 wDataParamSize, KeyStore.Generic oKeyStore, int dwInternalBufSize = INTERNAL_BUFFER_SIZE)
        {
            if (m_pBuffer.IsAllocated)
                m_pBuffer.Free();

            m_Buffer = new byte[dwInternalBufSize];
            m_pBuffer = GCHandle.Alloc(m_Buffer, GCHandleType.Pinned);

            return (Status_t)phCryptoASym_mBedTLS_Init(
                            ref m_DataParamsInt[0],
                            wDataParamSize,
                            (null != oKeyStore) ? oKeyStore.m_pDataParams : IntPtr.Zero,
                            m_pBuffer.AddrOfPinnedObject(),
                            (UInt16)dwInternalBufSize);
        }

        /// <summary>
        /// The pinned buffer is not released here; it stays allocated until the next Init or
        /// finalization.
        /// </summary>
        public Status_t DeInit()
        {
            return (Status_t)phCryptoASym_mBedTLS_DeInit(
                            ref m_DataParamsInt[0]);
        }

        public mBedTLS() :
            base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pins only; the native context is not deinitialised here, so DeInit must be
        /// called beforehand.
        /// </summary>
        ~mBedTLS()
        {
            if (m_pBuffer.IsAllocated)
                m_pBuffer.Free();
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }

        /// <summary>
        /// For debug purposes only.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; changing the copy does not reach the native side.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                // Overwrites the whole struct that native code uses, including its pointers.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
