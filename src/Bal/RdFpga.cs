using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Managed holder for the native RdFpga parameter block. The block lives in a one-element array
    /// that stays pinned for the object's lifetime, so native code can keep its address between
    /// calls.
    /// </summary>
    public class RdFpga: Generic
    {
        public enum Config
        {
            ADDITIONAL_INFO = 0xE000            /* Additional info */
        }
        /// <summary>
        /// Pack = 1 and field order must match the native structure exactly. Adding, removing or
        /// reordering a field shifts every later offset, and the size passed to Init changes with
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;                /* ID of the structure */
            public IntPtr pDeviceName;       /* Pointer to init param */

            /// <summary>
            /// Byte-sized open flag. Under Pack = 1 it is followed directly by the ushort, with no
            /// padding.
            /// </summary>
            public byte bPortOpen;           /* Port (com port) / device open/closed */
            public ushort wAdditionalInfo;  /* Storage for protocol and mode */

            public ushort wTimeout;          /* I/O operation timeout value, default value is */
                                             /* PHBAL_REG_SERIALTIMEOUT_DEFAULT (defined in phbalReg.h) */

            /* special parameters */
            public IntPtr pHandle; // HANDLE
            /// <summary>
            /// The native init fills this table of function pointers. Its entries, count and order
            /// must match the native layout; managed code only carries them.
            /// </summary>
            public IntPtr pfRdFpga_Open;                        /* Pointer to RdFpga_Open */
            public IntPtr pfRdFpga_Close;                       /* Pointer to RdFpga_Close */
            public IntPtr pfRdFpga_Init;                        /* Pointer to RdFpga_Init */
            public IntPtr pfRdFpga_SetParam;                    /* Pointer to RdFpga_SetParam */
            public IntPtr pfRdFpga_GetParam;                    /* Pointer to RdFpga_GetParam */
            public IntPtr pfRdFpga_ExchangeBits;                /* Pointer to RdFpga_ExchangeBits */
            public IntPtr pfRdFpga_SetTargetJoiner;             /* Pointer to RdFpga_SetTargetJoiner */
            public IntPtr pfRdFpga_SetJoinerReg;                /* Pointer to RdFpga_SetJoinerReg */
            public IntPtr pfRdFpga_GetJoinerReg;                /* Pointer to RdFpga_GetJoinerReg */
            public IntPtr pfRdFpga_LoadJoinerIniFile;           /* Pointer to RdFpga_LoadJoinerIniFile */
            public IntPtr pfRdFpga_ActivateField;               /* Pointer to RdFpga_ActivateField */
            public IntPtr pfRdFpga_DeactivateField;             /* Pointer to RdFpga_DeactivateField */
            public IntPtr pfRdFpga_HFPause;                     /* Pointer to RdFpga_HFPause */
            public IntPtr pfRdFpga_SetPotiPos;                  /* Pointer to RdFpga_SetPotiPos */
            public IntPtr pfRdFpga_SetDefaultPotiPos;           /* Pointer to RdFpga_SetDefaultPotiPos */
            public IntPtr pfRdFpga_GetPotiPos;                  /* Pointer to RdFpga_GetPotiPos */
            public IntPtr pfRdFpga_IncPotiPos;                  /* Pointer to RdFpga_IncPotiPos */
            public IntPtr pfRdFpga_DecPotiPos;                  /* Pointer to RdFpga_DecPotiPos */
            public IntPtr pfRdFpga_SetTimeoutValue;                  /* Pointer to RdFpga_SetTimeoutValue */
            public IntPtr pfRdFpga_GetTimeoutValue;                  /* Pointer to RdFpga_GetTimeoutValue */
            public IntPtr pfRdFpga_LoadPattern;             /* Pointer to RdFpga_LoadPattern */
            public IntPtr pfRdFpga_PlayPattern;             /* Pointer to RdFpga_PlayPattern */
            public IntPtr pfRdFpga_PlaySeqA;             /* Pointer to RdFpga_PlaySeqA */
            public IntPtr pfRdFpga_PlaySeqB;             /* Pointer to RdFpga_PlaySeqB */
            public IntPtr pfRdFpga_PlaySinus;             /* Pointer to RdFpga_PlaySinus */
            public IntPtr pfRdFpga_SelectTrigger;             /* Pointer to RdFpga_SelectTrigger */
            public IntPtr pfRdFpga_LabelReset;                 /* Pointer to RdFpga_LabelReset */
            public IntPtr pfRdFpga_LabelResetCounterReset;     /* Pointer to RdFpga_LabelResetCounterReset */
            public IntPtr pfRdFpga_LabelResetCounterResetSingleShot;     /* Pointer to RdFpga_LabelResetCounterResetSingleShot */
            public IntPtr pfRdFpga_LabelResetSingleShot;     /* Pointer to RdFpga_LabelResetSingleShot */
            public IntPtr pfRdFpga_LabelResetWithCommand;     /* Pointer to RdFpga_LabelResetWithCommand */
            public IntPtr pfRdFpga_ActivateFDTMeasurement;     /* Pointer to RdFpga_ActivateFDTMeasurement */
            public IntPtr pfRdFpga_GetFDT;                      /* Pointer to RdFpga_GetFDT */
            public IntPtr pfRdFpga_GetFDTFast;                  /* Pointer to RdFpga_GetFDTFast */
            public IntPtr pfRdFpga_ActivateAntiTearingMode;     /* Pointer to RdFpga_ActivateAntiTearingMode */
            public IntPtr pfRdFpga_ResonanceFrequenceTest;                      /* Pointer to RdFpga_ResonanceFrequenceTest */
            public IntPtr pfRdFpga_ActivateFDTMeasurementPICCtoPCD;               /* Pointer to RdFpga_ActivateFDTMeasurementPICCtoPCD */
            public IntPtr pfRdFpga_ActivateLMAMeasurement;               /* Pointer to RdFpga_ActivateLMAMeasurement */
            public IntPtr pfRdFpga_ActivateSequencerMode;               /* Pointer to RdFpga_ActivateSequencerMode */
            public IntPtr pfRdFpga_DeactivateModes;               /* Pointer to RdFpga_DeactivateModes */
            public IntPtr pfRdFpga_SetJoinerRxGain;             /* Pointer to RdFpga_SetJoinerRxGain */
            public IntPtr pfRdFpga_GetJoinerRxGain;             /* Pointer to RdFpga_GetJoinerRxGain */
            public IntPtr pfRdFpga_SetFDTPCDforActiveDS;                /* Pointer to RdFpga_SetFDTPCDforActiveDS */
            public IntPtr pfRdFpga_SetFDTPCDforDS;              /* Pointer to RdFpga_SetFDTPCDforDS */
            public IntPtr pfRdFpga_GetVersion;                  /* Pointer to RdFpga_GetVersion */
            public IntPtr pfRdFpga_GetRevision;                 /* Pointer to RdFpga_GetRevision */
            public IntPtr pfRdFpga_GetErrorCodes;               /* Pointer to RdFpga_GetErrorCodes */
            public IntPtr pfRdFpga_SetClockSource;              /* Pointer to RdFpga_SetClockSource */
            public IntPtr pfRdFpga_GetFirstResponse;            /* Pointer to RdFpga_GetFirstResponse */
            public IntPtr pfRdFpga_GetResponse;                 /* Pointer to RdFpga_GetResponse */
            public IntPtr pfRdFpga_GetIQTimeoutValue;           /* Pointer to RdFpga_GetIQTimeoutValue */
            public IntPtr pfRdFpga_SetIQTimeoutValue;           /* Pointer to RdFpga_SetIQTimeoutValue */
            public IntPtr pfRdFpga_GetTerminalId;           /* Pointer to RdFpga_GetTerminalId */
            public IntPtr pfRdFpga_ResetJoiner;             /* Pointer to RdFpga_ResetJoiner */
            public IntPtr pfRdFpga_LoadFilterFile;          /* Pointer to RdFpga_LoadFilterFile */
            public IntPtr pfRdFpga_ExchangeFPGACommand;          /* Pointer to RdFpga_ExchangeFPGACommand */
            public IntPtr pfRdFpga_ActivateTypeBMode;       /* Pointer to RdFpga_ActivateTypeBMode */
        } 

        /// <summary>
        /// Returns a raw native status code. The Init wrappers cast it to Status_t.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phbalReg_RdFpgaV6_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams);
        /// <summary>
        /// Passes the managed marshalled size of DataParams_t, so native init can compare it with
        /// its own structure size. It passes element zero of the pinned array by ref, so native
        /// code writes straight into the pinned storage.
        /// </summary>
        public Status_t Init()
        {
            return (Status_t)phbalReg_RdFpgaV6_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }
        /// <summary>
        /// Lets the caller give an explicit size, for example to probe a size check. A value above
        /// 65535 is truncated by the ushort cast.
        /// </summary>
        public Status_t Init(int wDataParamSize)
        {
            return (Status_t)phbalReg_RdFpgaV6_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize);
        }

        /// <summary>
        /// Always one element. An array is used because GCHandle pinning needs a reference object;
        /// a struct field could not be pinned.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        public RdFpga()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinned so m_pDataParams (AddrOfPinnedObject) stays valid across native calls and
            // garbage collections.
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }
        /// <summary>
        /// Releases the pin only once. IsAllocated guards against freeing twice or freeing a handle
        /// that was never set.
        /// </summary>
        ~RdFpga()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
        /// <summary>
        /// The getter returns a copy of the struct. Changes take effect only when the whole struct
        /// is assigned back through the setter.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }

    }
}
