using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    public partial class Ps6000Usb: Generic
    {
        /// <summary>
        /// Bal-level configuration identifiers for this wrapper.
        /// </summary>
        public enum Config
        {
            ADDITIONAL_INFO = 0xE000            /* Additional info */
        }
        /// <summary>
        /// Must match the native Ps6000Usb parameter block byte for byte. The fixed buffers make
        /// the struct unsafe and embed their bytes inline, not as pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        unsafe public struct DataParams_t
        {
            public ushort wId;                /* ID of the structure */

            public IntPtr pDeviceName;       /* Pointer to init param */
            /// <summary>
            /// A short, not a pointer, despite the name. Changing its type shifts every later
            /// offset.
            /// </summary>
            public short pDeviceHandle;       /* device (local storage, points to bDeviceName) */

            public byte bPortOpen;           /* Port (com port) / device open/closed */
            /// <summary>
            /// A uint here, unlike the ushort in RdFpga. Each wrapper has to mirror its own native
            /// layout.
            /// </summary>
            public uint wAdditionalInfo;  /* Storage for protocol and mode */

            public ushort wTimeout;          /* I/O operation timeout value, default value is  PHBAL_REG_SERIALTIMEOUT_DEFAULT (defined in phbalReg.h) */

            /* special parameters */
            public IntPtr pLibraryHandle; // HMODULE
            /// <summary>
            /// Each version field is an inline 16-byte buffer, matching GET_UNIT_INFO_BUFFER_SIZE.
            /// The text may fill all 16 bytes with no terminator.
            /// </summary>
            public fixed byte pDriverVersion[16];
            public fixed byte pUSBVersion[16];
            public fixed byte pHardwareVersion[16];
            public fixed byte pVariantInfo[16];
            public fixed byte pBatchAndSerial[16];
            public fixed byte pCalibrationDate[16];
            public fixed byte pKernelVersion[16];
            public fixed byte pDigitalHardwareVersion[16];
            public fixed byte pAnalogueHardwareVersion[16];
            public fixed byte pFirmwareVersion1[16];
            public fixed byte pFirmwareVersion2[16];

            /// <summary>
            /// Function-pointer table filled by native init. Order and count must stay aligned with
            /// the native structure.
            /// </summary>
            public IntPtr pfPs6000Usb_OpenUnit;                        /* Pointer to Ps6000Usb_OpenUnit */
            public IntPtr pfPs6000Usb_OpenUnitAsync;                   /* Pointer to Ps6000Usb_OpenUnitAsync */
            public IntPtr pfPs6000Usb_OpenUnitProgress;                /* Pointer to Ps6000Usb_OpenUnitProgress */
            public IntPtr pfPs6000Usb_GetUnitInfo;                     /* Pointer to Ps6000Usb_GetUnitInfo */
            public IntPtr pfPs6000Usb_FlashLed;                        /* Pointer to Ps6000Usb_FlashLed */
            public IntPtr pfPs6000Usb_CloseUnit;                       /* Pointer to Ps6000Usb_CloseUnit */
            public IntPtr pfPs6000Usb_MemorySegments;                  /* Pointer to Ps6000Usb_MemorySegments */
            public IntPtr pfPs6000Usb_SetChannel;                      /* Pointer to Ps6000Usb_SetChannel */
            public IntPtr pfPs6000Usb_GetTimebase;                     /* Pointer to Ps6000Usb_GetTimebase */
            public IntPtr pfPs6000Usb_GetTimebase2;                    /* Pointer to Ps6000Usb_GetTimebase2 */
            public IntPtr pfPs6000Usb_SetSigGenArbitrary;              /* Pointer to Ps6000Usb_SetSigGenArbitrary */
            public IntPtr pfPs6000Usb_SetSigGenBuiltIn;                /* Pointer to Ps6000Usb_SetSigGenBuiltIn */
            public IntPtr pfPs6000Usb_SigGenSoftwareControl;           /* Pointer to Ps6000Usb_SigGenSoftwareControl */
            public IntPtr pfPs6000Usb_SetSimpleTrigger;                /* Pointer to Ps6000Usb_SetSimpleTrigger */
            public IntPtr pfPs6000Usb_SetEts;                          /* Pointer to Ps6000Usb_SetEts */
            public IntPtr pfPs6000Usb_SetTriggerChannelProperties;     /* Pointer to Ps6000Usb_SetTriggerChannelProperties */
            public IntPtr pfPs6000Usb_SetTriggerChannelConditions;     /* Pointer to Ps6000Usb_SetTriggerChannelConditions */
            public IntPtr pfPs6000Usb_SetTriggerChannelDirections;     /* Pointer to Ps6000Usb_SetTriggerChannelDirections */
            public IntPtr pfPs6000Usb_SetTriggerDelay;                 /* Pointer to Ps6000Usb_SetTriggerDelay */
            public IntPtr pfPs6000Usb_SetPulseWidthQualifier;          /* Pointer to Ps6000Usb_SetPulseWidthQualifier */
            public IntPtr pfPs6000Usb_IsTriggerOrPulseWidthQualifierEnabled; /* Pointer to Ps6000Usb_IsTriggerOrPulseWidthQualifierEnabled */
            public IntPtr pfPs6000Usb_GetTriggerTimeOffset;            /* Pointer to Ps6000Usb_GetTriggerTimeOffset */
            public IntPtr pfPs6000Usb_GetTriggerTimeOffset64;          /* Pointer to Ps6000Usb_GetTriggerTimeOffset64 */
            public IntPtr pfPs6000Usb_GetValuesTriggerTimeOffsetBulk;  /* Pointer to Ps6000Usb_GetValuesTriggerTimeOffsetBulk */
            public IntPtr pfPs6000Usb_GetValuesTriggerTimeOffsetBulk64; /* Pointer to Ps6000Usb_GetValuesTriggerTimeOffsetBulk64 */
            public IntPtr pfPs6000Usb_SetDataBuffers;                  /* Pointer to Ps6000Usb_SetDataBuffers */
            public IntPtr pfPs6000Usb_SetDataBuffer;                   /* Pointer to Ps6000Usb_SetDataBuffer */
            public IntPtr pfPs6000Usb_SetDataBufferBulk;               /* Pointer to Ps6000Usb_SetDataBufferBulk */
            public IntPtr pfPs6000Usb_SetDataBuffersBulk;              /* Pointer to Ps6000Usb_SetDataBuffersBulk */
            public IntPtr pfPs6000Usb_SetEtsTimeBuffer;                /* Pointer to Ps6000Usb_SetEtsTimeBuffer */
            public IntPtr pfPs6000Usb_SetEtsTimeBuffers;               /* Pointer to Ps6000Usb_SetEtsTimeBuffers */
            public IntPtr pfPs6000Usb_RunBlock;                        /* Pointer to Ps6000Usb_RunBlock */
            public IntPtr pfPs6000Usb_IsReady;                         /* Pointer to Ps6000Usb_IsReady */
            public IntPtr pfPs6000Usb_RunStreaming;                    /* Pointer to Ps6000Usb_RunStreaming */
            public IntPtr pfPs6000Usb_GetStreamingLatestValues;        /* Pointer to Ps6000Usb_GetStreamingLatestValues */
            public IntPtr pfPs6000Usb_NoOfStreamingValues;             /* Pointer to Ps6000Usb_NoOfStreamingValues */
            public IntPtr pfPs6000Usb_GetMaxDownSampleRatio;           /* Pointer to Ps6000Usb_GetMaxDownSampleRatio */
            public IntPtr pfPs6000Usb_GetValues;                       /* Pointer to Ps6000Usb_GetValues */
            public IntPtr pfPs6000Usb_GetValuesBulk;                   /* Pointer to Ps6000Usb_GetValuesBulk */
            public IntPtr pfPs6000Usb_GetValuesAsync;                  /* Pointer to Ps6000Usb_GetValuesAsync */
            public IntPtr pfPs6000Usb_GetValuesOverlapped;             /* Pointer to Ps6000Usb_GetValuesOverlapped */
            public IntPtr pfPs6000Usb_GetValuesOverlappedBulk;         /* Pointer to Ps6000Usb_GetValuesOverlappedBulk */
            public IntPtr pfPs6000Usb_GetValuesBulkAsync;              /* Pointer to Ps6000Usb_GetValuesBulkAsync */
            public IntPtr pfPs6000Usb_GetNoOfCaptures;                 /* Pointer to Ps6000Usb_GetNoOfCaptures */
            public IntPtr pfPs6000Usb_Stop;                            /* Pointer to Ps6000Usb_Stop */
            public IntPtr pfPs6000Usb_SetNoOfCaptures;                 /* Pointer to Ps6000Usb_SetNoOfCaptures */
            public IntPtr pfPs6000Usb_SetWaveformLimiter;              /* Pointer to Ps6000Usb_SetWaveformLimiter */
            public IntPtr pfPs6000Usb_EnumerateUnits;                  /* Pointer to Ps6000Usb_EnumerateUnits */
            public IntPtr pfPs6000Usb_SetExternalClock;                /* Pointer to Ps6000Usb_SetExternalClock */
            public IntPtr pfPs6000Usb_PingUnit;                        /* Pointer to Ps6000Usb_PingUnit */
        }

        /// <summary>
        /// Size of each unit-info text buffer in DataParams_t. Keep it equal to the fixed buffer
        /// lengths above.
        /// </summary>
        const int GET_UNIT_INFO_BUFFER_SIZE = 16;

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phbalReg_Ps6000Usb_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams);
        public Status_t Init()
        {
            // Same size handshake as RdFpga, using this struct's marshalled size.
            return (Status_t)phbalReg_Ps6000Usb_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }
        public Status_t Init(int wDataParamSize)
        {
            return (Status_t)phbalReg_Ps6000Usb_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize);
        }

        DataParams_t[] m_DataParamsInt;

        public Ps6000Usb()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinned for the lifetime of the object so the native side keeps a stable address.
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }
        ~Ps6000Usb()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }

        /// <summary>
        /// Reads bytes up to the first zero or maxLength, whichever comes first, and widens each
        /// byte to a char as Latin-1. For example, "6.1\0xx" with maxLength 16 gives "6.1". With no
        /// zero byte, all maxLength bytes are used. A zero first byte gives "".
        /// </summary>
        unsafe private string ByteArrayToString(byte* arr, int maxLength)
        {
            char[] charArr = null;
            int iIndex = maxLength;

            //find the string end if earlier (0)
            for (int iSt=0; iSt<maxLength; iSt++)
            {
                if (arr[iSt] == 0)
                {
                    iIndex = iSt;
                    break;
                }
            }

            // Sized to the terminated length, so the bytes after the terminator are never copied.
            charArr = new char[iIndex];
            for (int iSt=0; iSt<iIndex; iSt++)
            {
                charArr[iSt] = (char)arr[iSt];
            }
            return new string(charArr);
        }

        unsafe public string VersionString
        { 
            get  
            {
                // Takes the fields' address from element zero of the array. The array is already
                // pinned by the GCHandle, so fixed adds no relocation risk here.
                fixed(DataParams_t* pInt = &(m_DataParamsInt[0]))
                {
                    // Builds one line with a space-prefixed "Name:value" pair per field. Variant,
                    // batch and calibration fields are not included.
                    String strTmp = "";
                    strTmp += " DriverVersion:" + DriverVersion;
                    strTmp += " USBVersion:" + USBVersion;
                    strTmp += " HardwareVersion:" + HardwareVersion;
                    strTmp += " KernelVersion:" + KernelVersion;
                    strTmp += " DigitalHardwareVersion:" + DigitalHardwareVersion;
                    strTmp += " AnalogueHardwareVersion:" + AnalogueHardwareVersion;
                    strTmp += " FirmwareVersion1:" + FirmwareVersion1;
                    strTmp += " FirmwareVersion2:" + FirmwareVersion2;
                    return strTmp;
                } 
            } 
        }
    }
}
