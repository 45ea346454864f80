using System.Runtime.InteropServices;

namespace BraviNor.HalContact
{
    /// <summary>
    ///  This class exposes the Hal functions of the Micropross controller trough class methods.
    /// </summary>
    public class Micropross : Generic
    {
        #region Delegates
        /// <summary>
        /// Prototype for a function that is called when a BAL timeout occured.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate Status_t BalTimeoutDelegate(System.IntPtr pContext, byte bCouplerNumber);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort BalTimeoutNativeDelegate(System.IntPtr pContext, byte bCouplerNumber);
        #endregion

        #region DataStructs

        /// <summary>
        /// This structure holds all Micropross specific values.
        /// This structure is initialized by the phhalHwContact_Micropross_Init function.
        /// It can't be directly accessed but must be provided as parameter for the HAL and BAL functions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Pack = 1 and the field order must match the native struct exactly, because Init
            /// receives its size and address.
            /// </summary>
            public ushort wId; /**< Layer ID for this structure*/
            public System.IntPtr pBalDataParams; /**< Pointer to a BAL component to use for communication with the coupler (or simulator) */
            /// <summary>
            /// Unlike the RdScr01 struct, ATR length comes before the ATR array here. The two
            /// layouts are not interchangeable.
            /// </summary>
            public uint wATRLength; /**< Answer to reset; first byte is ATR length */
            public fixed byte pATR[33]; /**< Answer to reset; array */
            public System.IntPtr pTxBuffer;  /**< Pointer to tx buffer as used by wTxBufLen */
            public ushort wTxBufSize; /**< Size of tx buffer in bytes */
            public ushort wTxBufLen; /**< Length of valid data in tx buffer */
            public System.IntPtr pRxBuffer;  /**< Pointer to rx buffer as used pRxBufStartPos */
            public ushort wRxBufSize; /**< Size of rx buffer in bytes */
            public ushort wRxBufLen; /**< Length of valid data in rx buffer */
            public ushort wRxBufStartPos;  /**< Start position in the RxBuffer */
            public ushort wTxBufStartPos;  /**< Start position in the TxBuffer */
            public uint dwNumExpectedBytes; /** < Number of expected bytes in the response. */
            public byte bProtocolType; /**< 1 for T=1 and 0 for T=0 */
            public uint dwI2CRxPollingTimeoutMs; /**< Timeout value for reception over I2C layer, that is used/adapted in HAL exchange during polling state. */
            /// <summary>
            /// The shadow size of SHADOW_COUNT uint entries is part of the native layout.
            /// </summary>
            public fixed uint wCfgShadow[SHADOW_COUNT];
            public ushort wTimingMode;	/**< Current timing mode (see 'Values for wTimingMode' below) */
            public byte bTimeoutUnit; /**< Flag indicating if the timeout is given in ETU or in absolute time */
            public ulong qwTiming_ns; /**< Current timing value in nanoseconds (0..281474976710655) */
            public ushort wAdditionalInfo;  /**< Additional information to guide the HAL what to do exactly (see \ref baladditionalinfo "BAL Additional Info" constants).  */
            public ushort wFieldOffTime;  /**< Time to wait with switched off field. */
            public byte bRfResetAfterTo;	/**< When timeout occured, setting this value to #PH_HALHWCONTACT_MICROPROSS_RF_RESET_ENABLE will enable field OFF/ON */
            private System.IntPtr pIntBuffer;
            private ushort wIntBufferSize;
            private ushort wIntBufferLen;
            public byte bCouplerNumber; /**< Number of the coupler to be connected */
            public uint dwGuardTimeEtu; /**< Minimum waiting time in ETU between two commands */
            public uint dwGuardTimeClk; /**< Minimum waiting time in carrier clock cooycles between two command */
            public ushort wCouplerResourceId; /**< The current resource Id of the coupler. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bSerialNumber[SERIAL_NUMBER_SIZE]; /**< Coupler hardware serial number. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bDeviceFamily[VERSION_STR_SIZE]; /**< Nonvolatile Memory Device Family Code, e.g. "MPN0201". Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig.*/
            public fixed byte bDeviceReferenceWithinFamily[VERSION_STR_SIZE]; /**< Nonvolatile Memory Device reference within Family, 0xFFFF if not set. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig.*/
            public fixed byte bMotherboardSystemVersion[VERSION_STR_SIZE]; /**< Version of the motherboard system FW, e.g. "MPB0216E". Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bMotherboardBootVersion[VERSION_STR_SIZE]; /**< Version of the motherboard boot FW, e.g. "MPB0215E". Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig.*/
            public fixed byte bCouplerName[COUPLER_NAME_SIZE]; /**< Name of the NFC Coupler, e.g. "MR95SE1" including zero terminator. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bCouplerSerialNumber[COUPLER_SERIAL_NUMBER_SIZE]; /**< Serial number of the NFC Coupler. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bCouplerRevision[COUPLER_REVISION_SIZE]; /**< Revision of the NFC Coupler, e.g. "D_B_A" including zero terminator. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bCouplerDriverVersion[VERSION_STR_SIZE]; /**< Version of the NFC Coupler driver, e.g. "04.23". Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public ushort wCouplerFPGAVersion; /**< Version of the NFC Coupler FPGA. Valid after \ref phhalHwContact_Micropross_Cmd_CouplerConfig. */
            public fixed byte bCouplerCalibrationDate[COUPLER_CALC_DATE_SIZE];  /**< byte representation of the date and time of the last calibration, YYYY:MM:DD:HH hex. */
            public uint dwScenarioID; /**< GUID of the scenario as used by the coupler API (DLL) */
            public fixed byte bSpyFilename[MAX_SPY_FILENAME_SIZE]; /**< Buffer for the name of spy message as specified by user (full path not used) */
            public System.IntPtr SpyThreadHandle; /**< Internal handle to the thread that is used for receiving coupler data */
            public System.IntPtr GEvtFinished; /**< Event used for synchronization between the coupler driver and the device */
            public System.IntPtr GEvtReady; /**< Event used for data reception contoll inside the device */
            public byte bCommunicationChannel;  /**< communication channel: I2C (\ref PHHAL_HW_MICROPROSS_BAL_I2C) or USB (\ref PHHAL_HW_MICROPROSS_BAL_USB) */
            public ushort wSlaveAddress;  /**< I2C bus address of the Micropross deivce (used by BAL) */
            public uint dwTHighScl;  /**< Minimum number of clock cycles that the SCL has to stay high */
            public uint dwTLowScl;  /**< Minimum number of clock cycles that the SCL has to stay low */
            public uint dwTSuDat;  /**< Minimum number of clock cycles between the SDA edge change and the SCL "High" state */
            public uint dwTHdDat;  /**< Minimum number of clock cycles between the SCL "low" state and the SDA edge change */
            public System.IntPtr pBalTimeoutHandling; /**< Pointer to a function that is called when a BAL timeout occured. */
            public System.IntPtr pBalTimeoutHandlingContext; /**< Pointer to a context that is passed to the timeout handling function. */
        };
        #endregion

