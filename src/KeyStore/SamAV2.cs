/*
 * Wraps the native key store init for a SamAV2 HAL. The constructor pins a packed DataParams_t
 * block in a one-element array. Init passes that block, its marshalled size and the HAL's native
 * handle to the native init function. Unlike Sam and SamAV3, every block field and the DataParams
 * property are private and the HAL object is not kept, so outside code cannot read or change the
 * block. The finalizer frees the pin.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    public class SamAV2 : BraviNor.KeyStore.Generic
    {

        #region Vars
        /// <summary>
        /// Pack = 1 with no padding; with 8-byte pointers Marshal.SizeOf gives 2 + 8 + 2 + 1 + 1 +
        /// 3 + 11 = 28 bytes. No code in this class assigns these fields; Init hands the block to
        /// native code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
            private ushort wId;
            private IntPtr pHalDataParams;
            private DataParams_t.SetBuffer pSet;
            private byte bExtSet;
            private byte bChangeKeyPlain;
            private DataParams_t.DFAidBuffer pDFAid;
            private byte bDFKeyNo;
            private byte bKeyNoCEK;
            private byte bKeyVCEK;
            private byte bRefNoKUC;
            private byte bKeyNoCKUC;
            private byte bKeyVCKUC;
            private byte bKeyNoMfDivA;
            private byte bKeyVMfDivA;
            private byte bKeyNoMfDivB;
            private byte bKeyVMfDivB;
            private byte b2K3DESOption;
            
            /// <summary>
            /// Reserves 3 bytes inline, named only by FirstElement.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 3)]
            [UnsafeValueType]
            public struct DFAidBuffer
            {
                public byte FirstElement;
            }

            /// <summary>
            /// Reserves 2 bytes inline.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 2)]
            [UnsafeValueType]
            public struct SetBuffer
            {
                public byte FirstElement;
            }
        }
        /// <summary>
        /// OFFLINE_CRYPTO is set to 4, so 3 is skipped, and this set ends there.
        /// </summary>
        public enum KeyClass : byte
        {
            HOST,
            PICC,
            OFFLINE_CHANGE,
            OFFLINE_CRYPTO = 4
        }

        /// <summary>
        /// Int-based, with consecutive values from 0 ending at KEYV_MF_DIV_B as 28. Order differs
        /// from Sam.Config, so one name can carry different numbers; for example, KEEP_IV is 3 here
        /// and 1 in Sam.
        /// </summary>
        public enum Config
        {
            ALLOW_DUMP_SESSION_KEY,
            ALLOW_CRYPTO_SECRET_KEY,
            ALLOW_DUMP_SECRET_KEY,
            KEEP_IV,
            ENABLE_HIGH_SEC_LEVEL,
            ENABLE_HOST_AUTH,
            ENABLE_HOST_AUTH_AFTER_RESET,
            ENABLE_LOCK_UNLOCK,
            DISABLE_CHANGE_KEY_PICC,
            DISABLE_ENCRYPTION,
            DISABLE_DECRYPTION,
            DISABLE_VERIFY_MAC,
            DISABLE_GENERATE_MAC,
            MANDATE_KEY_DIVERSIFICATION,
            CHANGE_KEY_PLAIN,
            KEYCLASS,
            KEYNO_CEK,
            KEYV_CEK,
            KEYNO_CKUC,
            KEYV_CKUC,
            DISABLE_KEY_ENTRY,
            DF_AID,
            DF_KEY_NO,
            REF_NO_KUC,
            DES_KEY_OPTION,
            KEYNO_MF_DIV_A,
            KEYV_MF_DIV_A,
            KEYNO_MF_DIV_B,
            KEYV_MF_DIV_B
        }

        public enum DesKeyOption : byte
        {
            DESFIRE4,
            ISO_CRC16,
            ISO_CRC32
        }
        
        #endregion

        #region vars

        /// <summary>
        /// Set to 3 by the constructor and not changed afterwards.
        /// </summary>
        private ushort m_wNumKeyVersionPairs_Int;
        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }

        private DataParams_t[] m_DataParamsInt;

        #endregion
        #region DLLImports

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phKeyStore_SamAV2_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalDataParams);
        #endregion

        #region Functions
        /// <summary>
        /// Always sends the marshalled size (28 bytes with 8-byte pointers) and does not keep pHal.
        /// A null pHal throws NullReferenceException before the native call.
        /// </summary>
        public BraviNor.Status_t Init(BraviNor.Hal.SamAV2 pHal)
        {
            return (BraviNor.Status_t)phKeyStore_SamAV2_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }


        /// <summary>
        /// The getter returns a struct copy; the setter replaces the whole pinned element.
        /// </summary>
        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        /// <summary>
        /// Pins the one-element block so its address stays fixed until the finalizer runs.
        /// </summary>
        public SamAV2()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            m_wNumKeyVersionPairs_Int = 3;
        }

        #endregion
        /// <summary>
        /// IsAllocated keeps Free from running on a handle that is not allocated.
        /// </summary>
        ~SamAV2()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
    }
}
