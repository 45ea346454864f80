/*
 * Builds a software key store whose storage is managed arrays pinned for native use. Init creates
 * or takes three arrays (key entries, key version pairs and key usage counter entries) and pins
 * each with a GCHandle. It then passes their fixed addresses and counts, with the pinned
 * DataParams_t block, to the native init function. Each Init first frees handles from an earlier
 * call, so a new Init replaces the storage, and those addresses stay valid only until the next
 * Init or finalization releases the pins.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BraviNor.KeyStore
{
    public class Sw : BraviNor.KeyStore.Generic
    {
        #region vars

        /// <summary>
        /// Pack = 1; with 8-byte pointers Marshal.SizeOf gives 2 + 8 + 8 + 2 + 2 + 8 + 2 = 32
        /// bytes, and 20 with 4-byte pointers. No code here writes these fields; Init passes the
        /// array addresses and counts as separate arguments.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pKeyEntries;
            public IntPtr pKeyVersionPairs;
            public ushort wNoOfKeyEntries;
            public ushort wNoOfVersions;
            public IntPtr pKUCEntries;
            public ushort wNoOfKUCEntries;
        }
        /// <summary>
        /// Two uints, 8 bytes per entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KUCEntry_t
        {
            public uint dwLimit;
            public uint dwCurVal;
        }
        /// <summary>
        /// Two ushorts, 4 bytes per entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KeyEntry_t
        {
            public ushort wKeyType;
            public ushort wRefNoKUC;
        }

        /// <summary>
        /// Packed size is 48 + 2 + 97 + 2 + 1 = 150 bytes, with no padding between fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KeyVersionPair_t
        {
            public KeyVersionPair_t.KeyBuffer bKey;
            public ushort wVersion;
            public KeyVersionPair_t.PubKeyBuffer aPubKey;
            public ushort wKeyPairType;
            public byte bCurveID;

            /// <summary>
            /// 48-byte inline buffer addressed from FirstElement.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 48)]
            [UnsafeValueType]
            public struct KeyBuffer
            {
                public byte FirstElement;
            }

            /// <summary>
            /// 97-byte inline buffer addressed from FirstElement.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 97)]
            [UnsafeValueType]
            public struct PubKeyBuffer
            {
                public byte FirstElement;
            }
        }

        #endregion

        #region DLLImports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phKeyStore_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pKeyEntries, ushort wNumKeyEntries, IntPtr pKeyVersionPairs, ushort wNumKeyVersionPairs, IntPtr pKUCEntries, ushort wNumKUCEntries);
        #endregion

        #region functions

        /// <summary>
        /// One-element array pinned in the constructor, giving the block a fixed address.
        /// </summary>
        DataParams_t[] m_DataParamsInt;
        

        /// <summary>
        /// The getter returns a struct copy; the setter replaces the whole element, including its
        /// pointer and count fields.
        /// </summary>
        public DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        /// <summary>
        /// Frees old pins first so a repeated Init does not leave the previous arrays pinned. The
        /// version pair array holds wNumKeyVersionPairs pairs for each key entry; for example, 10
        /// entries with 2 versions give 20 elements of 150 bytes, 3000 bytes in all. A negative
        /// count makes the allocation throw after the old pins are already freed.
        /// </summary>
        public BraviNor.Status_t Init(int wNumKeyEntries, int wNumKeyVersionPairs, int wNumKeyUsageCounters)
        {
            if (m_pKeyEntries.IsAllocated)
            {
                m_pKeyEntries.Free();
            }

            if (m_pKUCEntries.IsAllocated)
            {
                m_pKUCEntries.Free();
            }

            if (m_pKeyVersionPairs.IsAllocated)
            {
                m_pKeyVersionPairs.Free();
            }

            // Counts are cast to ushort while arrays keep the full int length; for example, 70000
            // becomes 70000 - 65536 = 4464.
            m_wNumKeyVersionPairs_Int = (ushort)wNumKeyVersionPairs;
            m_KeyVersionPairs = new KeyVersionPair_t[wNumKeyVersionPairs * wNumKeyEntries];
            m_pKeyVersionPairs = GCHandle.Alloc(m_KeyVersionPairs, GCHandleType.Pinned);

            m_wNumKeyEntries = (ushort)wNumKeyEntries;
            m_KeyEntries = new KeyEntry_t[wNumKeyEntries];
            m_pKeyEntries = GCHandle.Alloc(m_KeyEntries, GCHandleType.Pinned);

            m_wNumKeyUsageCounters = (ushort)wNumKeyUsageCounters;
            m_KUCEntries = new KUCEntry_t[wNumKeyUsageCounters];
            m_pKUCEntries = GCHandle.Alloc(m_KUCEntries, GCHandleType.Pinned);

            // AddrOfPinnedObject yields the address of element 0 of each pinned array, and the
            // marshalled size of DataParams_t is sent as the block size.
            return (BraviNor.Status_t)phKeyStore_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), m_pKeyEntries.AddrOfPinnedObject(), (ushort)wNumKeyEntries, m_pKeyVersionPairs.AddrOfPinnedObject(), (ushort)wNumKeyVersionPairs, m_pKUCEntries.AddrOfPinnedObject(), (ushort)wNumKeyUsageCounters);

        }

        /// <summary>
        /// Same steps as the overload above, but the block size comes from wDataParamSize, cast to
        /// ushort.
        /// </summary>
        public BraviNor.Status_t Init(int wDataParamSize, int wNumKeyEntries, int wNumKeyVersionPairs, int wNumKeyUsageCounters)
        {
            if (m_pKeyEntries.IsAllocated)
            {
                m_pKeyEntries.Free();
            }

            if (m_pKUCEntries.IsAllocated)
            {
                m_pKUCEntries.Free();
            }

            if (m_pKeyVersionPairs.IsAllocated)
            {
                m_pKeyVersionPairs.Free();
            }

            m_wNumKeyVersionPairs_Int = (ushort)wNumKeyVersionPairs;
            m_KeyVersionPairs = new KeyVersionPair_t[wNumKeyVersionPairs * wNumKeyEntries];
            m_pKeyVersionPairs = GCHandle.Alloc(m_KeyVersionPairs, GCHandleType.Pinned);

            m_wNumKeyEntries = (ushort)wNumKeyEntries;
            m_KeyEntries = new KeyEntry_t[wNumKeyEntries];
            m_pKeyEntries = GCHandle.Alloc(m_KeyEntries, GCHandleType.Pinned);

            m_wNumKeyUsageCounters = (ushort)wNumKeyUsageCounters;
            m_KUCEntries = new KUCEntry_t[wNumKeyUsageCounters];
            m_pKUCEntries = GCHandle.Alloc(m_KUCEntries, GCHandleType.Pinned);

            return (BraviNor.Status_t)phKeyStore_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, m_pKeyEntries.AddrOfPinnedObject(), (ushort)wNumKeyEntries, m_pKeyVersionPairs.AddrOfPinnedObject(), (ushort)wNumKeyVersionPairs, m_pKUCEntries.AddrOfPinnedObject(), (ushort)wNumKeyUsageCounters);

        }
        /// <summary>
        /// Pins the caller's own arrays instead of new ones, so the native side receives the
        /// addresses of those same arrays and the caller shares them with this object. The counts
        /// are passed as given, separately from the array lengths.
        /// </summary>
        public BraviNor.Status_t Init(int wDataParamSize, int wNumKeyEntries, KeyEntry_t[] KeyEntery , int wNumKeyVersionPairs, KeyVersionPair_t[] KeyVersionPair, int wNumKeyUsageCounters, KUCEntry_t[] KUCEntery)
        {            
            if (m_pKeyEntries.IsAllocated)
            {
                m_pKeyEntries.Free();
            }

            if (m_pKUCEntries.IsAllocated)
            {
                m_pKUCEntries.Free();
            }

            if (m_pKeyVersionPairs.IsAllocated)
            {
                m_pKeyVersionPairs.Free();
            }

            m_wNumKeyVersionPairs_Int = (ushort)wNumKeyVersionPairs;
            m_KeyVersionPairs = KeyVersionPair;
            m_pKeyVersionPairs = GCHandle.Alloc(m_KeyVersionPairs, GCHandleType.Pinned);

            m_wNumKeyEntries = (ushort)wNumKeyEntries;
            m_KeyEntries = KeyEntery;
            m_pKeyEntries = GCHandle.Alloc(m_KeyEntries, GCHandleType.Pinned);

            m_wNumKeyUsageCounters = (ushort)wNumKeyUsageCounters;
            m_KUCEntries = KUCEntery;
            m_pKUCEntries = GCHandle.Alloc(m_KUCEntries, GCHandleType.Pinned);

            return (BraviNor.Status_t)phKeyStore_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, m_pKeyEntries.AddrOfPinnedObject(), (ushort)wNumKeyEntries, m_pKeyVersionPairs.AddrOfPinnedObject(), (ushort)wNumKeyVersionPairs, m_pKUCEntries.AddrOfPinnedObject(), (ushort)wNumKeyUsageCounters);

        }

        /// <summary>
        /// Zero until an Init sets it, then the pairs-per-entry count after the ushort cast.
        /// </summary>
        private ushort m_wNumKeyVersionPairs_Int;
        public override int m_wNumKeyVersionPairs
        {
            get { return m_wNumKeyVersionPairs_Int; }
        }

        /// <summary>
        /// Pins only the block; the three storage arrays stay null until an Init.
        /// </summary>
        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }
        /// <summary>
        /// Frees every pin still allocated: the block and the three arrays. Each is checked with
        /// IsAllocated, so handles already freed or never made are skipped.
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }

            if (m_pKeyEntries.IsAllocated)
            {
                m_pKeyEntries.Free();
            }
            if (m_pKUCEntries.IsAllocated)
            {
                m_pKUCEntries.Free();
            }
            if (m_pKeyVersionPairs.IsAllocated)
            {
                m_pKeyVersionPairs.Free();
            }
        }
#endregion

        /// <summary>
        /// Each array is paired with the GCHandle below it that pins it; every Init replaces both
        /// together.
        /// </summary>
        private KeyEntry_t[] m_KeyEntries = null;
        private System.Runtime.InteropServices.GCHandle m_pKeyEntries;

        private KUCEntry_t[] m_KUCEntries = null;
        private System.Runtime.InteropServices.GCHandle m_pKUCEntries;

        private KeyVersionPair_t[] m_KeyVersionPairs;
        private System.Runtime.InteropServices.GCHandle m_pKeyVersionPairs;

        /// <summary>
        /// Counts as passed to the native init, after the ushort cast.
        /// </summary>
        private ushort m_wNumKeyEntries;
        private ushort m_wNumKeyUsageCounters;
    }
}
