/*
 * Keeps a single DataParams_t in a one-element array pinned by a GCHandle, so its address stays
 * fixed for the native library across calls. The constructor pins the array, and Init asks the
 * native side to fill it from a HAL and an optional key store. m_pDataParams hands that address to
 * the Generic methods, and the finalizer releases the pin.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.alP40CmdPriv
{
    public class Sw : Generic
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public IntPtr pHalDataParams;
            public IntPtr pKeyStoreDataParams;
        }

        private DataParams_t[] m_DataParamsInt;
        private GCHandle m_pDataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalP40CmdPriv_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHal, IntPtr pKeyStoreDataParams);

        public Status_t Init(Hal.Generic pHal, KeyStore.Generic pKeyStore)
        {
            ref DataParams_t pDataIn = ref m_DataParamsInt[0];
            // A null key store is passed as a zero pointer, while the HAL's own parameter pointer
            // is always passed.
            return (Status_t)phalP40CmdPriv_Sw_Init(ref pDataIn, (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams, (pKeyStore == null) ? System.IntPtr.Zero : pKeyStore.m_pDataParams);
        }

        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }

        /// <summary>
        /// Get returns a copy of the struct; set overwrites the pinned element in place, so its
        /// address does not change.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return (m_DataParamsInt[0]); }
            set { m_DataParamsInt[0] = value; }
        }

        public override IntPtr m_pDataParams
        {
            get { return (m_pDataParamsInt.AddrOfPinnedObject()); }
        }
    }
}
