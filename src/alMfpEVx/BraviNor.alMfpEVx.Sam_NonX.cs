using System.Runtime.InteropServices;
using System;
using System.Runtime.CompilerServices;
using BraviNor.Hal;
using BraviNor.palMifare;


namespace BraviNor.alMfpEVx
{
    /// <summary>    
    /// Implementation of <see cref = "MfpEVx" /> Application Layer for SAM.
    /// </summary>
    public class Sam_NonX : Generic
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
        /// The native init writes into the referenced struct and returns a 16-bit status. The
        /// signature must stay in step with the exported function.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phalMfpEVx_Sam_NonX_Init(ref DataParams_t m_pDataParams,
            UInt16 wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams,
            IntPtr pTMIDataParams);

        /// <summary>
        /// A one-element array so it can be pinned as a whole and element zero kept at a fixed
        /// address for native use.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="pHalSamDataParams">pointer to the Sa component data-port</param>
        /// <param name="oPalMifareDataParams">pointer to the palMifare component data-port</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(Hal.Sam pHalSamDataParams,
            palMifare.Generic oPalMifareDataParams,TMIUtils oTMIUtils)
        {
            // Sends the packed struct size for the native size check. Any null component is passed
            // as IntPtr.Zero.
            return (Status_t)phalMfpEVx_Sam_NonX_Init(ref m_DataParamsInt[0],
              (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHalSamDataParams == null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
              oPalMifareDataParams == null ? IntPtr.Zero : oPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);

            
        }



        /// <summary>
        /// Initialize the MfpEVx application layer component.
        /// </summary>
        /// <param name="wDataParamSize">Size of the passed DataParams instance</param>
        /// <param name="oHalSamDataParams">pointer to the Sam component data-port</param>
        /// <param name="oPalMifareDataParams">pointer to the palMifare component data-port</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns>status code
        /// <para>#PH_ERR_SUCCESS: Operation successful.</para>
        /// <para>#PH_ERR_INVALID_DATA_PARAMS: DataParams are invalid.</para>
        /// <para>#PH_ERR_INVALID_PARAMETER: At least one parameter is invalid.</para>
        /// <para>#PH_ERR_INIT_FAILED: Initialization of object failed.</para>
        /// </returns>
        public Status_t Init(int wDataParamSize,Hal.Generic oHalSamDataParams,
            palMifare.Generic oPalMifareDataParams,TMIUtils oTMIUtils)
        {
            // This overload takes Hal.Generic instead of Hal.Sam and passes its data pointer
            // through unchanged. The size is narrowed to 16 bits without a check.
            return (Status_t)phalMfpEVx_Sam_NonX_Init(ref m_DataParamsInt[0],
              (UInt16)wDataParamSize, oHalSamDataParams == null ? IntPtr.Zero : oHalSamDataParams.m_pDataParams,
              oPalMifareDataParams == null ? IntPtr.Zero : oPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);

            
        }

        /// <summary>
        /// Allocates and pins the DataParams structure.
        /// </summary>
        public Sam_NonX()
        {
            // Only index zero is ever used.
            m_DataParamsInt = new DataParams_t[1];
            // Pinned because the native library keeps the address between calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pinned DataParams structure.
        /// </summary>
        ~Sam_NonX()
        {
            // Stops a repeated or invalid Free from throwing in the finalizer.
            if (m_pDataParamsInt.IsAllocated)
            {
                // Unpins the array; the native side must not use this state afterwards.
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
                // Returns a copy of the pinned struct, not a reference to it.
                return m_DataParamsInt[0];
            }
            set
            {
                // Overwrites the entire pinned struct, including the pointers set by Init.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
