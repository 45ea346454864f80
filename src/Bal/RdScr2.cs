using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the RdScr2 reader board. Its enumeration buffer is pinned and owned by this object.
    /// </summary>
    public class RdScr2 : Generic
    {
        #region Dll-Imports
        /// <summary>
        /// The enumeration buffer is passed as a raw pointer together with its size, so it must
        /// stay pinned while the native side may use it.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_RdScr2_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, ushort wEnumBufSize, System.IntPtr EnumBuffer);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the RdScr2 BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init(ushort EnumBufSize)
        {
            // A repeated Init frees the previous enumeration buffer before allocating a new one.
            if (m_pEnumBuffer.IsAllocated)
            {
                m_pEnumBuffer.Free();
            }
            // The size comes from the caller as a ushort, so it is at most 65535. A size of zero
            // gives an empty array.
            m_bEnumBuffer = new byte[EnumBufSize];
            m_pEnumBuffer = GCHandle.Alloc(m_bEnumBuffer, GCHandleType.Pinned);
            // The buffer is pinned before this call, and its address is handed over together with
            // the same size.
            return phbalReg_RdScr2_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), EnumBufSize, m_pEnumBuffer.AddrOfPinnedObject());
        }
        #endregion

        #region Internals
        /// <summary>
        /// Kept as a field so the array stays reachable alongside its pin.
        /// </summary>
        private byte[] m_bEnumBuffer;
        /// <summary>
        /// Holds the pin on the enumeration buffer. It is allocated only once Init has run.
        /// </summary>
        private GCHandle m_pEnumBuffer;

        /// <summary>
        /// A one-element array that the constructor pins for the native side.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public RdScr2() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~RdScr2()
        {
            // The finaliser releases both pins. Each is checked first, because the enumeration
            // buffer exists only after Init.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
            if (m_pEnumBuffer.IsAllocated)
            {
                m_pEnumBuffer.Free();
            }
        }

        /// <summary>
        /// The <see cref="DataParams_t"/> struct used for configuring the Generic's behaviour.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }
        #endregion

        #region Structures within this Binding
        /// <summary>
        /// This structure holds the internal representation of the RdSC2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_GENERIC"/>.
            /// </summary>
            public ushort wId;
            /// <summary>Specifies the connection speed.Therefore the value for dwBitRate MUST be
            /// one of the following:
            /// <ul>
            /// <li> PH_BAL_SCR2_INTERFACE_SPEED_UART9600
            /// <li> PH_BAL_SCR2_INTERFACE_SPEED_UART19200
            /// <li> PH_BAL_SCR2_INTERFACE_SPEED_UART38400
            /// <li> PH_BAL_SCR2_INTERFACE_SPEED_UART57600
            /// <li> PH_BAL_SCR2_INTERFACE_SPEED_UART115200
            /// </ul>
            /// </summary>
            public uint dwBitRate;
            /// <summary>Specifies the BAL dependant timeout value [ms] to use for the
            /// connection.
            /// </summary>
            public uint dwTimeoutValue;
            /// <summary>Connection handle: This variable needs the PC/SC 1.3.1 library Handle</summary>
            public System.IntPtr pLibraryHandle;
            /// <summary>Pointer to the enumerate function
            /// </summary>
            public System.IntPtr pfEnumerate;
            /// <summary>Pointer to the init function used when initalising the connection
            /// </summary>
            public System.IntPtr pfInit;
            /// <summary>Pointer to the close function used when closing the connection
            /// </summary>
            public System.IntPtr pfClose;
            /// <summary>Pointer to the sleep function used when sending the MCU to sleep
            /// mode
            /// </summary>
            public System.IntPtr pfSleep;
            /// <summary>Pointer to the raw exchange function used when communicating with the
            /// connected device
            /// </summary>
            public System.IntPtr pf7816RawExchange;
            /// <summary>Pointer to the raw activate function used when activating the SAM
            /// communication
            /// </summary>
            public System.IntPtr pf7816RawActivate;
            /// <summary>Pointer to the set parameter function used when setting the SAM
            /// communication parameter raw
            /// </summary>
            public System.IntPtr pf7816SetParameter;
            /// <summary>Pointer to the IO port enable function used when connecting the IO
            /// ports
            /// </summary>
            public System.IntPtr pfControlIOPort;
            /// <summary>Pointer to the VCC control function used when setting the VCC
            /// </summary>
            public System.IntPtr pfSetVcc;
            /// <summary>Pointer to the power off reset function used when power off resetting
            /// the MCU/SAM
            /// </summary>
            public System.IntPtr pfPoweroffReset;
            /// <summary>Pointer to the 7816 activate function used when activate a 7816 SAM communication
            /// </summary>
            public System.IntPtr pf7816Activate;
            /// <summary>Pointer to the 7816 deactivate function used when deactivate a 7816
            /// SAM communication
            /// </summary>
            public System.IntPtr pf7816Deactivate;
            /// <summary>Pointer to the 7816 get ATR function
            /// </summary>
            public System.IntPtr pf7816GetAtr;
            /// <summary>Pointer to the 7816 echange function
            /// </summary>
            public System.IntPtr pf7816Exchange;
            /// <summary>Pointer to the 7816 get parameter function
            /// </summary>
            public System.IntPtr pf7816GetParameter;
            /// <summary>Pointer to the I2C set slave address function used when setting the
            /// I2C slave address
            /// </summary>
            public System.IntPtr pfI2CSetSlaveParameter;
            /// <summary>Pointer to the comm IF config function
            /// </summary>
            public System.IntPtr pfSetCommIfConfig;
            /// <summary>Pointer to the I2C send data function used when sending data via I2C
            /// </summary>
            public System.IntPtr pfI2CSendData;
            /// <summary>Pointer to the I2C read data function used when reading data via I2C
            /// </summary>
            public System.IntPtr pfI2CReadData;
            /// <summary>Pointer to the I2C set paramters function used when setting parameters
            /// via I2C
            /// </summary>
            public System.IntPtr pfI2CSetParameter;
            /// <summary>Pointer to the SPI set parameters function used when setting parameters
            /// via SPI
            /// </summary>
            public System.IntPtr pfSpiSetParameter;
            /// <summary>Pointer to the SPI get parameters function used when getting parameters
            /// via SPI
            /// </summary>
            public System.IntPtr pfSpiGetParameter;
            /// <summary>Pointer to the SPI protocol activate function
            /// </summary>
            public System.IntPtr pfSpiProtocolActivate;
            /// <summary>Pointer to the SPI protocol deactivate function
            /// </summary>
            public System.IntPtr pfSpiProtocolDeactivate;
            /// <summary>Pointer to the SPI protocol exchange function
            /// </summary>
            public System.IntPtr pfSpiProtocolExchange;
            /// <summary>Pointer to the SPI raw exchange function
            /// </summary>
            public System.IntPtr pfSpiRawExchange;
            /// <summary>Pointer to the SPI raw send function
            /// </summary>
            public System.IntPtr pfSpiRawSend;
            /// <summary>Pointer to the SPI raw read function
            /// </summary>
            public System.IntPtr pfSpiRawRead;
            /// <summary>Pointer to the trigger set port 1 function
            /// </summary>
            public System.IntPtr pfTriggerSetPort1;
            /// <summary>Pointer to the trigger set port 2 function
            /// </summary>
            public System.IntPtr pfTriggerSetPort2;
            /// <summary>Pointer to the trigger set ICC value function
            /// </summary>
            public System.IntPtr pfTriggerSetIccValue;
            /// <summary>Pointer to the trigger set VTP value function
            /// </summary>
            public System.IntPtr pfTriggerSetVtpValue;
            /// <summary>Pointer to the trigger set HW interface wait 1 function
            /// </summary>
            public System.IntPtr pfTriggerSetHwInterfaceWait1;
            /// <summary>Pointer to the trigger set HW interface wait 2 function
            /// </summary>
            public System.IntPtr pfTriggerSetHwInterfaceWait2;
            /// <summary>Pointer to the TDA clear triggers function
            /// </summary>
            public System.IntPtr pfTdaClearTriggers;
            /// <summary>Pointer to the TDA set trigger function
            /// </summary>
            public System.IntPtr pfTdaSetTrigger;
            /// <summary>Pointer to the TDA start function
            /// </summary>
            public System.IntPtr pfTdaStart;
            /// <summary>Pointer to the TDA stop function
            /// </summary>
            public System.IntPtr pfTdaStop;
            /// <summary>Pointer to the TDA get status function
            /// </summary>
            public System.IntPtr pfTdaGetStatus;
            /// <summary>Pointer to the ext I2C enabled function
            /// </summary>
            public System.IntPtr pfExtI2CEnabled;
        }
        #endregion
    }
}