        #region Enums

        /// <summary>
        /// Used by the \ref phhalHwContact_I2C_SetConfig function to
        /// specify the configuration type.
        /// </summary>
        public enum Config : int
        {
            COUPLER_NUMBER = 57344,
            I2C_PARAMETER_ADDRESS_WIDTH = 57345,
            I2C_PARAMETER_RX_TIMEOUT = 57346,
            I2C_PARAMETER_TX_TIMEOUT = 57347,
            I2C_PARAMETER_TSU_DAT = 57348,
            I2C_PARAMETER_THD_DAT = 57349,
            I2C_PARAMETER_TSU_STA = 57350,
            I2C_PARAMETER_THD_STA = 57351,
            I2C_PARAMETER_TSU_STO = 57352,
            I2C_PARAMETER_THIGH_SCL = 57353,
            I2C_PARAMETER_TLOW_SCL = 57354,
            I2C_PARAMETER_AUTO_NACK = 57355
        }

        /// <summary>
        /// Enum values are sent as the ushort wDateFormat parameter of Cmd_EnableSpy.
        /// </summary>
        public enum DateFormat : int
        {
            EXTERNAL_CLOCK = 1,
            INTERNAL_CLOCK = 2,
        }

        /// <summary>
        /// Used by the \ref phhalHwContact_CheckLicense function.
        /// </summary>
        public enum License : byte
        {
            /// <summary>
            /// Cmd_CouplerCheckLicense widens these byte values to uint for the native call.
            /// </summary>
            LICENSE_EXT_SPY = 7,
            LICENSE_I2C = 8,
            LICENSE_IO_ANALOG = 17,
        }

