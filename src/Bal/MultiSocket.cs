using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the native multi-socket layer. Its Init takes no size, unlike most of the other
    /// wrappers here.
    /// </summary>
    public class MultiSocket : Generic
    {
        #region Dll-Imports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_MultiSocket_Init(ref DataParams_t m_pDataParams);

        #endregion

        #region Public members
        /// <summary>
        /// Initialises the MultiSocket BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            // Passes the first element of the pinned array by ref, so native state goes into the
            // same storage that DataParams reads.
            return phbalReg_MultiSocket_Init(ref m_DataParamsInt[0]);
        }
        #endregion

        #region Internals
        /// <summary>
        /// A one-element array, pinned in the constructor, so that native code keeps a stable
        /// address.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Constructor, creates a pinned instance of the internal <see cref="DataParams_t"/> structure.
        /// </summary>
        public MultiSocket() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~MultiSocket()
        {
            // The pin is held from construction until the finaliser releases it.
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
        /// This structure holds the internal representation of the MultiSocket BAL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_GENERIC"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// Send Timeout in [ms].
            /// </summary>
            public ushort wTxTimeout;
            /// <summary>
            /// Receive Timeout in [ms].
            /// </summary>
            public ushort wRxTimeout;
            /// <summary>
            /// Points to an instance of type <see cref="SocketAddress_t"/> containing the settings of the host system.
            /// </summary>
            public System.IntPtr pHost;
            /// <summary>
            /// Pointer to an instance of type <see cref="SocketAddress_t"/> containing the settings of the sending port (usually the host's local side).
            /// </summary>
            public System.IntPtr pSendPort;
            /// <summary>
            /// Pointer to an instance of type <see cref="SocketAddress_t"/> containing the settings of the receiving port (usually the host's remote side).
            /// </summary>
            public System.IntPtr pRecvPort;
            /// <summary>
            /// Contains the sending socket's internal file descriptor.
            /// </summary>
            public uint dwSendFd;
            /// <summary>
            /// Contains the receiving socket's internal file descriptor.
            /// </summary>
            public uint dwRecvFd;
        }
        #endregion
    }
}
