using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the ProxiLAB lab instrument driver.
    /// </summary>
    public class ProxiLAB : Generic
    {
        #region Constants
        /// <summary>
        /// Length of each fixed version and serial field in the struct. Changing it changes the
        /// struct layout the native side expects.
        /// </summary>
        private const int VERSION_SIZE = 20;
        /// <summary>
        /// Length of the fixed error-message field. It is part of the marshalled struct size.
        /// </summary>
        private const int ERROR_MESSAGE_SIZE = 1000;
        #endregion
    
        #region Dll-Imports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_ProxiLAB_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the ProxiLab BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            // Passing the marshalled struct size lets the native side compare it with its own
            // layout.
            return phbalReg_ProxiLAB_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }
        #endregion

        #region Internals
        /// <summary>
        /// A one-element array, pinned so the native side can keep its address.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public ProxiLAB() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~ProxiLAB()
        {
            // Releases the pin taken in the constructor.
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
        /// This structure holds the internal representation of the ProxiLab BAL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_PROXILAB"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// The internal proxilab handle.
            /// </summary>
            public System.IntPtr pProxiLAB;
            /// <summary>
            /// Holds the Beta Tag information.
            /// </summary>
            public byte bIsBetaVersion;
            /// <summary>
            /// Holds the identification number of the ProxiLab revision.
            /// </summary>
            public uint bBoardRevision;
            /// <summary>
            /// Holds the hardware version of the ProxiLab.
            /// </summary>
            public fixed byte bHardwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the version number of the installed ProxiLab firmware.
            /// </summary>
            public fixed byte bFirmwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the version number of the installed ProxiLab program
            /// </summary>
            public fixed byte bSoftwareVersion[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the serial number of the ProxiLab.
            /// </summary>
            public fixed byte bProxiLABSerial[VERSION_SIZE]; // [20]
            /// <summary>
            /// Holds the last error message.
            /// </summary>
            public fixed byte bLastErrorMessage[ERROR_MESSAGE_SIZE]; // [1000]
        }
        #endregion
    }
}
