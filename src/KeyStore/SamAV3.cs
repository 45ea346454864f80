/*
 * Wraps the native key store init for a SamAV3 HAL and exposes its settings. The constructor pins
 * a one-element array holding a packed DataParams_t block. Init stores the HAL object and passes
 * the block by ref, with a size and the HAL's native handle. The public properties read and write
 * single fields of that pinned element in place. Compared with Sam, the block adds four MfDiv key
 * number and version bytes before b2K3DESOption, and Config gains matching members, which moves
 * ENABLE_LRP to a higher value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    public class SamAV3 : BraviNor.KeyStore.Generic
    {
        #region Vars
        /// <summary>
        /// Pack = 1 keeps fields contiguous. With 8-byte pointers Marshal.SizeOf gives 2 + 8 + 2 +
        /// 2 + 3 + 14 = 31 bytes, and 27 with 4-byte pointers. Any field change shifts later
        /// offsets and the size the one-argument Init sends.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalDataParams;
            public DataParams_t.SetBuffer aSet;
            public DataParams_t.ExtSetBuffer aExtSet;
            public DataParams_t.DFAidBuffer aDFAid;
            public byte bDFKeyNo;
            public byte bKeyNoCEK;
            public byte bKeyVCEK;
            public byte bRefNoKUC;
            public byte bKeyNoAEK;
            public byte bKeyVAEK;
            public byte bKeyNoCKUC;
            public byte bKeyVCKUC;
            public byte bKeyNoMfDivA;
            public byte bKeyVMfDivA;
            public byte bKeyNoMfDivB;
            public byte bKeyVMfDivB;
            public byte b2K3DESOption;
            public byte bIsLRPKey;

            /// <summary>
            /// Fixed 3-byte inline array; bytes after FirstElement are reached by offset.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 3)]
            [UnsafeValueType]
            public struct DFAidBuffer
            {
                public byte FirstElement;
            }

            /// <summary>
            /// Reserves 2 bytes inline, same pattern.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 2)]
            [UnsafeValueType]
            public struct ExtSetBuffer
            {
                public byte FirstElement;
            }

            /// <summary>
            /// Reserves 2 bytes inline, same pattern as ExtSetBuffer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 2)]
            [UnsafeValueType]
            public struct SetBuffer
            {
                public byte FirstElement;
            }
        }

        /// <summary>
        /// Byte values 0, 1, 2, then 4, 5, 6: OFFLINE_CRYPTO is set to 4, so 3 is skipped.
        /// </summary>
        public enum KeyClass : byte
        {
            HOST,
            PICC,
            OFFLINE_CHANGE,
            OFFLINE_CRYPTO = 4,
            OFFLINE_UPLOAD,
            OFFLINE_PERSO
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
        /// Fixed at 3 by the constructor; the override widens it to int.
        /// </summary>
        private ushort m_wNumKeyVersionPairs_Int;
        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }
        /// <summary>
        /// Reads and writes element 0 of the pinned array in place, as every byte property below
        /// does, so changes land in the memory whose address Init passed.
        /// </summary>
        public ushort ID
        {
            get { return m_DataParamsInt[0].wId; }
            set { m_DataParamsInt[0].wId = value; }
        }

        /// <summary>
        /// Returns the SamAV3 HAL given to Init, or null before Init.
        /// </summary>
        public BraviNor.Hal.Generic HalSamDataParams
        {
            get { return m_HalSam; }
        }

        public byte DF_KeyNo
        {
            get { return m_DataParamsInt[0].bDFKeyNo; }
            set { m_DataParamsInt[0].bDFKeyNo = value; }
        }

        public byte KeyNo_CEK
        {
            get { return m_DataParamsInt[0].bKeyNoCEK; }
            set { m_DataParamsInt[0].bKeyNoCEK = value; }
        }
        public byte KeyV_CEK
        {
            get { return m_DataParamsInt[0].bKeyVCEK; }
            set { m_DataParamsInt[0].bKeyVCEK = value; }
        }


        public byte RefNoKUC
        {
            get { return m_DataParamsInt[0].bRefNoKUC; }
            set { m_DataParamsInt[0].bRefNoKUC = value; }
        }

        public byte KeyNo_AEK
        {
            get { return m_DataParamsInt[0].bKeyNoAEK; }
            set { m_DataParamsInt[0].bKeyNoAEK = value; }
        }
        public byte KeyV_AEK
        {
            get { return m_DataParamsInt[0].bKeyVAEK; }
            set { m_DataParamsInt[0].bKeyVAEK = value; }
        }

        public byte KeyNo_CKUC
        {
            get { return m_DataParamsInt[0].bKeyNoCKUC; }
            set { m_DataParamsInt[0].bKeyNoCKUC = value; }
        }
        public byte KeyV_CKUC
        {
            get { return m_DataParamsInt[0].bKeyVCKUC; }
            set { m_DataParamsInt[0].bKeyVCKUC = value; }
        }

        /// <summary>
        /// The four MfDiv properties map to the fields Sam's block lacks. Their position between
        /// bKeyVCKUC and b2K3DESOption is fixed by the struct layout.
        /// </summary>
        public byte KeyNo_MFDivA
        {
            get { return m_DataParamsInt[0].bKeyNoMfDivA; }
            set { m_DataParamsInt[0].bKeyNoMfDivA = value; }
        }
        public byte KeyV_MFDivA
        {
            get { return m_DataParamsInt[0].bKeyVMfDivA; }
            set { m_DataParamsInt[0].bKeyVMfDivA = value; }
        }

        public byte KeyNo_MFDivB
        {
            get { return m_DataParamsInt[0].bKeyNoMfDivB; }
            set { m_DataParamsInt[0].bKeyNoMfDivB = value; }
        }
        public byte KeyV_MFDivB
        {
            get { return m_DataParamsInt[0].bKeyVMfDivB; }
            set { m_DataParamsInt[0].bKeyVMfDivB = value; }
        }

        /// <summary>
        /// Consecutive values from 0: DES_KEY_OPTION is 29, the MfDiv members take 30 to 33, and
        /// ENABLE_LRP is 34. Sam.Config gives ENABLE_LRP the value 30, so values from the two enums
        /// do not match.
        /// </summary>
        public enum Config : ushort
        {
            ALLOW_DUMP_SESSION_KEY,
            KEEP_IV,
            PL_KEY,
            AUTH_KEY,
            DISABLE_KEY_ENTRY,
            LOCK_KEY,
            DISABLE_CHANGE_KEY_PICC,
            DISABLE_DECRYPTION,
            DISABLE_ENCRYPTION,
            DISABLE_VERIFY_MAC,
            DISABLE_GENERATE_MAC,
            KEY_CLASS,
            ALLOW_DUMP_SECRET_KEY,
            MANDATE_KEY_DIVERSIFICATION,
            RESERVED_SAM_PERSONALIZATION,
            KEY_USAGE_INTERNAL_HOST,
            KEY_CHANGE_INTERNAL_HOST,
            SESSION_KEY_USAGE_INTERNAL_HOST,
            ALLOW_DUMP_SECRET_KEY_INTERNAL_HOST,
            ALLOW_DUMP_SESSION_KEY_INTERNAL_HOST,
            DF_AID,
            DF_KEY_NO,
            KEYNO_CEK,
            KEYV_CEK,
            REF_NO_KUC,
            KEYNO_AEK,
            KEYV_AEK,
            KEYNO_CKUC,
            KEYV_CKUC,
            DES_KEY_OPTION,
            KEYNO_MF_DIV_A,
            KEYV_MF_DIV_A,
            KEYNO_MF_DIV_B,
            KEYV_MF_DIV_B,
            ENABLE_LRP
        }

        /// <summary>
        /// Single element, pinned in the constructor, so the block keeps a fixed address for the
        /// object's life.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// Assigned by each Init before the native call; HalSamDataParams returns it typed as the
        /// base HAL class.
        /// </summary>
        private BraviNor.Hal.SamAV3 m_HalSam;
        #endregion

        #region DLLImports

        /// <summary>
        /// DataParams_t is blittable, so the ref argument to the pinned element reaches native code
        /// as that element's address.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phKeyStore_SamAV3_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalDataParams);
        #endregion

        #region Functions
        /// <summary>
        /// Sends the caller's wDataParamsSize instead of the computed size; a value other than this
        /// layout's 31 or 27 bytes is passed unchanged.
        /// </summary>
        public BraviNor.Status_t Init(ushort wDataParamsSize, BraviNor.Hal.SamAV3 pHal)
        {
            m_HalSam = pHal;
            return (BraviNor.Status_t)phKeyStore_SamAV3_Init(ref m_DataParamsInt[0], wDataParamsSize, pHal.m_pDataParams);
        }
        /// <summary>
        /// pHal is stored first, so a null pHal leaves m_HalSam null and then throws
        /// NullReferenceException on reading m_pDataParams.
        /// </summary>
        public BraviNor.Status_t Init(BraviNor.Hal.SamAV3 pHal)
        {
            m_HalSam = pHal;
            return (BraviNor.Status_t)phKeyStore_SamAV3_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }
        #endregion

        #region functions
        /// <summary>
        /// The getter hands back a copy. To change one field, use the named properties, which write
        /// in place, or set the whole struct back.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        /// <summary>
        /// Allocates and pins before any property can touch element 0, and sets the pair count to
        /// 3.
        /// </summary>
        public SamAV3()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            m_wNumKeyVersionPairs_Int = 3;
        }
        /// <summary>
        /// Frees the pin only if it is still allocated.
        /// </summary>
        ~SamAV3()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        #endregion
    }
}
