/*
 * Defines the version record and the abstract base of the P40 public command set, whose methods
 * each forward one command to the native library with the address of the derived class's pinned
 * parameter block. Public methods take ints and narrow them to bytes or 16-bit values, keeping
 * only the low bits. Lifecycle arguments are reduced by AppMgmtLifecycle before they are sent.
 * Methods that return data allocate managed storage, hand it to the native call and pass it back
 * afterwards, with GetChallenge giving an empty array on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alP40CmdPub
{
    /// <summary>
    /// This is the VersionInfo that GetVersion's native declaration refers to, a separate type from
    /// the one in alP40CmdPriv with the same layout.
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// With Pack = 1 the record is 16 bytes, three 16-bit values, a byte and nine reserved
        /// bytes, matching what phalP40CmdPub_GetVersion writes through its ref parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VersionInfo_t
        {
            public UInt16 wIcVer;					/**< IC Version. */
            public UInt16 wRomCodeVer;				/**< ROM Code Version. */
            public UInt16 wWaferTestVer;			/**< Wafer Test Version. */
            public byte bLifecycle;				/**< Lifecycle. */
            /// <summary>
            /// ByValArray marshals bReserve inline as nine bytes and not as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] bReserve;				/**< Reserved for future use. */
        }

        private VersionInfo_t m_version;

        /// <summary>
        /// The setter replaces the whole record; GetVersion uses it to store the struct that the
        /// native call filled.
        /// </summary>
        public VersionInfo_t Data
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        /// <summary>
        /// These four properties only read single fields of the stored record; they have no
        /// setters, so any change goes through Data.
        /// </summary>
        public UInt16 Ic
        {
            get
            {
                return m_version.wIcVer;
            }
        }

        public UInt16 RomCode
        {
            get
            {
                return m_version.wRomCodeVer;
            }
        }

        public UInt16 WaferTest
        {
            get
            {
                return m_version.wWaferTestVer;
            }
        }

        public byte Lifecycle
        {
            get
            {
                return m_version.bLifecycle;
            }
        }

        public VersionInfo()
        {
            // A default struct leaves every number zero and bReserve null until Data is assigned.
            m_version = new VersionInfo_t();
        }
    }

    /// <summary>
    /// Shared command layer; derived classes such as Sw allocate and pin the parameter block. The
    /// native declarations are private, so callers go through the wrapper methods.
    /// </summary>
    public abstract class Generic
    {
        /// <summary>
        /// Caller lifecycle numbers are reduced by this value before they are sent: 3 goes out as 0
        /// and 5 as 2. In an unchecked context a value below 3 wraps in the byte cast, so 2 becomes
        /// 255.
        /// </summary>
        protected const byte AppMgmtLifecycle = 0x03;

        /*
        **      Commands which applies for all LifeCycle states
        */

        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// The record is passed by ref, so what the native side writes is copied back into the
        /// caller's struct once the call returns.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_GetVersion(
            IntPtr pDataParams,
            byte bLifeCycleId,
            ref VersionInfo.VersionInfo_t pVersionData);

        /// <summary>
        /// A byte[] argument reaches the native side as a pointer to the array's contents for the
        /// length of the call, with the length passed separately.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_DownloadCode(
            IntPtr pDataParams,
            UInt16 wAddr,
            byte[] pCode,
            UInt16 wCodeLength);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_DownloadConst(
            IntPtr pDataParams,
            UInt16 wAddr,
            byte[] pConst,
            UInt16 wConstLength);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_DownloadEE(
            IntPtr pDataParams,
            UInt16 wAddr,
            byte[] pEEData,
            UInt16 wEEDataLength);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_DownloadPatch(
            IntPtr pDataParams,
            byte bPatchNr,
            UInt16 wPatchAddress,
            byte[] pPatch,
            UInt16 wPatchLength);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_DownloadFlash(
            IntPtr pDataParams,
            UInt16 wAddr,
            byte[] pFlashData,
            UInt16 wFlashDataLength);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_LockApplication(
            IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_FormatApplication(
            IntPtr pDataParams,
            byte bApplicationId);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_SwitchLifeCycle(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bLcType);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_ExecuteTrapdoor(
            IntPtr pDataParams,
            byte bLifeCycleId);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_SetConfiguration(
            IntPtr pDataParams,
            byte bDisableCmdTestFuse,
            byte bDisableTPTestFuse,
            byte bUseExtendedConfig,
            UInt16 wApp1CodeSize,
            UInt16 wApp1ConstSize,
            UInt16 wApp2CodeSize,
            UInt16 wApp2ConstSize,
            UInt16 wCommBufferSize,
            byte bNumKeys,
            byte bDefaultApp);

        /// <summary>
        /// Unlike SetConfiguration, this read-back has no extended-config flag.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_GetConfiguration(
            IntPtr pDataParams,
            ref byte pDisableCmdTestFuse,
            ref byte pDisableTPTestFuse,
            ref UInt16 pApp1CodeSize,
            ref UInt16 pApp1ConstSize,
            ref UInt16 pApp2CodeSize,
            ref UInt16 pApp2ConstSize,
            ref UInt16 pCommBufferSize,
            ref byte pNumKeys,
            ref byte pDefaultApp);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_FastTest(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bFastTestType);

        /// <summary>
        /// pChallenge is pinned during the call, so whatever the native side writes lands in the
        /// caller's array.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_GetChallenge(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bChallengeLen,
            byte[] pChallenge);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_ExternalAuthenticate(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bCryptoMethod,
            byte bKeyId,
            byte[] pEdata,
            byte bEdataLen);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_InternalAuthenticate(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bCryptoMethod,
            byte bKeyId,
            byte[] pEdata,
            byte bEdataLen);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_Authenticate(
            IntPtr pDataParams,
            byte bLifeCycleId,
            byte bKeyId,
            UInt16 wKeyNumber,
            UInt16 wKeyVersion);

        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phalP40CmdPub_MaintainanceReqa(
            IntPtr pDataParams);

        /// <summary>
        /// Ver is set even when the call fails, so check the status before trusting its fields. A
        /// caller passing bLc 4 sends lifecycle 1.
        /// </summary>
        public Status_t GetVersion(int bLc, out VersionInfo Ver)
        {
            Ver = new VersionInfo();
            Status_t Status;

            // The record goes through a local because a property's value cannot be passed by ref.
            VersionInfo.VersionInfo_t temp = new VersionInfo.VersionInfo_t();
            Status = (Status_t)phalP40CmdPub_GetVersion(
                                m_pDataParams,
                                (byte)(bLc - AppMgmtLifecycle),
                                ref temp);
            Ver.Data = temp;
            return Status;
        }

        /// <summary>
        /// The length comes from the array and is cut to 16 bits, so a 65536-byte array sends
        /// length 0; the address is narrowed the same way, and a null array throws before the
        /// native call.
        /// </summary>
        public Status_t DownloadCode(int wAddr, byte[] pCode)
        {
            return (Status_t)phalP40CmdPub_DownloadCode(
                            m_pDataParams,
                            (ushort)wAddr,
                            pCode,
                            (ushort)pCode.Length);
        }

        public Status_t DownloadConst(int wAddr, byte[] pConst)
        {
            return (Status_t)phalP40CmdPub_DownloadConst(
                            m_pDataParams,
                            (ushort)wAddr,
                            pConst,
                            (ushort)pConst.Length);
        }

        public Status_t DownloadEE(int wAddr, byte[] pEEData)
        {
            return (Status_t)phalP40CmdPub_DownloadEE(
                            m_pDataParams,
                            (ushort)wAddr,
                            pEEData,
                            (ushort)pEEData.Length);
        }

        /// <summary>
        /// bPatchNr is narrowed to a byte, so only 0 to 255 reach the native side unchanged.
        /// </summary>
        public Status_t DownloadPatch(int bPatchNr, int wPatchAddress, byte[] pPatch)
        {
            return (Status_t)phalP40CmdPub_DownloadPatch(
                            m_pDataParams,
                            (byte)bPatchNr,
                            (ushort)wPatchAddress,
                            pPatch,
                            (ushort)pPatch.Length);
        }

        public Status_t DownloadFlash(int wAddr, byte[] pFlashData)
        {
            return (Status_t)phalP40CmdPub_DownloadFlash(
                            m_pDataParams,
                            (ushort)wAddr,
                            pFlashData,
                            (ushort)pFlashData.Length);
        }

        public Status_t LockApplication()
        {
            return (Status_t)phalP40CmdPub_LockApplication(
                            m_pDataParams);
        }

        public Status_t FormatApplication(int bApplicationId)
        {
            return (Status_t)phalP40CmdPub_FormatApplication(
                            m_pDataParams,
                            (byte)bApplicationId);
        }

        /// <summary>
        /// Only the current lifecycle is shifted; the target goes out as given, so bLcCurrent 4 and
        /// bLcTo 5 send 1 and 5.
        /// </summary>
        public Status_t SwitchLifeCycle(int bLcCurrent, int bLcTo)
        {
            return (Status_t)phalP40CmdPub_SwitchLifeCycle(
                            m_pDataParams,
                            (byte)(bLcCurrent - AppMgmtLifecycle),
                            (byte)(bLcTo));
        }

        public Status_t ExecuteTrapdoor(int bLcCurrent)
        {
            return (Status_t)phalP40CmdPub_ExecuteTrapdoor(
                            m_pDataParams,
                            (byte)(bLcCurrent - AppMgmtLifecycle));
        }

        /// <summary>
        /// The three flags, key count and default app are narrowed to bytes and the five sizes to
        /// 16 bits, so a size of 70000 goes out as 4464.
        /// </summary>
        public Status_t SetConfiguration(
                        int bDisableCmdTestFuse,
                        int bDisableTPTestFuse,
                        int bUseExtendedConfig,
                        int wApp1CodeSize,
                        int wApp1ConstSize,
                        int wApp2CodeSize,
                        int wApp2ConstSize,
                        int wCommBufferSize,
                        int bNumKeys,
                        int bDefaultApp)
        {
            return (Status_t)phalP40CmdPub_SetConfiguration(
                            m_pDataParams,
                            (byte)bDisableCmdTestFuse,
                            (byte)bDisableTPTestFuse,
                            (byte)bUseExtendedConfig,
                            (ushort)wApp1CodeSize,
                            (ushort)wApp1ConstSize,
                            (ushort)wApp2CodeSize,
                            (ushort)wApp2ConstSize,
                            (ushort)wCommBufferSize,
                            (byte)bNumKeys,
                            (byte)bDefaultApp);
        }

        public Status_t GetConfiguration(
                        out byte pDisableCmdTestFuse,
                        out byte pDisableTPTestFuse,
                        out UInt16 pApp1CodeSize,
                        out UInt16 pApp1ConstSize,
                        out UInt16 pApp2CodeSize,
                        out UInt16 pApp2ConstSize,
                        out UInt16 pCommBufferSize,
                        out byte pNumKeys,
                        out byte pDefaultApp)
        {
            // out parameters must be assigned before they can be passed by ref, so each starts at
            // zero, and a field the native call does not write stays zero.
            pDisableCmdTestFuse = 0;
            pDisableTPTestFuse = 0;
            pApp1CodeSize = 0;
            pApp1ConstSize = 0;
            pApp2CodeSize = 0;
            pApp2ConstSize = 0;
            pCommBufferSize = 0;
            pNumKeys = 0;
            pDefaultApp = 0;

            return (Status_t)phalP40CmdPub_GetConfiguration(
                            m_pDataParams,
                            ref pDisableCmdTestFuse,
                            ref pDisableTPTestFuse,
                            ref pApp1CodeSize,
                            ref pApp1ConstSize,
                            ref pApp2CodeSize,
                            ref pApp2ConstSize,
                            ref pCommBufferSize,
                            ref pNumKeys,
                            ref pDefaultApp);
        }

        public Status_t FastTest(int bLcCurrent, int bFastTestType)
        {
            return (Status_t)phalP40CmdPub_FastTest(
                            m_pDataParams,
                            (byte)(bLcCurrent - AppMgmtLifecycle),
                            (byte)bFastTestType);
        }

        /// <summary>
        /// bLen sizes the buffer but is sent as one byte, so bLen 300 gives a 300-byte buffer while
        /// 44 is requested; a negative bLen throws OverflowException from the array allocation.
        /// </summary>
        public Status_t GetChallenge(int bLcCurrent, int bLen, out byte[] pOut)
        {
            Status_t Status;
            byte[] local_pOut = new byte[bLen];
            Status = (Status_t)phalP40CmdPub_GetChallenge(
                                m_pDataParams,
                                (byte)(bLcCurrent - AppMgmtLifecycle),
                                (byte)bLen,
                                local_pOut);
            // When the status is anything other than Error_Gen.SUCCESS the caller gets an empty
            // array and not a partly written buffer.
            if (false == Status.Equals(Error_Gen.SUCCESS))
            {
                pOut = new byte[0];
            }
            else
            {
                pOut = local_pOut;
            }
            return Status;
        }

        /// <summary>
        /// The data length is sent as one byte, so a 256-byte pEdata sends length 0; a null pEdata
        /// throws before the native call.
        /// </summary>
        public Status_t ExternalAuthenticate(int bLcCurrent, int bCryptoMethod, int bKeyId, byte[] pEdata)
        {
            return (Status_t)phalP40CmdPub_ExternalAuthenticate(
                                        m_pDataParams,
                                        (byte)(bLcCurrent - AppMgmtLifecycle),
                                        (byte)bCryptoMethod,
                                        (byte)bKeyId,
                                        pEdata,
                                        (byte)pEdata.Length);
        }

        /// <summary>
        /// Key number and version are narrowed to 16 bits and the key id to a byte, keeping only
        /// their low bits.
        /// </summary>
        public Status_t Authenticate(int bLcCurrent, int bKeyId, int wKeyNumber, int wKeyVersion)
        {
            return (Status_t)phalP40CmdPub_Authenticate(
                            m_pDataParams,
                            (byte)(bLcCurrent - AppMgmtLifecycle),
                            (byte)bKeyId,
                            (ushort)wKeyNumber,
                            (ushort)wKeyVersion);
        }

        public Status_t MaintainanceReqa()
        {
            return (Status_t)phalP40CmdPub_MaintainanceReqa(
                            m_pDataParams);
        }

        /// <summary>
        /// AddrOfPinnedObject throws InvalidOperationException if the handle was never allocated,
        /// so a derived class must pin the block before any command runs.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }
}
