using System.Runtime.InteropServices;
using System;
using System.Runtime.CompilerServices;
using BraviNor.Hal;
using BraviNor.palMifare;



namespace BraviNor.alMfpEVx
{
    /// <summary>    
    /// Implementation of <see cref = "MfpEVx" /> Application Layer for SAM_AV3.
    /// </summary>
    public class SamAV3_NonX : Generic
    {
        /// <summary>
        /// Dataparams structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// a unique value needed by the business layer
            /// </summary>
            public UInt16 wId;

            /// <summary>
            /// Pointer to a HalSam data-port
            /// </summary>
            public IntPtr       pHalSamDataParams;

            /// <summary>
            /// pointer to mifare application layer
            /// </summary>
            public IntPtr       pPalMifareDataParams;

            /// <summary>
            /// Pointer to the TransactionMIFARE data port
            /// </summary>
            public IntPtr       pTMIDataParams;

            /// <summary>
            /// Stores the Authenticate mode
            /// </summary>
            public byte         bAuthMode;

            /// <summary>
            /// Stores the SM mode mode ,used for chaining commands
            /// </summary>
            public byte         bSMMode;

            /// <summary>
            /// if wrapped mode is ALL_CMDS, no padding for LCs are done.
            /// if wrapped mode is NATIVE_CMDS_ONLY, padding for LCs are done.crypt
            /// </summary>
            public byte         bWrappedMode;

            /// <summary>
            /// Is extended Apdu present
            /// </summary>
            public byte         bExtendedLenApdu;
         } //DataParams_t

        /// <summary>
        /// Returns a 16-bit native status that Init casts to Status_t. The parameter order must
        /// match the native export exactly.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phalMfpEVx_SamAV3_NonX_Init(ref DataParams_t m_pDataParams,
            UInt16 wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams,
            IntPtr pTMIDataParams);

        /// <summary>
        /// A one-element array, so the whole array can be pinned and its element zero handed to
        /// native code for the life of this object.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="pHalSamDataParams">pointer to the HalSam component data-port</param>
        /// <param name="pPalMifareDataParams">pointer to the palMifare component data-port</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(Hal.SamAV3 pHalSamDataParams,
            palMifare.Generic pPalMifareDataParams,TMIUtils oTMIUtils)
        {
            // Passes the size of this packed struct so the native side can check it. Null
            // components are sent as IntPtr.Zero.
            return (Status_t)phalMfpEVx_SamAV3_NonX_Init(ref m_DataParamsInt[0],
              (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHalSamDataParams == null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
              pPalMifareDataParams == null ? IntPtr.Zero : pPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);

                }

        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="wDataParamSize">Size of the passed DataParams instance</param>
        /// <param name="pHalSamDataParams">pointer to the HalSam component data-port</param>
        /// <param name="pPalMifareDataParams">pointer to the palMifare component data-port</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(int wDataParamSize, Hal.SamAV3 pHalSamDataParams,
            palMifare.Generic pPalMifareDataParams, TMIUtils oTMIUtils)
        {
            // wDataParamSize is narrowed to 16 bits without a check. A size that differs from the
            // real struct size is passed through as given.
            return (Status_t)phalMfpEVx_SamAV3_NonX_Init(ref m_DataParamsInt[0],
              (UInt16)wDataParamSize, pHalSamDataParams == null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
              pPalMifareDataParams == null ? IntPtr.Zero : pPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);
        }

        /// <summary>
        /// Allocates and pins the DataParams structure.
        /// </summary>
        public SamAV3_NonX()
        {
            // A single element; all access goes through index zero.
            m_DataParamsInt = new DataParams_t[1];
            // Pinned so the address handed to the native library stays valid between calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pinned DataParams structure.
        /// </summary>
        ~SamAV3_NonX()
        {
            // Guards against freeing a handle that is not allocated, which would throw during
            // finalization.
            if (m_pDataParamsInt.IsAllocated)
            {
                // After this point the struct may move, so native code must not be called with
                // this instance again.
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// Setter and Getter for the DataParams structure
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                // Returns a copy; edits to it do not reach the pinned state.
                return m_DataParamsInt[0];
            }
            set
            {
                // Replaces the whole pinned struct, including the pointers stored by Init.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