        public enum I2CAddressWidth : int
        {
            WIDTH_7BIT = 0,
            WIDTH_10BIT = 1
        }

        #endregion

        #region ExternalFunctions
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Init(
                ref DataParams_t pDataParams,
                ushort wSizeOfDataParams,
                System.IntPtr pBalDataParams,
                System.IntPtr pTxBuffer,
                ushort wTxBufSize,
                System.IntPtr pRxBuffer,
                ushort wRxBufSize,
                System.IntPtr pInternalBuffer,
                ushort wInternalBufferLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_EnableSpy(
                System.IntPtr pDataParams,
                uint dwEventMask,
                [In] char[] pFileName,
                ushort wDateFormat);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_DisableSpy(
                System.IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_SimAtrString(
                System.IntPtr pDataParams,
                [In] char[] pAtrString);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_OpenScenario(
                System.IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_ExecuteScenario(
                System.IntPtr pDataParams,
                uint dwTimeout);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_CloseScenario(
                System.IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_AddToScenario(
               System.IntPtr pDataParams,
               [In] char[] pAction,
               ushort wActionLength,
               [In] char[] pParameter,
               ushort wParameterLength);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_GetRxBuffer(
               System.IntPtr pDataParams,
               ref System.IntPtr ppRxBuffer,
               ref ushort pRxLength);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_SetBalTimeoutHandler(
               System.IntPtr pDataParams,
               System.IntPtr pBalTimeoutHandling,
               System.IntPtr pContext);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHwContact_Micropross_Cmd_CouplerCheckLicense(
               System.IntPtr pDataParams,
               uint dwLicenseId,
               ref int pValidLicense);
        #endregion

        #region publicFunctions


        /// <summary>
        /// Allocates the three exchange buffers, pins them and hands their addresses to the native
        /// layer. Calling Init again frees the previous pins first, so only the latest buffers stay
        /// fixed in memory. Example: tx 256 and rx 300 give an internal buffer of 2*300+32 = 632
        /// bytes and an rx buffer of 302 bytes.
        /// </summary>
        public Status_t Init(Bal.Generic pBal, int wTxBufferSize, int wRxBufferSize)
        {
            int reservedSize = 0;
            // The internal buffer is twice the larger of the two exchange buffers plus
            // RESERVED_BUFFER_LEN. It is capped at 65535 because its length is passed to the
            // native call as a ushort.
            if ((2 * System.Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN) > 65535)
            {
                reservedSize = 65535;
            }
            else
            {
                reservedSize = 2 * System.Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN;
            }
            // Two extra rx bytes (RESERVED_BUFFER_CRC_LEN) are reserved. The total is capped at
            // 65535 so that the ushort cast below does not wrap.
            if ((wRxBufferSize + RESERVED_BUFFER_CRC_LEN) > 65535)
            {
                wRxBufferSize = 65535;
            }
            else
            {
                wRxBufferSize += RESERVED_BUFFER_CRC_LEN;
            }
            // Releases pins from an earlier Init before new arrays replace them, so the old arrays
            // can be collected.
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }
            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }
            if (m_pIntBuffer.IsAllocated)
            {
                m_pIntBuffer.Free();
            }


            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];
            m_bIntBuffer = new byte[reservedSize];

            // The arrays are pinned because the native layer keeps these addresses in DataParams_t
            // after Init returns. Without the pins the GC could move them.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            m_pIntBuffer = GCHandle.Alloc(m_bIntBuffer, GCHandleType.Pinned);

            // The struct is passed by ref from the array pinned in the constructor, so its address
            // stays stable for later calls.
            return (Status_t)phhalHwContact_Micropross_Init(
                    ref m_DataParamsInt[0],
                    (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                    pBal.m_pDataParams,
                    m_pTxBuffer.AddrOfPinnedObject(),
                    (ushort)wTxBufferSize,
                    m_pRxBuffer.AddrOfPinnedObject(),
                    (ushort)wRxBufferSize,
                    m_pIntBuffer.AddrOfPinnedObject(),
                    (ushort)reservedSize);
        }

        /// <summary>
        /// Activates spy functionality.
        /// Detailed information: \ref PHHAL_HW_MICROPROSS_COMMANDS
        /// </summary>
        public Status_t Cmd_EnableSpy(
                uint dwEventMask,
                string pFilename,
                ushort wDateFormat)
        {
            // Appends a terminator because the native side reads a zero-terminated string. The
            // char[] is marshalled with the default ANSI charset, one byte per char.
            pFilename += "\0";
            char[] charArray = pFilename.ToCharArray();
            return (Status_t)phhalHwContact_Micropross_Cmd_EnableSpy(
                    m_pDataParams,
                    dwEventMask,
                    charArray,
                    wDateFormat);
        }

        /// <summary>
        /// Stop running spy process.
        /// Detailed information: \ref PHHAL_HW_MICROPROSS_COMMANDS
        /// </summary>
        public Status_t Cmd_DisableSpy()
        {
            return (Status_t)phhalHwContact_Micropross_Cmd_DisableSpy(m_pDataParams);
        }

        public Status_t Cmd_SimAtrString(
                string pAtrString)
        {
            // Appends a zero terminator for the same reason as Cmd_EnableSpy.
            pAtrString += "\0";
            char[] charArray = pAtrString.ToCharArray();
            return (Status_t)phhalHwContact_Micropross_Cmd_SimAtrString(
                    m_pDataParams,
                    charArray);
        }

        public Status_t Cmd_OpenScenario()
        {
            return (Status_t)phhalHwContact_Micropross_Cmd_OpenScenario(m_pDataParams);
        }

        public Status_t Cmd_ExecuteScenario(uint dwTimeout)
        {
            return (Status_t)phhalHwContact_Micropross_Cmd_ExecuteScenario(
                    m_pDataParams,
                    dwTimeout);
        }

        public Status_t Cmd_CloseScenario()
        {
            return (Status_t)phhalHwContact_Micropross_Cmd_CloseScenario(m_pDataParams);
        }

        /// <summary>
        /// Adds one scenario step; both strings are sent zero-terminated.
        /// </summary>
        public Status_t Cmd_AddToScenario(
                string action,
                string pParameter)
        {
            // The lengths passed below count the terminator. For example, "abc" is sent with
            // length 4.
            char[] charArray = (action + "\0").ToCharArray();
            char[] paramArray = (pParameter + "\0").ToCharArray();

            return (Status_t)phhalHwContact_Micropross_Cmd_AddToScenario(
                    m_pDataParams,
                    charArray,
                    (ushort)charArray.Length,
                    paramArray,
                    (ushort)paramArray.Length);
        }

        /// <summary>
        /// Copies the native receive data into a new managed array, so the result stays valid after
        /// later exchanges. The status is returned even when no data is copied.
        /// </summary>
        public Status_t Cmd_GetRxBuffer(out byte[] pRxBuffer)
        {
            Status_t status;
            ushort wRxLength = 0;
            System.IntPtr unmanagedPointer = System.IntPtr.Zero;

            status = (Status_t)phhalHwContact_Micropross_Cmd_GetRxBuffer(m_pDataParams, ref unmanagedPointer, ref wRxLength);

            // A null pointer or a zero length gives a null array rather than an empty one.
            if (unmanagedPointer != System.IntPtr.Zero && wRxLength > 0)
            {
                pRxBuffer = new byte[wRxLength];
                Marshal.Copy(unmanagedPointer, pRxBuffer, 0, wRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return status;
        }

        /// <summary>
        /// Registers a native callback that receives the given context as a GCHandle IntPtr. The
        /// callback can recover the object with GCHandle.FromIntPtr.
        /// </summary>
        public Status_t Cmd_SetBalTimeoutHandler(BalTimeoutDelegate pBalTimeoutHandling, object context)
        {
            // Frees the previous context handle so that repeated registration does not leave
            // handles allocated.
            if (contextHandle.IsAllocated)
            {
                contextHandle.Free();
            }

            contextHandle = GCHandle.Alloc(context);
            // Keeps a reference to the delegate. The native layer holds only a function pointer,
            // which does not stop the GC from collecting the delegate.
            m_BalTimeoutHandler = pBalTimeoutHandling;
            m_BalTimeoutNative = (pContext, bCouplerNumber) => m_BalTimeoutHandler(pContext, bCouplerNumber);

            return (Status_t)phhalHwContact_Micropross_Cmd_SetBalTimeoutHandler(
                    m_pDataParams,
                    Marshal.GetFunctionPointerForDelegate(m_BalTimeoutNative),
                    (System.IntPtr)contextHandle);
        }

        /// <summary>
        /// pValidLicense stays 0 unless the native call returns the default (success) status.
        /// </summary>
        public Status_t Cmd_CouplerCheckLicense(
                Micropross.License licenseId,
                out int pValidLicense)
        {
            pValidLicense = 0;
            int valid = 0;
            ushort status = phhalHwContact_Micropross_Cmd_CouplerCheckLicense(
                    m_pDataParams,
                    (byte)licenseId,
                    ref valid);
            // The default Status_t cast to ushort is the value treated as success here.
            if (status.Equals((ushort)new Status_t()))
                pValidLicense = valid;

            return (Status_t)status;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Pins a one-element array so the struct has a fixed address for as long as this object
        /// lives.
        /// </summary>
        public Micropross()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases every pin and the callback context handle. Until finalization these objects
        /// stay fixed in memory.
        /// </summary>
        ~Micropross()
        {
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }
            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }
            if (m_pIntBuffer.IsAllocated)
            {
                m_pIntBuffer.Free();
            }

            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }

            if (contextHandle.IsAllocated)
            {
                contextHandle.Free();
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Returns currently used DataParams struct.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy of the struct. Changes to the copy reach the native layer only after
            // being assigned back through the setter.
            get
            {
                return m_DataParamsInt[0];
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }
        /// <summary>
        /// Reads at most maxLength bytes and stops at the first zero. Each byte is mapped directly
        /// to a char.
        /// </summary>
        private unsafe string ByteArrayToString(byte* arr, int maxLength)
        {
            char[] charArr = null;
            int idx = maxLength;

            for (int i = 0; i < maxLength; ++i)
            {
                if (arr[i] == 0)
                {
                    idx = i;
                    break;
                }
            }

            charArr = new char[idx];

            for (int i = 0; i < idx; ++i)
            {
                charArr[i] = (char)arr[i];
            }

            return new System.String(charArr);
        }
        #endregion
        #region privateVariables
        private byte[] m_bTxBuffer;
        private GCHandle m_pTxBuffer;

        private byte[] m_bRxBuffer;
        private GCHandle m_pRxBuffer;

        private byte[] m_bIntBuffer;
        private GCHandle m_pIntBuffer;
        private GCHandle contextHandle;
        private BalTimeoutDelegate m_BalTimeoutHandler;
        private BalTimeoutNativeDelegate m_BalTimeoutNative;
        private DataParams_t[] m_DataParamsInt;
        #endregion

        #region defines

        /// <summary>
        /// Value is in milliseconds.
        /// </summary>
        public const int DEFAULT_TIMEOUT_MS = 5;

        /// <summary>
        /// These sizes fix the layout of DataParams_t. Changing one changes the struct size
        /// reported to Init.
        /// </summary>
        const int SHADOW_COUNT = 104;
        const int RESERVED_BUFFER_LEN = 32;
        const int RESERVED_BUFFER_CRC_LEN = 2;
        const int SERIAL_NUMBER_SIZE = 16;
        const int VERSION_STR_SIZE = 8;
        const int COUPLER_NAME_SIZE = 7;
        const int COUPLER_SERIAL_NUMBER_SIZE = 9;
        const int COUPLER_REVISION_SIZE = 5;
        const int COUPLER_CALC_DATE_SIZE = 4;
        const int MAX_SPY_FILENAME_SIZE = 256;

        #endregion
    }
}
