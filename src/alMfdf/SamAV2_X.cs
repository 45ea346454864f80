/*
 * Binds a managed object to the native phalMfdf_SamAV2_X_Init call, which takes only a SAM HAL and
 * no reader or palMifare component. The constructor pins a one-element DataParams_t array so its
 * address stays fixed until the finalizer frees the handle. Init records the SAM wrapper, then
 * passes the pinned struct by reference with that wrapper's m_pDataParams pointer, and the native
 * side fills the struct in place. The properties read and write single fields of that same
 * element.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BraviNor.alMfdf
{
    public class SamAV2_X : Generic
    {
        #region Type Definitions
        /// <summary>
        /// With Pack = 1 there is no padding: 2 + one pointer + 3 + 3 + 2 bytes. That gives 14
        /// bytes in a 32-bit process and 18 in a 64-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalSamDataParams;
            public byte bAuthMode;
            public byte bKeyNo;
            public byte bWrappedMode;
            /// <summary>
            /// An inline 3-byte buffer that lives inside the struct; no property exposes it, only
            /// DataParams.
            /// </summary>
            public fixed byte pAid[3];
            public ushort wAdditionalInfo;
        }
        #endregion

        #region External Function Definitions
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfdf_SamAV2_X_Init(
            ref DataParams_t m_pDataParams,
            ushort wSizeOfDataParams,
            IntPtr pHalSamDataParams
            );
        #endregion

        #region Functions
        /// <summary>
        /// The size comes from Marshal.SizeOf, and a null SAM wrapper is sent as IntPtr.Zero.
        /// m_HalSam is assigned before the call, so it stays set whatever status comes back.
        /// </summary>
        public Status_t Init(BraviNor.Hal.SamAV2 pHalSam)
        {
            m_HalSam = pHalSam;
            unsafe
            {
                fixed (DataParams_t* pInstance = &m_DataParamsInt[0])
                {
                    // The native function receives the address of element 0, which the pinned
                    // handle keeps from moving.
                    ushort retCode = phalMfdf_SamAV2_X_Init(
                        ref *pInstance,
                        (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                        (pHalSam == null)? IntPtr.Zero:pHalSam.m_pDataParams
                        );
                    return (Status_t)retCode;
                }
            }
        }

        /// <summary>
        /// The same as the overload above, except that the size value passed to the native function
        /// is the caller's wDataParamSize.
        /// </summary>
        public Status_t Init(ushort wDataParamSize,BraviNor.Hal.SamAV2 pHalSam)
        {
            m_HalSam = pHalSam;
            unsafe
            {
                fixed (DataParams_t* pInstance = &m_DataParamsInt[0])
                {
                    ushort retCode = phalMfdf_SamAV2_X_Init(
                        ref *pInstance,
                        wDataParamSize,
                        (pHalSam == null)? IntPtr.Zero:pHalSam.m_pDataParams
                        );
                    return (Status_t)retCode;
                }
            }
        }
        #endregion

        #region Constructors
        public SamAV2_X() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        ~SamAV2_X()
        {
            // Free runs only when the handle is still allocated.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
        #endregion
        #region Variables
        DataParams_t[] m_DataParamsInt;
        BraviNor.Hal.SamAV2 m_HalSam;
        #endregion
        #region Properties
        /// <summary>
        /// The getter copies the struct out, so changing fields of the returned value does not
        /// change the pinned element. The setter overwrites all of it, including pHalSamDataParams.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0];
                }
            }
            set
            {
                m_DataParamsInt[0] = value;
            }
        }
        /// <summary>
        /// Returns the SAM wrapper stored by Init, typed as Hal.Generic, or null before Init.
        /// </summary>
        public BraviNor.Hal.Generic HalSamDataParams
        {
            get
            {
                unsafe
                {
                    return m_HalSam;
                }
            }
        }
        /// <summary>
        /// These properties index element 0 in place, so each setter writes straight into the
        /// pinned memory.
        /// </summary>
        public ushort ID
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0].wId;
                }
            }
            set
            {
                unsafe
                {
                    m_DataParamsInt[0].wId = value;
                }
            }
        }

        public byte AuthMode
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0].bAuthMode;
                }
            }
            set
            {
                unsafe
                {
                    m_DataParamsInt[0].bAuthMode = value;
                }
            }
        }

        public byte KeyNo
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0].bKeyNo;
                }
            }
            set
            {
                unsafe
                {
                    m_DataParamsInt[0].bKeyNo = value;
                }
            }
        }

        public byte WrappedMode
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0].bWrappedMode;
                }
            }
            set
            {
                unsafe
                {
                    m_DataParamsInt[0].bWrappedMode = value;
                }
            }
        }

        public ushort AdditionalInfo
        {
            get
            {
                unsafe
                {
                    return m_DataParamsInt[0].wAdditionalInfo;
                }
            }
            set
            {
                unsafe
                {
                    m_DataParamsInt[0].wAdditionalInfo = value;
                }
            }
        }
        #endregion
    }
}
