/*
 * Wraps the stub asymmetric-crypto component, whose native parameter block holds only an id. The
 * constructor pins a one-element array of that block in the inherited m_pDataParamsInt, and Init
 * has the native library fill it in.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoASym
{
    public class Stub : Generic
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct DataParams_t
        {
            public UInt16 wId;
        }

        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phCryptoASym_Stub_Init(
            ref DataParams_t pDataParams,
            UInt16 wSizeOfDataParams);

        public Status_t Init()
        {
            // The marshalled size of DataParams_t here is 2 bytes, since Pack = 1 leaves the
            // single 16-bit id unpadded.
            return (Status_t)phCryptoASym_Stub_Init(
                            ref m_DataParamsInt[0],
                            (UInt16)Marshal.SizeOf(typeof(DataParams_t)));
        }

        public Stub() :
            base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pin only if it is still held, so the array can be moved and collected.
        /// </summary>
        ~Stub()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// For debug purposes only.
        /// </summary>
        DataParams_t DataParams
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
    }
}
