using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the ContactLAB lab instrument driver.
    /// </summary>
    public class ContactLAB : Generic
    {
        #region Constants
        /// <summary>
        /// Length of each fixed version, board and serial field. It affects the struct layout.
        /// </summary>
        private const int VERSION_SIZE = 20;
        /// <summary>
        /// Length of the fixed error-message field. It is part of the struct size.
        /// </summary>
        private const int ERROR_MESSAGE_SIZE = 1000;
        #endregion
    
        #region Dll-Imports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_ContactLAB_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the ContactLab BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            // Passes the marshalled struct size so it can be checked against the native layout.
            return phbalReg_ContactLAB_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }
        #endregion

        #region Internals
        /// <summary>
        /// A one-element array pinned in the constructor.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public ContactLAB() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~ContactLAB()
        {
            // Releases the pin taken at construction.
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
        /// This structure holds the internal representation of the ContactLab BAL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_PROXILAB"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// The internal ProxiLab handle.
            /// </summary>
            public System.IntPtr pProxiLAB;
            /// <summary>
            /// Holds the board number of the ContactLab.
            /// </summary>
            public fixed byte bBoardNumber[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the hardware version of the ContactLab.
            /// </summary>
            public fixed byte bHardwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the version number of the installed ContactLab firmware.
            /// </summary>
            public fixed byte bFirmwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the version number of the installed ContactLab program.
            /// </summary>
            public fixed byte bSoftwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the serial number of the ContactLab.
            /// </summary>
            public fixed byte bContactLABSerial[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the last error message.
            /// </summary>
            public fixed byte bLastErrorMessage[ERROR_MESSAGE_SIZE]; // [1000]
        }
        #endregion
    }
}
