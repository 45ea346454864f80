using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps instrument-bus devices. Transmit calls go through the base pointer m_pDataParams.
    /// </summary>
    public class Visa : Generic
    {
        #region Dll-Imports
        /// <summary>
        /// The int overload of Init passes the caller's size in place of the marshalled size.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_Visa_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams);
        /// <summary>
        /// The length is a ushort, so the managed wrapper limits arrays to 65535 bytes.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalReg_Visa_Cmd_Transmit(System.IntPtr pDataParams, ushort wOption, byte[] pTxBuffer, ushort wTxLength);
        /// <summary>
        /// The length is a uint here, so larger arrays can be sent.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalReg_Visa_Cmd_TransmitLarge(System.IntPtr pDataParams, ushort wOption, byte[] pTxBuffer, uint dwTxLength);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the Visa BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            // Uses the marshalled struct size.
            return phbalReg_Visa_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
        }

        /// <summary>
        /// Initialises the Visa BAL data structure.
        /// </summary>
        /// <param name="wDataParamSize">Size of the data structure</param>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init(int wDataParamSize)
        {
            // The int value is narrowed to ushort without a check. For example 65536 becomes 0.
            return phbalReg_Visa_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize);
        }

        /// <summary>
        /// Sends command to a VISA device, command length is restricted to 65535 bytes
        /// </summary>
        /// <param name="wOption">Specifies the transmit behaviour. See <see cref="BraviNor.Bal.Visa.EndMode"/> for possible values.</param>
        /// <param name="pTxBuffer">Pointer to array of at most 65535 bytes holding the data to send.</param>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Cmd_Transmit(int wOption, byte[] pTxBuffer)
        {
            // This check must come before the ushort cast. Without it, a 65536-byte array would be
            // sent with length 0. A null array throws here.
            if (pTxBuffer.Length > 65535) return new Status_t(Error_CompCode.BAL, Error_Param.PARAMETER_OVERFLOW);
            return phhalReg_Visa_Cmd_Transmit(m_pDataParams, (ushort)wOption, pTxBuffer, (ushort)pTxBuffer.Length);
        }

        /// <summary>
        /// Sends command to a VISA device, command length is restricted to 2^32-1 bytes
        /// </summary>
        /// <param name="wOption">Specifies the transmit behaviour. See <see cref="BraviNor.Bal.Visa.EndMode"/> for possible values.</param>
        /// <param name="pTxBuffer">Pointer to array of at most 4294967295 bytes holding the data to send.</param>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Cmd_TransmitLarge(int wOption, byte[] pTxBuffer)
        {
            // Array lengths are never negative, so the uint cast keeps the value.
            return phhalReg_Visa_Cmd_TransmitLarge(m_pDataParams, (ushort)wOption, pTxBuffer, (uint)pTxBuffer.Length);
        }
        #endregion

        #region Type Definitions
        /// <summary>
        /// Configuration items for the VISA BAL.
        /// </summary>
        new public enum Config
        {
            /// <summary>
            /// The next item takes the value 0xE001, so the order must not change.
            /// </summary>
            TERMCHAR = 0xE000, // Set the VISA port termchar -> see VISA specification
            ASRL_END_IN      // Set the VISA port Serial End Mode -> see VISA specification
        }

        /// <summary>
        /// End modes for receive. Serial Configuration.
        /// </summary>
        public enum EndMode
        {
            VI_ASRL_END_NONE = 0,
            VI_ASRL_END_LAST_BIT = 1,
            VI_ASRL_END_TERMCHAR = 2,
            VI_ASRL_END_BREAK    = 3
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
        public Visa() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~Visa()
        {
            // Releases the pin taken at construction.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// The <see cref="DataParams_t"/> struct used for configuring the Visa's behaviour.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }
        #endregion

        #region Structures within this Binding
        /// <summary>
        /// Pack = 1 with sequential layout must match the native struct. The two uint session
        /// fields sit between pointer fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_VISA"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// The port string to use for initialising the Visa tranceiver.
            /// </summary>
            public System.IntPtr pVisaPortString;
            /// <summary>
            /// The internal ViSesssion of the resource Manager.
            /// </summary>
            public uint defaultRM;
            /// <summary>
            /// The internal ViSession of the Visa object.
            /// </summary>
            public uint instr;
            /// <summary>
            /// Pointer to the BasicVisaClass.
            /// </summary>
            public System.IntPtr pHandle;
            /// <summary>
            /// Pointer to viOpenDefaultRM function
            /// </summary>
            public System.IntPtr pviOpenDefaultRM;
            /// <summary>
            /// Pointer to viOpen function
            /// </summary>
            public System.IntPtr pviOpen;
            /// <summary>
            /// Pointer to viClose function
            /// </summary>
            public System.IntPtr pviClose;
            /// <summary>
            /// Pointer to viFindRsrc function
            /// </summary>
            public System.IntPtr pviFindRsrc;
            /// <summary>
            /// Pointer to viFindNext function
            /// </summary>
            public System.IntPtr pviFindNext;
            /// <summary>
            /// Pointer to viRead function
            /// </summary>
            public System.IntPtr pviRead;
            /// <summary>
            /// Pointer to viWrite function
            /// </summary>
            public System.IntPtr pviWrite;
            /// <summary>
            /// Pointer to viSetAttribute function
            /// </summary>
            public System.IntPtr pviSetAttribute;
            /// <summary>
            /// Pointer to viGetAttribute function
            /// </summary>
            public System.IntPtr pviGetAttribute;
        }
        #endregion
    }
}
