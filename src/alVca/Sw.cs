/*
 * Holds the native virtual card parameter block in pinned managed memory, together with the IID
 * and card tables handed to the native initialiser. The constructor pins a one-element
 * DataParams_t array and stores its handle in the base class, so every inherited wrapper passes
 * that element's address. Init is what fills the block: it replaces and pins both tables, then
 * lets the native code record the supplied lower-layer pointers and table storage. The finalizer
 * releases all three pinned handles.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alVca
{
    public class Sw : Generic
    {
        /// <summary>
        /// Packed to 1 byte, so each entry is 19 bytes with no padding (2 + 1 + 16).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CardTableEntry_t
        {
	        public UInt16 wIidIndex;
	        public Byte bValid;
            public unsafe fixed Byte bCardData[16]; /* UID */
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
	        public UInt16 wId;					/* Layer ID just to allow runtime debugging/checking */
	        public IntPtr pPalMifareDataParams;	/* PAL layer HAL datatype */
	        public IntPtr pKeyStoreDataParams;	/* Key storage datatype */
	        public IntPtr pCryptoDataParams;	/* Crypto datatype */
	        public IntPtr pCryptoRngDataParams;	/* Crypto Rng datatype */
	        public IntPtr pCardTable;
            public IntPtr pIidTable;
            public UInt16 wCurrentCardTablePos;
	        public UInt16 wNumCardTableEntries;
	        public UInt16 wNumIidTableEntries;
	        public UInt16 wCurrentIidIndex;
	        public UInt16 wCurrentIidTablePos;
	        public UInt16 wAdditionalInfo;	/* Not used for this Virtual Card Architecture implementation. */
            public unsafe fixed Byte bSessionAuthMACKey[16];
            /// <summary>
            /// Private, so managed code never reads these states, yet they still occupy their place
            /// in the layout.
            /// </summary>
            private phalVca_VirtualCardState eVCState;	/* Current VC state. */
            private phalVca_ProximityCheckState ePCState;
            public IntPtr pAlDesEv2DataParams;
            public Byte bWrappedMode;
            public Byte bExtendedLenApdu;
            public Byte bOption;
            public Byte bLowerBoundThreshold;
        };

        public enum phalVca_VirtualCardState
        {	/* The states handled by the virtual card architecture implementation (active IID). */
	        VC_NOT_SELECTED,		/* The entire Virtual Card Selection process is not finished. */
	        VC_PROXIMITYFAILED,		/* Data Integrity _and_ Proximitycheck failed. */
	        VC_PROXIMITYCHECK,		/* Proximitycheck successful. */
	        VC_DF_NOT_AUTH,			/* DF selected but not authenticated. */
	        VC_DF_AUTH_D40,			/* DF with active D40 authentication. */
	        VC_DF_AUTH_ISO,			/* DF with active AES authentication using ISO cmd. */
	        VC_DF_AUTH_EV2,			/* DF with active AES authentication using AUTH1 cmd.*/
	        VC_DF_AUTH_AES,			/* DF with active AES authentication using AUTH1 cmd.*/
            VC_MFP_AUTH_AES_SL1,	/* SL1 authentication using AUTH2 cmd. */
	        VC_MFP_AUTH_AES_SL3		/* SL3 authentication using AUTH2 cmd. */
        }

        public enum phalVca_ProximityCheckState
        {
            PC_NO_PCHK_IN_PROGRESS,
            PC_PPC_IN_PROGRESS,
            PC_PCHK_PREPARED,
            PC_PCHK_IN_PROGRESS,
            PC_WAITING_PC_VERIFICATION,
            PC_VPC_IN_PROGRESS
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IidTableEntry_t
        {
            public UInt16 wIidIndex;
            public UInt16 wKeyEncNumber;
            public UInt16 wKeyEncVersion;
            public UInt16 wKeyMacNumber;
            public UInt16 wKeyMacVersion;
        };

        /// <summary>
        /// Receives the block by reference along with its size, the lower-layer pointers, and the
        /// first element and count of each table.
        /// </summary>
        [DllImport("ObsariaRdLib.dll", CharSet = CharSet.Ansi)]
        private static extern UInt16 phalVca_Sw_Init(ref DataParams_t m_pDataParams,
            UInt16 wSizeOfDataParams,
            IntPtr pPalMifareDataParams, 
            IntPtr pKeyStoreDataParams,
            IntPtr pCryptoDataParams,
            IntPtr pCryptoRngDataParams,
            ref IidTableEntry_t pIidTableStorage, 
            UInt16 wNumIidTableStorageEntries, 
            ref CardTableEntry_t pCardTableStorage, 
            UInt16 wNumCardTableStorageEntries);

        [DllImport("ObsariaRdLib.dll", CharSet = CharSet.Ansi)]
        private static extern UInt16 phalVca_Sw_Cmd_PrepareProximityCheck(IntPtr pDataParams);
       
        [DllImport("ObsariaRdLib.dll", CharSet = CharSet.Ansi)]
        private static extern UInt16 phalVca_Sw_Cmd_ProximityCheck(IntPtr pDataParams, Byte bGenerateRndC,
            Byte[] pRndC, Byte bNumSteps, Byte[] pUsedRndRC);

        [DllImport("ObsariaRdLib.dll", CharSet = CharSet.Ansi)]
        private static extern UInt16 phalVca_Sw_Cmd_VerifyProximityCheck(IntPtr pDataParams, Byte[] pRndRC,
            Byte bPps1, UInt16 wKeyNumber, UInt16 wKeyVersion);

        [DllImport("ObsariaRdLib.dll", CharSet = CharSet.Ansi)]
        private static extern UInt16 phalVca_Sw_SetApplicationType(
            ref DataParams_t pDataParams,
            IntPtr pAlDataParams);

        /// <summary>
        /// Pinning the table arrays keeps the address of element 0 fixed for as long as the handle
        /// lives, so the native block can hold it after Init returns.
        /// </summary>
        private IidTableEntry_t[] m_IidTable;
        private GCHandle m_pIidTable;

        private CardTableEntry_t[] m_CardTable;
        private GCHandle m_pCardTable;

        /// <summary>
        /// One-element array whose pinned element is the native parameter block.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        public Status_t Init(BraviNor.palMifare.Generic pMifare, BraviNor.KeyStore.Generic pKeyStore, BraviNor.CryptoSym.Generic pCrypto,
            BraviNor.CryptoRng.Generic pCryptoRng, byte bNumIidEntries, byte bNumCardTableEntries)
        {

            // Re-initialising frees the old table handles first, so the earlier arrays can be
            // collected before new ones are pinned.
            if (m_pIidTable.IsAllocated)
            {
                m_pIidTable.Free();
            }

            if (m_pCardTable.IsAllocated)
            {
                m_pCardTable.Free();
            }

            // Counts are bytes, 0 to 255; a count of 0 gives an empty array, and taking a ref to
            // element 0 then throws IndexOutOfRangeException before the native call is made.
            m_IidTable = new IidTableEntry_t[bNumIidEntries];
            m_pIidTable = GCHandle.Alloc(m_IidTable, GCHandleType.Pinned);

            m_CardTable = new CardTableEntry_t[bNumCardTableEntries];
            m_pCardTable = GCHandle.Alloc(m_CardTable, GCHandleType.Pinned);

            // A ref to the pinned element, so the native initialiser fills the same memory that
            // m_pDataParams points at.
            ref DataParams_t dataParams = ref m_DataParamsInt[0];

            // Null lower layers are sent as IntPtr.Zero, and the size tells the native side how
            // many bytes the managed block has.
            return (Status_t)phalVca_Sw_Init(ref dataParams,
                (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                pMifare != null ? pMifare.m_pDataParams : IntPtr.Zero,
                pKeyStore != null ? pKeyStore.m_pDataParams : IntPtr.Zero,
                pCrypto != null ? pCrypto.m_pDataParams : IntPtr.Zero,
                pCryptoRng != null ? pCryptoRng.m_pDataParams : IntPtr.Zero,
                ref m_IidTable[0], bNumIidEntries,
                ref m_CardTable[0], bNumCardTableEntries);
        }

        /// <summary>
        /// Same as the other Init, except the size passed to the native call is the caller's
        /// wSizeOfDataParams rather than Marshal.SizeOf of DataParams_t.
        /// </summary>
        public Status_t Init(UInt16 wSizeOfDataParams, BraviNor.palMifare.Generic pMifare,
            BraviNor.KeyStore.Generic pKeyStore, BraviNor.CryptoSym.Generic pCrypto,
            BraviNor.CryptoRng.Generic pCryptoRng, byte bNumIidEntries,
            byte bNumCardTableEntries)
        {

            if (m_pIidTable.IsAllocated)
            {
                m_pIidTable.Free();
            }

            if (m_pCardTable.IsAllocated)
            {
                m_pCardTable.Free();
            }

            m_IidTable = new IidTableEntry_t[bNumIidEntries];
            m_pIidTable = GCHandle.Alloc(m_IidTable, GCHandleType.Pinned);

            m_CardTable = new CardTableEntry_t[bNumCardTableEntries];
            m_pCardTable = GCHandle.Alloc(m_CardTable, GCHandleType.Pinned);

            ref DataParams_t dataParams = ref m_DataParamsInt[0];

            return (Status_t)phalVca_Sw_Init(ref dataParams, wSizeOfDataParams,
                pMifare != null ? pMifare.m_pDataParams : IntPtr.Zero,
                pKeyStore != null ? pKeyStore.m_pDataParams : IntPtr.Zero,
                pCrypto != null ? pCrypto.m_pDataParams : IntPtr.Zero,
                pCryptoRng != null ? pCryptoRng.m_pDataParams : IntPtr.Zero,
                ref m_IidTable[0], bNumIidEntries,
                ref m_CardTable[0], bNumCardTableEntries);
        }

        public Status_t Cmd_PrepareProximityCheck()
        {
            return (Status_t)phalVca_Sw_Cmd_PrepareProximityCheck(m_pDataParams);
        }

        public Status_t Cmd_ProximityCheck(Byte bGenerateRndC, Byte[] pRndC, Byte bNumSteps,
            out Byte[] pUsedRndRC)
        {
            // The RndRC used is written into a 14-byte buffer.
            pUsedRndRC = new Byte[14];
            return (Status_t)phalVca_Sw_Cmd_ProximityCheck(m_pDataParams, 
                bGenerateRndC, pRndC, bNumSteps, pUsedRndRC);
        }

        public Status_t Cmd_VerifyProximityCheck(Byte[] pRndRC, Byte bPps1, UInt16 wKeyNumber, UInt16 wKeyVersion)
        {
            return (Status_t)phalVca_Sw_Cmd_VerifyProximityCheck(m_pDataParams, pRndRC, bPps1, wKeyNumber, wKeyVersion);
        }

        public Sw()
        {
            // Pins the parameter block at construction and stores the handle in the inherited
            // field, so m_pDataParams works from then on; the block stays zeroed until Init runs.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Each handle is freed only if IsAllocated, so tables that Init never created are skipped.
        /// </summary>
        ~Sw()
        {
            if (m_pIidTable.IsAllocated)
            {
                m_pIidTable.Free();
            }

            if (m_pCardTable.IsAllocated)
            {
                m_pCardTable.Free();
            }

            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// The getter returns a copy of the struct, so changing its fields has no effect until the
        /// copy is assigned back; the setter overwrites the pinned element in place.
        /// </summary>
        public DataParams_t DataParams
        {   
            set
            {
                m_DataParamsInt[0] = value;
            }
            get
            {
                return m_DataParamsInt[0];
            }
        }
    }
}
