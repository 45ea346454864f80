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
    public class SamAV3_X : Generic
    {
        /// <summary>
        /// DataParams structure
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
            public IntPtr pHalSamDataParams;

            /// <summary>
            /// pointer to mifare application layer
            /// </summary>
            public IntPtr pPalMifareDataParams;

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
        } //DataParams_t

        /// <summary>
        /// Returns a 16-bit native status. The argument order and types must match the native
        /// export.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phalMfpEVx_SamAV3_X_Init(ref DataParams_t m_pDataParams,
            UInt16 wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams,
            IntPtr pTMIDataParams);

        /// <summary>
        /// Kept as a one-element array so it can be pinned and passed by ref at a stable address.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Initializes the SamAV3_X application layer component.
        /// </summary>
        /// <param name="pHalSamDataParams">A pointer to a Sa_SamAV3_X component.</param>
        /// <param name="pPalMifareDataParams">A pointer to a palMifare component.</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns> status code
        /// #PH_ERR_SUCCESS - Operation successful.<br></br>
        /// #PH_ERR_INVALID_DATA_PARAMS - DataParams are invalid.<br></br>
        /// #PH_ERR_INVALID_PARAMETER - At least one parameter is invalid.<br></br>
        /// #PH_ERR_INIT_FAILED - Initialisation of object failed.<br></br>
        /// #PH_ERR_AUTH_ERROR - Reset not successful.
        /// </returns>
        public Status_t Init(Hal.SamAV3 pHalSamDataParams,
            palMifare.Generic pPalMifareDataParams,TMIUtils oTMIUtils)
        {
            // The packed struct size lets the native side detect a layout mismatch. Null
            // components become IntPtr.Zero.
            return (Status_t) phalMfpEVx_SamAV3_X_Init(ref m_DataParamsInt[0],
              (UInt16) Marshal.SizeOf(typeof (DataParams_t)),
              pHalSamDataParams == null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
              pPalMifareDataParams == null ? IntPtr.Zero : pPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);
        }


        /// <summary>
        /// Initializes the SamAV3_X application layer component.
        /// </summary>
        /// <param name="wDataParamSize">Size of the passed DataParams instance</param>
        /// <param name="pHalSamDataParams">A pointer to a Sa_SamAV3_X component.</param>
        /// <param name="pPalMifareDataParams">A pointer to a palMifare component.</param>
        /// <param name="oTMIUtils">The TMI Utils object</param>
        /// <returns> status code
        /// #PH_ERR_SUCCESS - Operation successful.<br></br>
        /// #PH_ERR_INVALID_DATA_PARAMS - DataParams are invalid.<br></br>
        /// #PH_ERR_INVALID_PARAMETER - At least one parameter is invalid.<br></br>
        /// #PH_ERR_INIT_FAILED - Initialisation of object failed.<br></br>
        /// #PH_ERR_AUTH_ERROR - Reset not successful.
        /// </returns>
        public Status_t Init(int wDataParamSize,Hal.SamAV3 pHalSamDataParams,
            palMifare.Generic pPalMifareDataParams,TMIUtils oTMIUtils)
        {
            // The caller's size is narrowed to 16 bits without a check and passed through
            // unchanged.
            return (Status_t)phalMfpEVx_SamAV3_X_Init(ref m_DataParamsInt[0],
              (UInt16)wDataParamSize,
              pHalSamDataParams == null ? IntPtr.Zero : pHalSamDataParams.m_pDataParams,
              pPalMifareDataParams == null ? IntPtr.Zero : pPalMifareDataParams.m_pDataParams,
              oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams);
        }

        /// <summary>
        /// Allocates and pins the DataParams structure.
        /// </summary>
        public SamAV3_X()
        {
            // A single element; all access uses index zero.
            m_DataParamsInt = new DataParams_t[1];
            // Pinned so native code can keep the struct address between calls.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pinned DataParams structure.
        /// </summary>
        ~SamAV3_X()
        {
            // Prevents Free on an unallocated handle, which would throw in the finalizer.
            if (m_pDataParamsInt.IsAllocated)
            {
                // After unpinning, this state must not be passed to native code again.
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
                // Returns a copy; changes to it are not seen by the native library.
                return m_DataParamsInt[0];
            }
            set
            {
                // Replaces all of the pinned struct, including the pointers set by Init.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
