using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the RdScr01 reader board. Its initial Vcc and clock values are given at Init.
    /// </summary>
    public class RdScr01 : Generic
    {
        #region Dll-Imports
        /// <summary>
        /// The names of the last two parameters indicate the units: millivolts and kilohertz.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_RdScr01_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, uint dwInitVccmv, uint dwInitClockFrequencykHz);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the RdScr01 BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init(uint dwInitVccmv, uint dwInitClockFrequencykHz)
        {
            // The caller's Vcc and clock values are passed through unchecked, together with the
            // marshalled struct size.
            return phbalReg_RdScr01_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), dwInitVccmv, dwInitClockFrequencykHz);
        }
        #endregion

        #region Internals
        /// <summary>
        /// A one-element array pinned in the constructor, so native code sees a stable address.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public RdScr01() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~RdScr01()
        {
            // Releases the constructor's pin. No other buffers are held by this class.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// The <see cref="DataParams_t"/> struct used for configuring the Generic's behaviour.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }
        #endregion

        #region Structures within this Binding
        /// <summary>
        /// This structure holds the internal representation of the RdSC01.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_RDSCR01"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// The internal library handle.
            /// </summary>
            public System.IntPtr pLibraryHandle;
            /// <summary>
            /// This variable holds the bit rate.
            /// </summary>
            public uint dwBitRate;
            /// <summary>
            /// This variable holds the timeout value.
            /// </summary>
            public uint dwTimeoutValue;
            /// <summary>
            /// This variable holds the initial voltage for Vcc.
            /// </summary>
            public uint dwInitVccmv;
            /// <summary>
            /// This variable holds the initial clock frequency.
            /// </summary>
            public uint dwInitClockFrequencykHz;
            /// <summary>
            /// Hold the handle for the initialisation part of virtual functions.
            /// </summary>
            public System.IntPtr pfInitVF;
            /// <summary>
            /// Hold the handle for the close part of virtual functions.
            /// </summary>
            public System.IntPtr pfClose;
            /// <summary>
            /// Hold the handle for the sleep part of virtual functions.
            /// </summary>
            public System.IntPtr pfSleep;
            /// <summary>
            /// Hold the handle for the setting the baud rate part of virtual functions.
            /// </summary>
            public System.IntPtr pfRawSetBaudrate;
            /// <summary>
            /// Hold the handle for the exchange part of virtual functions.
            /// </summary>
            public System.IntPtr pfRawExchange;
            /// <summary>
            /// Hold the handle for the getting of a cold ATR part of virtual functions.
            /// </summary>
            public System.IntPtr pfRawGetColdAtr;
            /// <summary>
            /// Hold the handle for the getting of a warm ATR part of virtual functions.
            /// </summary>
            public System.IntPtr pfRawGetWarmAtr;
            /// <summary>
            /// Hold the handle for the set up of the UART frequency part of virtual functions.
            /// </summary>
            public System.IntPtr pfSetUartFreq;
            /// <summary>
            /// Hold the handle for the set up of the voltage for Vcc part of virtual functions.
            /// </summary>
            public System.IntPtr pfSetVcc;
            /// <summary>
            /// Hold the handle for the activation of the contact part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816Activate;
            /// <summary>
            /// Hold the handle for the deactivation of the contact part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816Deactivate;
            /// <summary>
            /// Hold the handle for the getting of the ATR part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816GetAtr;
            /// <summary>
            /// Hold the handle for the exchanging of data part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816Exchange;
            /// <summary>
            /// Hold the handle for the modification of the protocol part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816ModifyProtocol;
            /// <summary>
            /// Hold the handle for the modification of the timeout part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816ModifyTimeout;
            /// <summary>
            /// Hold the handle for the getting of the FDT part of virtual functions.
            /// </summary>
            public System.IntPtr pf7816GetFdt;
            /// <summary>
            /// Hold the handle for the I2C setting of the control byte part of virtual functions.
            /// </summary>
            public System.IntPtr pfI2CSetControlbyte;
            /// <summary>
            /// Hold the handle for the I/O configuration part of virtual functions.
            /// </summary>
            public System.IntPtr pfSetIoConfig;
            /// <summary>
            /// Hold the handle for sending data via I2C part of virtual functions.
            /// </summary>
            public System.IntPtr pfI2CSendData;
            /// <summary>
            /// Hold the handle for reading data via I2C part of virtual functions.
            /// </summary>
            public System.IntPtr pfI2CReadData;
            /// <summary>
            /// Hold the handle for setting up the I2C bit rate part of virtual functions.
            /// </summary>
            public System.IntPtr pfI2CSetBitrate;
            /// <summary>
            /// Hold the handle for setting up I2C parameters part of virtual functions.
            /// </summary>
            public System.IntPtr pfI2CSetParameter;
        }
        #endregion
    }
}
