using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the native socket layer that palI14443p4.Android talks through. Like MultiSocket,
    /// its Init takes no size.
    /// </summary>
    public class SocketWin : Generic
    {
        #region Dll-Imports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_SocketWin_Init(ref DataParams_t m_pDataParams);

        #endregion

        #region Public members
        /// <summary>
        /// Initialises the SocketWin BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            return phbalReg_SocketWin_Init(ref m_DataParamsInt[0]);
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
        public SocketWin() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~SocketWin()
        {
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
        /// This structure holds the internal representation of the SocketWin BAL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// Send and receive timeout in [ms].
            /// </summary>
            public ushort wTimeout;
            /// <summary>
            /// Contains the socket's internal file descriptor.
            /// </summary>
            public uint dwFd;
        }
        #endregion
    }
}
