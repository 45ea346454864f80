using System;
using System.Runtime.InteropServices;

namespace BraviNor.CryptoSym
{
    public partial class Sw
    {
        #region PROPERTIES

        /// <summary>
        /// A copy of the key buffer of the pinned struct: the first
        /// PH_CRYPTOSYM_SW_KEY_BUFFER_SIZE bytes, which hold the loaded key.
        /// </summary>
        public override byte[] pKey
        {
            get
            {
                byte[] aKey = new byte[PH_CRYPTOSYM_SW_KEY_BUFFER_SIZE];
                unsafe
                {
                    fixed (byte* pBuffer = m_DataParamsInt[0].pKey)
                    {
                        Marshal.Copy((IntPtr)pBuffer, aKey, 0, aKey.Length);
                    }
                }
                return aKey;
            }
        }

        /// <summary>
        /// A copy of the IV buffer of the pinned struct.
        /// </summary>
        public override byte[] pIV
        {
            get
            {
                byte[] aIV = new byte[MAX_BLOCK_SIZE];
                unsafe
                {
                    fixed (byte* pBuffer = m_DataParamsInt[0].pIV)
                    {
                        Marshal.Copy((IntPtr)pBuffer, aIV, 0, aIV.Length);
                    }
                }
                return aIV;
            }
        }

        #endregion
    }
}
