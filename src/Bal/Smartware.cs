using System;
using System.Runtime.InteropServices;

namespace BraviNor.Bal
{
    /// <summary>
    /// Wraps the Smartware card test system driver.
    /// </summary>
    public class Smartware : Generic
    {
        #region Constants
        /// <summary>
        /// Length of the fixed MlosCfgBuffer field. It must match the native struct.
        /// </summary>
        private const int  MLOSCFG_BUFFERSIZE = 316;                   /**< Needed buffer size for the MlosCfgBuffer member. */
        /// <summary>
        /// Length of the fixed CardBuffer field. It must match the native struct.
        /// </summary>
        private const int  CARD_BUFFERSIZE = 396;                      /**< Needed buffer size for the CardBuffer member. */
        #endregion

        #region Dll-Imports
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phbalReg_Smartware_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams);
        #endregion

        #region Public members
        /// <summary>
        /// Initialises the Smartware BAL data structure.
        /// </summary>
        /// <returns>An instance of type <see cref="Status_t"/></returns>
        public Status_t Init()
        {
            // Passes the marshalled size of the packed struct, including both fixed buffers.
            return phbalReg_Smartware_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)));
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
        public Smartware() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Destructor, frees the internal structure.
        /// </summary>
        ~Smartware()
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
        /// This structure holds the internal representation of the Smartware BAL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            /// <summary>
            /// Component ID, always <see cref="PH_COMP_BAL_SMARTWARE"/>.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// The field order from here to the end must match the native struct exactly under Pack
            /// = 1.
            /// </summary>
            public System.IntPtr pLibraryHandleMlosCfg;
            public System.IntPtr pLibraryHandleCard;
            public System.IntPtr pLibraryHandleCardTm;
            public System.IntPtr pLibraryHandleCmt;
            /// <summary>
            /// The fixed buffers are stored inline, so their sizes move the offsets of every field
            /// after them.
            /// </summary>
            public fixed byte MlosCfgBuffer[MLOSCFG_BUFFERSIZE];  //[316]
            public fixed byte CardBuffer[CARD_BUFFERSIZE];  //[396]
            public uint instrumentNode;
            public System.IntPtr pfMlosCfgInit;                      /**< Holds the handle for the mlos CFG Init part of virtual functions. */
            public System.IntPtr pfMlosCfgStart;                    /**< Holds the handle for the mlos CFG start part of virtual functions. */
            public System.IntPtr pfMlosCfgEnd;                      /**< Holds the handle for the mlos CFG End part of virtual functions. */
            public System.IntPtr pfCardOpen;                        /**< Holds the handle for the smartware BAL card open function part of virtual functions. */
            public System.IntPtr pfCardClose;                       /**< Holds the handle for the smartware BAL card close function part of virtual functions. */
            public System.IntPtr pfCardReset;                       /**< Holds the handle for the smartware BAL card reset function part of virtual functions. */
            public System.IntPtr pfCardResetWarm;                       /**< Holds the handle for the smartware BAL card warm reset function part of virtual functions. */
            public System.IntPtr pfCardOff;                               /**< Holds the handle for the smartware BAL card off function part of virtual functions. */
            public System.IntPtr pfCardVcc;                           /**< Holds the handle for the smartware BAL set VCC function part of virtual functions. */
            public System.IntPtr pfCardSetClk;                      /**< Holds the handle for the smartware BAL set CLK function part of virtual functions. */
            public System.IntPtr pfCardSetFd;                      /**< Holds the handle for the smartware BAL set FD function part of virtual functions. */
            public System.IntPtr pfCardSetGetConfig;                /**< Holds the handle for the smartware BAL config function part of virtual functions. */
            public System.IntPtr pfCardExchange;                    /**< Holds the handle for the smartware BAL Exchange function part of virtual functions. */
            public System.IntPtr pfCardTmInit;                     /**< Holds the handle for the smartware TimerTask  init function part of virtual functions. */
            public System.IntPtr pfCmtNew;                     /**< Holds the handle for the smartware CommandLine  init function part of virtual functions. */
        }
        #endregion
    }
}
